/*
 * Holds an audio asset fetched by request, keeping the response clip and its raw bytes; those same
 * bytes are what gets written when the asset is saved. The constructor points dataURL at an .mp3
 * name. Three private helpers build a 16-bit PCM WAV in memory: CreateEmpty reserves a zeroed
 * 44-byte header, ConvertAndWrite appends the samples, and WriteHeader seeks back to fill that
 * header. WriteHeader must run last because it reads the stream length.
 */
using System;
using System.Text;
using UnityEngine;
using System.IO;

namespace Valtelor {
	[Serializable]
	public class SoundAsset : ValtelorAsset
	{
		private const int HEADER_SIZE = 44;

		public AudioClip defaultSound;
		public AudioClip actualSound;

		byte [] soundBytes;

		public SoundAsset () : this(string.Empty){}
		
		public SoundAsset(string url) : base(url)
		{
			fileExtension = "mp3";

			if (!string.IsNullOrEmpty(url)) {
				// Swaps the extension, so "clips/intro.wav" becomes "clips/intro.mp3"; with an
				// empty url, dataURL stays as the base set it.
				dataURL = Path.ChangeExtension(url, fileExtension);
			}
		}
			
		public override byte[] ConvertDataToByteArray (System.Object obj)
		{
			AudioClip clip = (AudioClip)obj;
			byte[] byteArr = null;
			if (clip != null) {
				// Returns the bytes stored from the response rather than encoding the clip, which
				// is only checked for null.
				byteArr = soundBytes;
			}
			return byteArr;
		}

		public override void SetDataFromRequest (APIRequest request)
		{
			actualData = request.ResponseAudio;
			actualSound = request.ResponseAudio;
			soundBytes = request.ResponseBytes;
		}

		public AudioClip GetAudioClip()
		{
			if(actualData == null && actualSound != null)
			{
				// Lets a clip assigned straight to actualSound come back through GetData, which
				// still yields defaultData unless the status is COMPLETE.
				actualData = actualSound;
			}
			return (AudioClip)GetData ();
		}

		public override void ClearData ()
		{
			base.ClearData ();
			actualSound = null;
			defaultSound = null;
		}

		private MemoryStream CreateEmpty()
		{
			var fileStream = new MemoryStream();
			
			// Header size
			byte emptyByte = new byte();
			for (int i = 0; i < HEADER_SIZE; i++)
			{
				fileStream.WriteByte(emptyByte);
			}
			
			return fileStream;
		}

		private void ConvertAndWrite(MemoryStream fileStream, AudioClip clip)
		{	
			float[] samples = new float[clip.samples];
			
			clip.GetData(samples, 0);
			
			Int16[] intData = new Int16[samples.Length];
			//converting in 2 float[] steps to Int16[], //then Int16[] to Byte[]

			Byte[] bytesData = new Byte[samples.Length * 2];
			//bytesData array is twice the size of
			//dataSource array because a float converted in Int16 is 2 bytes.
			
			int rescaleFactor = 32767; ////to convert float to Int16

			for (int i = 0; i<samples.Length; i++) {
				// Scales the range -1..1 to 16-bit; 0.5 becomes 16383 because the cast truncates
				// 16383.5.
				intData[i] = (short)(samples[i] * rescaleFactor);
				Byte[] byteArr = new Byte[2];
				byteArr = BitConverter.GetBytes(intData[i]);
				byteArr.CopyTo(bytesData, i * 2);
			}
			
			fileStream.Write(bytesData, 0, bytesData.Length);
		}
		private void WriteHeader(MemoryStream fileStream, AudioClip clip)
		{	
			int hz = clip.frequency;
			int channels = clip.channels;
			int samples = clip.samples;
			
			fileStream.Seek(0, SeekOrigin.Begin);
			
			Byte[] riff = System.Text.Encoding.UTF8.GetBytes("RIFF");
			fileStream.Write(riff, 0, 4);
			
			// The RIFF size counts everything after its first 8 bytes, so the samples must already
			// be in the stream.
			Byte[] chunkSize = BitConverter.GetBytes(fileStream.Length - 8);
			fileStream.Write(chunkSize, 0, 4);
			
			Byte[] wave = System.Text.Encoding.UTF8.GetBytes("WAVE");
			fileStream.Write(wave, 0, 4);
			
			Byte[] fmt = System.Text.Encoding.UTF8.GetBytes("fmt ");
			fileStream.Write(fmt, 0, 4);
			
			Byte[] subChunk1 = BitConverter.GetBytes(16);
			fileStream.Write(subChunk1, 0, 4);
			
			UInt16 two = 2;
			UInt16 one = 1;
			
			Byte[] audioFormat = BitConverter.GetBytes(one);
			fileStream.Write(audioFormat, 0, 2);
			
			// Only the first two of the int's four bytes are written, which hold the count on
			// little-endian platforms.
			Byte[] numChannels = BitConverter.GetBytes(channels);
			fileStream.Write(numChannels, 0, 2);
			
			Byte[] sampleRate = BitConverter.GetBytes(hz);
			fileStream.Write(sampleRate, 0, 4);
			
			Byte[] byteRate = BitConverter.GetBytes(hz * channels * 2); // sampleRate * bytesPerSample*number of channels, here 44100*2*2
			fileStream.Write(byteRate, 0, 4);

			UInt16 blockAlign = (ushort) (channels * 2);
			fileStream.Write(BitConverter.GetBytes(blockAlign), 0, 2);
			
			UInt16 bps = 16;
			Byte[] bitsPerSample = BitConverter.GetBytes(bps);
			fileStream.Write(bitsPerSample, 0, 2);
			
			Byte[] datastring = System.Text.Encoding.UTF8.GetBytes("data");
			fileStream.Write(datastring, 0, 4);
			
			// Data size in bytes: 1000 samples in stereo gives 1000 * 2 * 2 = 4000.
			Byte[] subChunk2 = BitConverter.GetBytes(samples * channels * 2);
			fileStream.Write(subChunk2, 0, 4);
			
		}
	}
}
