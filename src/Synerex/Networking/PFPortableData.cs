/*
 * Packs a list of values into a tagged binary form and reads it back. PFPortableData keeps an
 * ordered list of objects that callers fill with Add methods and read by index or in order through
 * an internal enumerator. GetBytes writes the item count and then every item through
 * PortableDataWriter, and InitWithData reverses that by reading a count and that many tagged
 * objects with PortableDataReader. The reader takes a byte array and an offset passed by
 * reference, advances it past each value, and reads multi-byte numbers big-endian, converting them
 * to host order.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace Synerex
{
	public class PFPortableData
    {
        private List<object> items = new List<object>();
        /// <summary>
        /// Cursor for NextItem. The first NextItem call creates it, replacing the one set in
        /// InitWithData, and later calls never reset it.
        /// </summary>
        private List<object>.Enumerator itemsEnum;
        private bool itemsEnumStarted = false;
        public int Size { get { return items.Count; }}
        /// <summary>
        /// Returns a new ArrayList each time, so changing it does not touch the stored items.
        /// </summary>
        public ArrayList Items { get { return new ArrayList(items); } }
        
        
        private PFPortableData() {}
        
        public static PFPortableData PortableData()
        {
			return new PFPortableData ();
        }
        
		public static PFPortableData PortableDataWithArray(object[] array)
		{
			PFPortableData data = PortableData ();
			data.InitWithArray(array);
			return data;
		}
        
		public static PFPortableData PortableDataWithData(byte[] array)
		{
			PFPortableData data = PortableData ();
			data.InitWithData(array);
			return data;
		}
        
        public void InitWithArray(object[] array)
        {
            // Appends rather than replaces, so calling it on a filled object keeps the old items
            // in front.
            items.AddRange(array);
        }
        
        public void InitWithData(byte[] data)
        {
            // Any exception is logged and swallowed, leaving the items read so far; a truncated
            // buffer yields a partial list and no error reaches the caller.
            int offset = 0;
            object o = null;
  			try
			{
            
	            // The count is itself a tagged object. An unknown tag makes ReadObject return
	            // null, which Convert.ToInt32 turns into 0, so nothing more is read.
	            int count = Convert.ToInt32( PortableDataReader.ReadObject(data, ref offset));
	            for(int i = 0; i < count; i++)
	            {
	                o = PortableDataReader.ReadObject(data, ref offset);
	                items.Add(o);
	            }
	            itemsEnum = items.GetEnumerator();
          	}

		  	catch(Exception e)
            {
                Debug.LogError(e.Message);
                Debug.LogError(e.StackTrace);
            }
        }
        
        public int AddItem(object obj)
        {
            // Returns the index the item was stored at, for example 0 for the first item, which
            // the AtIndex getters accept.
            items.Add(obj);
            return items.Count-1;
        }
        
		public int AddFloat(float number)
		{
			return AddItem (number);
		}

        public int AddDouble(double number)
        {
            return AddItem (number);
        }
		public int AddInt(int number)
		{
			return AddItem (number);
		}

		public int AddString (string str)
		{
			return AddItem (str);
		}
        
		public object ItemAtIndex(int index)
		{
			return items [index];
		}
        
		public float FloatAtIndex(int index)
		{
			return Convert.ToSingle(ItemAtIndex (index));
		}

		public double DoubleAtIndex(int index)
		{
			return Convert.ToDouble(ItemAtIndex (index));
		}
		public int IntAtIndex(int index)
		{
			return Convert.ToInt32(ItemAtIndex (index));
		}

		public string StringAtIndex(int index)
		{
			// A direct cast, so a non-string item throws InvalidCastException while a null item
			// returns null.
			return (String)ItemAtIndex (index);
		}
        
		public object NextItem()
		{
            // Past the last item MoveNext returns false and the List enumerator's Current is null,
            // so reads beyond the end return null. Adding items after the first call makes the
            // next MoveNext throw, as a List enumerator does once its list changes.
            if(!itemsEnumStarted)
            {
                itemsEnum = items.GetEnumerator();
                itemsEnumStarted = true;
            }
            itemsEnum.MoveNext();
            return itemsEnum.Current;
		}
        
			public float NextFloat()
			{
				// Convert.ToSingle accepts any numeric item, so an int added with AddInt reads
				// back as a float; the null returned past the end gives 0.
				return Convert.ToSingle(NextItem());
			}

			public double NextDouble()
			{
				return Convert.ToDouble(NextItem());
			}

			public int NextInt()
			{
				return Convert.ToInt32(NextItem());
			}

			public string NextString ()
			{
				// ToString works on any item, unlike StringAtIndex's cast, but throws on the null
				// returned past the end.
				return NextItem ().ToString();
			}
            
        public byte[] GetBytes()
        {
            // The layout is the tagged item count followed by each tagged item, the same order
            // InitWithData reads back.
            List<byte> data = new List<byte>();
            
            PortableDataWriter.WriteObject(items.Count, data);
            foreach(object o in items)
            {
                PortableDataWriter.WriteObject(o, data);
            }            
            
            return data.ToArray();
        }
    }
    
	public class PortableDataReader
	{
		public PortableDataReader ()
		{
		}
        
            public static byte readByte(byte[] data, ref int offset)
            {
                // Reading past the end throws from the array index or the BitConverter call, and
                // offset is advanced only after a successful read.
                byte retVal = data[offset];
                offset += 1;
                return retVal;
            }
            
            public static short readShort(byte[] data, ref int offset)
            {
                // Example: the bytes 0x01 0x02 read big-endian give 0x0102, which is 258.
                short retVal = System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt16(data, offset));
                offset += 2;
                return retVal;
            }
            
            public static int readInt(byte[] data, ref int offset)
            {
                int retVal = System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(data, offset));
                offset += 4;
                return retVal;
            }
            
            public static float readFloat(byte[] data, ref int offset)
            {
                int i = System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(data, offset));
                // The int is put in host order first, then its bytes are reinterpreted as a float;
                // for example 0x3F 0x80 0x00 0x00 gives 1.0.
                float retVal = BitConverter.ToSingle(BitConverter.GetBytes(i), 0);
                offset += 4;
                                
                return retVal;
            }
            
            public static double readDouble(byte[] data, ref int offset)
            {
                long l = System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt64(data, offset));
                double retVal = BitConverter.ToDouble(BitConverter.GetBytes(l), 0);
                offset += 8;
                
                return retVal;
            }
            
            private static int ReadCollectionCount(object cnt, byte[] data, int offset)
            {
                // Example: with 10 bytes left after the count, a count of 12 throws while 10
                // passes; the offset is passed by value, so only bytes after the count are
                // measured.
                long count = Convert.ToInt64(cnt);
                // every element takes at least one byte of the remaining data
                if(count < 0 || count > (long)(data.Length - offset))
                    throw new System.DataMisalignedException(string.Format("Collection size {0} exceeds the remaining data!", count));
                return (int)count;
            }
            
            private static bool ValidateReadObject(object obj, params Type[] types)
            {
                // True when the object's exact runtime type is one of the listed types; a value
                // that would only convert to one of them doesn't count.
                bool success = false;
                foreach(Type t in types)
                    success |= (obj.GetType() == t);
                    
                return success;
            }
        
            public static byte ReadUInt8(byte[] data, ref int offset)
            {
                return readByte(data, ref offset);
            }
            
            public static sbyte ReadInt8(byte[] data, ref int offset)
            {
                return (sbyte)readByte(data, ref offset);
            }
            
            public static ushort ReadUInt16(byte[] data, ref int offset)
            {
                return (ushort)readShort(data, ref offset);
            }
            
            public static short ReadInt16(byte[] data, ref int offset)
            {
                return readShort(data, ref offset);
            }
            
            public static uint ReadUInt32(byte[] data, ref int offset)
            {
                return (uint)readInt(data, ref offset);
            }
            
            public static int ReadInt32(byte[] data, ref int offset)
            {
                return readInt(data, ref offset);
            }

            public static float ReadFloat32(byte[] data, ref int offset)
            {
                return readFloat(data, ref offset);
            }

            public static double ReadFloat64(byte[] data, ref int offset)
            {
                return readDouble(data, ref offset);
            }
            
            public static string ReadUTF8String(byte[] data, ref int offset)
            {
                // Strings use the ReadBytes layout, so a string is limited to 65535 encoded bytes,
                // not characters.
                byte[] strbits = ReadBytes(data, ref offset);
                return System.Text.Encoding.UTF8.GetString(strbits);
            }
            
            public static byte[] ReadBytes(byte[] data, ref int offset)
            {
                // The length is a two-byte big-endian prefix, so a block holds at most 65535
                // bytes. For example, 0x00 0x03 and three bytes return those three bytes and move
                // offset by 5.
                ushort size = (ushort)readShort(data, ref offset);
                byte[] retVal = new byte[size];
                Array.Copy(data, offset, retVal, 0, size);
                offset += size;
                
                return retVal;
            }
            
            public static object[] ReadCollection(byte[] data, ref int offset)
            {
                object cnt = ReadObject(data, ref offset);
                // Counts must be tagged integers of at most 32 bits; floats, strings and other
                // types are rejected with an exception.
                if(!(ValidateReadObject(cnt, typeof(byte), typeof(sbyte), typeof(ushort), typeof(short), typeof(uint), typeof(int))))
                    throw new System.DataMisalignedException(string.Format("Failed to properly read size of collection! The object read type is {0}", cnt.GetType().FullName));
                
                int count = ReadCollectionCount(cnt, data, offset);

                List<object> tmp = new List<object>(count);
                for(int i = 0; i < count; i++)
                    tmp.Add(ReadObject(data, ref offset));

                return tmp.ToArray();
            }
            
            public static Dictionary<string, object> ReadMap(byte[] data, ref int offset)
            {
                object cnt = ReadObject(data, ref offset);
                if(!(ValidateReadObject(cnt, typeof(byte), typeof(sbyte), typeof(ushort), typeof(short), typeof(uint), typeof(int))))
                    throw new System.DataMisalignedException(string.Format("Failed to properly read size of collection! The object read type is {0}", cnt.GetType().FullName));

                int count = ReadCollectionCount(cnt, data, offset);

                Dictionary<string, object> tmp = new Dictionary<string, object>(count);
                for(int i = 0; i < count; i++)
                {
                    // Keys are bare strings without a type tag, while values carry one; a repeated
                    // key keeps the last value.
                    string key = ReadUTF8String(data, ref offset);
                    object val = ReadObject(data, ref offset);
                    tmp[key] = val;
                }
                return tmp;
            }
            
            public static object ReadObject(byte[] data, ref int offset)
            {
                // One tag byte picks the reader for what follows. On an unknown tag it logs and
                // returns null, with offset moved past the tag only.
                PFDataType type = (PFDataType)ReadUInt8(data, ref offset);
                
                switch(type)
                {
                    case PFDataType.kDataTypeUint8:
                        return ReadUInt8(data, ref offset);
                    case PFDataType.kDataTypeInt8:
                        return ReadInt8(data, ref offset);
                    case PFDataType.kDataTypeUint16:
                        return ReadUInt16(data, ref offset);
                    case PFDataType.kDataTypeInt16:
                        return ReadInt16(data, ref offset);
                    case PFDataType.kDataTypeUint32:
                        return ReadUInt32(data, ref offset);
                    case PFDataType.kDataTypeInt32:
                        return ReadInt32(data, ref offset);
                    case PFDataType.kDataTypeFloat32:
                        return ReadFloat32(data, ref offset);
                    case PFDataType.kDataTypeFloat64:
                        return ReadFloat64(data, ref offset);
                    case PFDataType.kDataTypeUtf8String:
                        return ReadUTF8String(data, ref offset);
                    case PFDataType.kDataTypeBytes:
                        return ReadBytes(data, ref offset);
                    case PFDataType.kDataTypeCollection:
                        return ReadCollection(data, ref offset);
                    case PFDataType.kDataTypeMap:
                        return ReadMap(data, ref offset);
                    default:
                        Log.w(String.Format("[PortableDataReader] Data has been comprimised! Value ({0}) was not convertable to PFDataType!", type));
                        return null;
                }
            }
	}
}
