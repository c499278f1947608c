using System.IO;
using System.Collections.Generic;

/// <summary>
/// BinaryWriter extensions prevent allocation of new memory.
/// </summary>

static public class BinaryExtensions
{
	/// <summary>
	/// Shared buffers keyed by length 0-255. A returned array is reused by the next call of the
	/// same length and overwritten.
	/// </summary>
	static Dictionary<byte, object[]> mTemp = new Dictionary<byte, object[]>();

	static object[] GetTempBuffer (int count)
	{
		// Lengths outside 0-255 get a fresh array every time.
		if (count < 0 || count > byte.MaxValue) return new object[count];

		object[] buff;
		if (!mTemp.TryGetValue((byte)count, out buff))
		{
			buff = new object[count];
			mTemp[(byte)count] = buff;
		}
		return buff;
	}

	static void CheckCount (BinaryReader reader, int count)
	{
		if (count < 0) throw new InvalidDataException("Invalid array length: " + count);
		Stream stream = reader.BaseStream;
		// On seekable streams, a count larger than the bytes left is rejected before any
		// allocation.
		if (stream != null && stream.CanSeek && count > stream.Length - stream.Position)
			throw new InvalidDataException("Array length exceeds remaining data: " + count);
	}

	/// <summary>
	/// Write an array of objects into the stream.
	/// </summary>

	static public void WriteArray (this BinaryWriter bw, params object[] objs)
	{
		TNet.Serialization.WriteInt(bw, objs.Length);
		if (objs.Length == 0) return;

		for (int i = 0, imax = objs.Length; i < imax; ++i)
			TNet.Serialization.WriteObject(bw, objs[i]);
	}

	/// <summary>
	/// Read an array of objects from the stream.
	/// </summary>

	static public object[] ReadArray (this BinaryReader reader)
	{
		int count = TNet.Serialization.ReadInt(reader);
		// A zero count reads back as null, not an empty array.
		if (count == 0) return null;
		CheckCount(reader, count);

		object[] objs = GetTempBuffer(count);

		for (int i = 0; i < count; ++i)
			objs[i] = TNet.Serialization.ReadObject(reader);

		return objs;
	}

	/// <summary>
	/// Read an array of objects from the stream.
	/// </summary>

	static public object[] ReadArray (this BinaryReader reader, object obj)
	{
		int read = TNet.Serialization.ReadInt(reader);
		CheckCount(reader, read);
		// checked makes int.MaxValue throw instead of wrapping. Slot 0 holds obj, so 3 read
		// elements give a length of 4.
		int count = checked(read + 1);
		object[] objs = GetTempBuffer(count);

		objs[0] = obj;

		for (int i = 1; i < count; ++i)
			objs[i] = TNet.Serialization.ReadObject(reader);

		return objs;
	}

	/// <summary>
	/// Combines two arrays together, creating a new temporary one.
	/// </summary>

	static public object[] CombineArrays (object obj, params object[] objs)
	{
		int count = objs.Length;
		object[] others = GetTempBuffer(count + 1);

		others[0] = obj;

		for (int i = 0; i < count; ++i)
			others[i + 1] = objs[i];

		return others;
	}
}
