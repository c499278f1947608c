/*
 * Reads big-endian numbers, length-prefixed strings and byte blocks from one byte array, keeping
 * its own offset that each read advances. Every number read first checks that enough bytes remain
 * and throws UnderflowException otherwise, leaving the offset where it was.
 */
using System;
using System.Net;
using System.Text;

using UnityEngine;

namespace Synerex
{
	public class DataReader
	{
		private byte[] data;
		private int offset;
        
        private DataReader() {}
        
        /// <summary>
        /// Exposed as long though stored as int; it counts the bytes consumed since InitWithData.
        /// </summary>
        public long Offset { get { return offset; } }
        
        public byte[] Data { 
            get { 
                // A reader with no buffer reports an empty array instead of null.
                if(data == null) return new byte[0];
                else return data;
            }
        }
        
        public static DataReader ReaderWithData(byte[] data)
        {
            DataReader reader = new DataReader();
            reader.InitWithData(data);
            return reader;
        }
        
        public void InitWithData(byte[] data) 
        {
            // Resets the offset to 0, so a reader can be reused for a new buffer.
            this.data = data;
            this.offset = 0;
        }

        // ---------
        // Numbers
        // -----------
        public byte ReadUInt8()
        {
            return readByte(data, ref offset);
        }
        public sbyte ReadInt8()
        {
            return (sbyte)readByte(data, ref offset);
        }
        public ushort ReadUInt16()
        {
            return (ushort)readShort(data, ref offset);
        }
        
        public short ReadInt16()
        {
            return readShort(data, ref offset);
        }
        
        public uint ReadUInt32()
        {
            return (uint)readInt(data, ref offset);
        }
        
        public int ReadInt32()
        {
            return readInt(data, ref offset);
        }
        
        public ulong ReadUInt64()
        {
            // The 64 bits are reinterpreted without a range check, so a value above long.MaxValue
            // comes back intact.
            return (ulong)readLong(data, ref offset);
        }
        
        public float ReadFloat()
        {
            return readFloat(data, ref offset);
        }
        
        public double ReadDouble()
        {
            return readDouble(data, ref offset);
        }
        
        // ----------
        // Not Primitive 
        // ------------
        public string ReadString()
        {
            // Strings carry a one-byte length prefix, so they hold at most 255 bytes, unlike
            // ReadData's two-byte prefix. For example, 0x02 and two bytes give a two-byte UTF-8
            // string. If the body is short, the throw comes after offset has already moved past
            // the prefix.
            byte bcount = this.ReadUInt8();
            CHECK_UNDERFLOW(bcount);
            byte[] strbits = new byte[bcount];
        
            Array.Copy(this.data, this.offset, strbits, 0, bcount);
            this.offset += bcount;
                        
            return Encoding.UTF8.GetString(strbits, 0, bcount);    
        }
        public byte[] ReadData()
        {
            ushort count = this.ReadUInt16();
            // Example: the prefix 0x00 0x04 needs four more bytes, and with three left
            // CHECK_UNDERFLOW throws.
            CHECK_UNDERFLOW(count);
            byte[] retVal = new byte[count];
            
            Array.Copy(this.data, this.offset, retVal, 0, count);
            this.offset += count;
            
            return retVal;
        }
        
        public int RemainingBytes()
        {
            return data.Length - offset;
        }
        public byte[] RemainingData()
        {
            // Copies the rest without advancing the offset, so a second call returns the same
            // bytes.
            int count = this.RemainingBytes();
            if(count > 0)
            {
                byte[] retVal = new byte[count];
                
                Array.Copy(this.data, this.offset, retVal, 0, count);
                
                return retVal;
            }
            return new byte[0];
        }
        
        // ---------
        // Internal 
        // ------------
        private void CHECK_UNDERFLOW(long size)
        {
            if(this.RemainingBytes() < size)
            {
                throw new UnderflowException();
            }
        }
        
        private static byte readByte(byte[] data, ref int offset)
        {
            if(offset + 1 > data.Length) throw new UnderflowException();
            byte retVal = data[offset];
            offset += 1;
            return retVal;
        }
        private static short readShort(byte[] data, ref int offset)
        {
            if(offset + 2 > data.Length) throw new UnderflowException();
            short retVal = IPAddress.NetworkToHostOrder(BitConverter.ToInt16(data, offset));
            offset += 2;
            return retVal;
        }
        private static int readInt(byte[] data, ref int offset)
        {
            // Example: with a 5-byte array and offset 2, reading an int needs 2 + 4 = 6 > 5, so it
            // throws before touching offset.
            if(offset + 4 > data.Length) throw new UnderflowException();
            int retVal = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(data, offset));
            offset += 4;
            return retVal;
        }
        private static long readLong(byte[] data, ref int offset)
        {
            if(offset + 8 > data.Length) throw new UnderflowException();
            long retVal = IPAddress.NetworkToHostOrder(BitConverter.ToInt64(data, offset));
            offset += 8;
            return retVal;
        }
        private static float readFloat(byte[] data, ref int offset)
        {
            if(offset + 4 > data.Length) throw new UnderflowException();
            int i = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(data, offset));
            float retVal = BitConverter.ToSingle(BitConverter.GetBytes(i), 0);
            offset += 4;
            
            return retVal;
        }
        private static double readDouble(byte[] data, ref int offset)
        {
            if(offset + 8 > data.Length) throw new UnderflowException();
            long l = IPAddress.NetworkToHostOrder(BitConverter.ToInt64(data, offset));
            double retVal = BitConverter.ToDouble(BitConverter.GetBytes(l), 0);
            offset += 8;
            
            return retVal;
        }
	}
}
