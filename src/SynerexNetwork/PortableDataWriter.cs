/*
 * Serializes values into a byte list in network (big-endian) order. The lowercase write methods
 * emit raw bytes with no type marker. The capitalized Write methods first emit a one-byte
 * PFDataType tag and then the raw value. WriteObject picks the narrowest tagged integer form for
 * integral input and dispatches other supported types, recursing through WriteCollection and
 * WriteMap for nested arrays, lists and dictionaries. Any other type throws ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;

namespace Synerex
{
public class PortableDataWriter{
    public PortableDataWriter()
    {

    }

    public static void writeByte(byte value, List<byte> data) {
        data.Add(value);
    } 

    public static void writeShort(short value, List<byte> data) {
        // HostToNetworkOrder swaps bytes on little-endian hosts, so 0x0102 is written as 01 02.
        short converted = IPAddress.HostToNetworkOrder(value);
        write(BitConverter.GetBytes(converted), data);
    } 

    public static void writeInt(int value, List<byte> data) {
        int converted = IPAddress.HostToNetworkOrder(value);
        write(BitConverter.GetBytes(converted), data);
    } 

    public static void writeFloat(float value, List<byte> data) {
        // Reinterprets the float's bits as an int so the same byte-order swap can be applied; the
        // value itself is not converted.
        int raw = BitConverter.ToInt32(BitConverter.GetBytes(value), 0);
        int converted = IPAddress.HostToNetworkOrder(raw);
        write(BitConverter.GetBytes(converted), data);
    } 

    public static void writeDouble(double value, List<byte> data) {
        long raw = BitConverter.ToInt64(BitConverter.GetBytes(value), 0);
        long converted = IPAddress.HostToNetworkOrder(raw);
        write(BitConverter.GetBytes(converted), data);
    } 
    
    
    
    /// <summary>
    /// A 2-byte byte count followed by the UTF-8 bytes, with no type tag. Map keys use this form.
    /// </summary>
    public static void writeString(string value, List<byte> data) {
        int length = Encoding.UTF8.GetByteCount(value);
        writeShort((short)length, data);
        data.AddRange(Encoding.UTF8.GetBytes(value));
    } 
	
	public static void write(byte[] value, List<byte> data) {
		data.AddRange(value);
	}
    
    
    public static void WriteUint8(byte value, List<byte> data) {
        writeByte((byte)PFDataType.kDataTypeUint8, data);
        writeByte(value, data);
    } 

    public static void WriteInt8(sbyte value, List<byte> data) {
        writeByte((byte)PFDataType.kDataTypeInt8, data);
        writeByte((byte)value, data);
    } 

    public static void WriteUint16(UInt16 value, List<byte> data) {
        writeByte((byte)PFDataType.kDataTypeUint16, data);
        writeShort((short)value, data);
    } 

    public static void WriteInt16(Int16 value, List<byte> data) {
        writeByte((byte)PFDataType.kDataTypeInt16, data);
        writeShort(value, data);
    } 

    public static void WriteUint32(UInt32 value, List<byte> data) {
        writeByte((byte)PFDataType.kDataTypeUint32, data);
        writeInt((int)value, data);
    } 

    public static void WriteInt32(Int32 value, List<byte> data) {
        writeByte((byte)PFDataType.kDataTypeInt32, data);
        writeInt(value, data);
    } 

    public static void WriteFloat32(float value, List<byte> data) {
        writeByte((byte)PFDataType.kDataTypeFloat32, data);
        writeFloat(value, data);
    } 

    public static void WriteFloat64(double value, List<byte> data) {
        writeByte((byte)PFDataType.kDataTypeFloat64, data);
        writeDouble(value, data);
    } 

    public static void WriteUtf8String(string value, List<byte> data) {
        writeByte((byte)PFDataType.kDataTypeUtf8String, data);
        writeString(value, data);
    } 

    public static void WriteBytes(byte[] value, List<byte> data) {
        writeByte((byte)PFDataType.kDataTypeBytes, data);
        writeShort((short)value.Length, data);
		write(value, data);
    } 

    public static void WriteCollection(object[] value, List<byte> data) {
        writeByte((byte)PFDataType.kDataTypeCollection, data);
        UInt32 count = (UInt32)value.Length;
        // The count goes through WriteObject, so it carries its own tag and narrowest form; for
        // example, 3 elements are written as a Uint8 tag followed by 03.
        WriteObject(count, data);  //  [type][value]
        foreach(object obj in value) {
            WriteObject(obj, data);
        }
    } 

    public static void WriteMap(Dictionary<string, object> value, List<byte> data) {
        writeByte((byte)PFDataType.kDataTypeMap, data);
        UInt32 count = (UInt32)value.Count;
        WriteObject(count, data);
        foreach(KeyValuePair<string, object> entry in value) {
            string key = entry.Key;
            // Keys are written untagged and values tagged, so a reader must alternate the two
            // forms for each entry.
            writeString(key, data);
            WriteObject(entry.Value, data);
        }
    }

	public static void WriteObject(object val, List<byte> data) {
		Type type = val.GetType ();
		if (val is UInt32 || val is Int32 || val is Int16 || val is UInt16 || val is sbyte || val is byte) {
			Int64 convInt;
			convInt = Convert.ToInt64(val);
			// Zero and negative values take the signed path and positive values the unsigned one.
			// For example, 0 becomes Int8, -200 becomes Int16, 200 becomes Uint8 and 300 becomes
			// Uint16.
			if (convInt <= 0) {
				if (convInt >= -128 && convInt <= 127) {
					WriteInt8 ((sbyte)convInt, data);
				} else if (convInt >= -32768 && convInt <= 32767) {
					WriteInt16 ((Int16)convInt, data);
				} else {
					WriteInt32 ((Int32)convInt, data);
				}
			} else {
				if (convInt <= 255) {
					WriteUint8 ((byte)convInt, data);
				} else if (convInt <= 65535) {
					WriteUint16 ((UInt16)convInt, data);
				} else {
					// Positive values above 65535, including uint values beyond int range, become
					// Uint32, since convInt is a long and cannot overflow here.
					WriteUint32 ((UInt32)convInt, data);
				}
			}
		} else if (val is float) {
			WriteFloat32 ((float)val, data);
		} else if (val is double) {
			WriteFloat64 ((double)val, data);
		} else if (val is string) {
			WriteUtf8String ((string)val, data);
		} else if (val is byte[]) {
			WriteBytes ((byte[])val, data);
		} else if (val is object[]) {
			WriteCollection ((object[])val, data);
		} else if (val is List<object>) {
			WriteCollection(((List<object>)val).ToArray(), data);
		} else if (val is IDictionary<string, object>) {
			WriteMap ((Dictionary<string, object>)val, data);
		} else {
			throw new ArgumentException("The parameter did not meet requirements of being one of the serializable types." 
				+ "It's type was " + type + "." 
				+ "The valid types are: byte,sbyte,ushort,short,uint,int,float,double,string, byte[],object[],List<object>, and Dictionary<string,object>.",
				"WriteObject:val");
		}
	}
}
}
