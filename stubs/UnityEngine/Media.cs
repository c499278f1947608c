// Stand-in for Unity's rendering, texture, sound and animation types. Nothing is drawn or heard: textures hold their
// size, pixels and image bytes (PNG/JPEG size read from the header, PNG really encoded), sources and animations hold
// their play state (a source writes what it plays to the console; one marked playOnAwake plays as its object wakes).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, RGB565 = 4, ARGB4444 = 5, Default = 7 }
    public enum AudioType { UNKNOWN = 0 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
    public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }

    public class Texture : Object
    {
        protected int w, h;
        public virtual int width { get { return w; } set { w = value; } }
        public virtual int height { get { return h; } set { h = value; } }
    }

    public class Texture2D : Texture
    {
        Color[] pixels;
        byte[] imageBytes;
        public TextureFormat format = TextureFormat.RGBA32;
        public Texture2D(int width, int height) { w = width; h = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) { w = width; h = height; this.format = format; }
        Color[] Pixels { get { if (pixels == null || pixels.Length != w * h) pixels = new Color[w * h]; return pixels; } }
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < w && y < h) { Pixels[y * w + x] = c; imageBytes = null; } }
        // no frame buffer: reading the screen gives black pixels
        public void ReadPixels(Rect source, int destX, int destY) { ReadPixels(source, destX, destY, false); }
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++) SetPixel(destX + x, destY + y, Color.black);
        }

        // Keeps the bytes and takes the size from a PNG or JPEG header.
        public bool LoadImage(byte[] data)
        {
            int iw, ih;
            if (data == null || !ImageSize(data, out iw, out ih)) return false;
            // Unlike Unity, which decodes the image into pixels, this stub keeps only the size and
            // the bytes. The pixel array is rebuilt blank on its next use, so a SetPixel after
            // loading drops the image.
            w = iw; h = ih; pixels = null; imageBytes = data;
            return true;
        }

        internal static bool ImageSize(byte[] d, out int width, out int height)
        {
            width = height = 0;
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                width = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
                height = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
                return true;
            }
            if (d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8) return false;
            int i = 2;
            while (i + 9 < d.Length)
            {
                if (d[i] != 0xFF) { i++; continue; }
                int m = d[i + 1];
                if (m == 0xD8 || m == 0x01 || (m >= 0xD0 && m <= 0xD7) || m == 0xFF) { i += (m == 0xFF ? 1 : 2); continue; }
                int len = (d[i + 2] << 8) | d[i + 3];
                if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                {
                    height = (d[i + 5] << 8) | d[i + 6];
                    width = (d[i + 7] << 8) | d[i + 8];
                    return true;
                }
                i += 2 + len;
            }
            return false;
        }

        // The loaded PNG bytes as they came, else the pixels encoded as an 8-bit RGBA PNG.
        public byte[] EncodeToPNG()
        {
            // Only bytes that start like a PNG are handed back. After loading a JPEG, this encodes
            // the blank pixel array at the JPEG's size, where Unity would encode the decoded
            // picture.
            if (imageBytes != null && imageBytes.Length > 8 && imageBytes[0] == 0x89) return imageBytes;
            MemoryStream raw = new MemoryStream();
            Color[] px = Pixels;
            for (int y = h - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < w; x++)
                {
                    Color32 c = px[y * w + x];
                    raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b); raw.WriteByte(c.a);
                }
            }
            MemoryStream z = new MemoryStream();
            using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Fastest, true)) raw.WriteTo(zs);
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            byte[] ihdr = new byte[13];
            Be(ihdr, 0, w); Be(ihdr, 4, h); ihdr[8] = 8; ihdr[9] = 6;
            Chunk(png, "IHDR", ihdr); Chunk(png, "IDAT", z.ToArray()); Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }
        static void Be(byte[] b, int o, int v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }
        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] head = new byte[8];
            Be(head, 0, data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head, 0, 8); s.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= i < 8 ? head[i] : data[i - 8];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            byte[] c = new byte[4];
            Be(c, 0, (int)~crc);
            s.Write(c, 0, 4);
        }
    }

    public class RenderTexture : Texture
    {
        public int depth;
        public static RenderTexture active;
        public RenderTexture(int width, int height, int depth) { w = width; h = height; this.depth = depth; }
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer) { return new RenderTexture(width, height, depthBuffer); }
        /// <summary>
        /// The format argument is ignored here, and ReleaseTemporary does nothing, so every
        /// GetTemporary makes a new texture. Unity honours the format and pools released textures.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format) { return GetTemporary(width, height, depthBuffer); }
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public class Sprite : Object { }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader in this stub, unlike Unity, which returns null for a shader
        /// it cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Shader shader;
        public Material(Shader shader) { this.shader = shader; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public void SetTexture(string prop, Texture t) { props[prop] = t; }
        public Texture GetTexture(string prop) { object v; return props.TryGetValue(prop, out v) ? v as Texture : null; }
        public void SetColor(string prop, Color c) { props[prop] = c; }
        public Color GetColor(string prop) { object v; return props.TryGetValue(prop, out v) && v is Color ? (Color)v : Color.white; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
    }

    public class AudioClip : Object
    {
        public float length;
        public int samples, channels = 1, frequency = 44100;
        public bool isReadyToPlay { get { return true; } }
        // no sound data is kept: silence
        public bool GetData(float[] data, int offsetSamples) { Array.Clear(data, 0, data.Length); return true; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, time;
        public bool playOnAwake;
        bool playing, on;
        internal static readonly List<AudioSource> awoken = new List<AudioSource>();
        /// <summary>
        /// This stays true until Stop is called, because the clip's length is never counted. In
        /// Unity a source playing a non-looping clip stops when the clip ends.
        /// </summary>
        public bool isPlaying { get { return playing; } }
        // the engine calls this as the object turns active: a source marked playOnAwake plays, heard from the frame's end
        // (at the volume the scripts' Awake and Start gave it, as the mixer hears it)
        internal void Refresh()
        {
            bool now = enabled && gameObject.activeInHierarchy;
            if (now && !on && playOnAwake && clip != null) { playing = true; awoken.Add(this); }
            on = now;
        }
        internal static void EndFrame()
        {
            foreach (AudioSource a in awoken) if (a.playing) Heard(a.clip, a.volume);
            awoken.Clear();
        }
        // no speaker: what would be heard is written to the console
        public void Play() { playing = clip != null; if (playing) Heard(clip, volume); }
        public void Stop() { playing = false; }
        public void PlayOneShot(AudioClip c) { PlayOneShot(c, 1f); }
        public void PlayOneShot(AudioClip c, float volumeScale) { if (c != null) Heard(c, volume * volumeScale); }
        static void Heard(AudioClip c, float v) { Console.Out.WriteLine("[sound] " + c.name + " at volume " + v.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture)); }
    }

    public class AnimationState
    {
        public string name;
        public float speed = 1f, time;
        public bool enabled;
    }

    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        string playing;
        public AnimationState this[string name]
        {
            // Asking for an unknown name creates its state here, while Unity returns null for a
            // clip the component lacks. Play likewise always returns true, where Unity returns
            // false when it cannot play the clip.
            get { AnimationState s; if (!states.TryGetValue(name, out s)) states[name] = s = new AnimationState { name = name }; return s; }
        }
        public bool isPlaying { get { return playing != null; } }
        public bool Play(string name) { return Play(name, PlayMode.StopSameLayer); }
        public bool Play(string name, PlayMode mode) { playing = name; this[name].enabled = true; this[name].time = 0f; return true; }
        public void Stop() { playing = null; foreach (AnimationState s in states.Values) s.enabled = false; }
        public void Stop(string name) { this[name].enabled = false; if (playing == name) playing = null; }
    }

    public static class Handheld
    {
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
        { Console.Out.WriteLine("[movie] " + path); return true; }
    }
}
