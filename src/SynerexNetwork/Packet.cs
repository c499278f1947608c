/*
 * Builds outgoing packets and parses received ones in a single binary layout. The layout is a
 * 4-byte tag, the session ID and sender ID each with a one-byte length prefix, a reliable byte, a
 * type byte, and a 2-byte sequence number present only for reliable or ack packets. After those
 * come a 4-byte timestamp and a type-specific tail. Payload writes this layout through
 * PortableDataWriter and InitFromAddress reads it back in the same order, so the two must change
 * together. Parse failures are not thrown; they leave IsValid false.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Synerex
{
	/// <summary>
    /// This is a pathway specific implementation of seralization.
    /// </summary>
    public class Packet
    {
        // Within the Session
        public string SessionID { get; set; }
        public string SenderID { get; set; }
        public string DestinationID { get; set; }

        private string destinationSequenceKey;
        private string senderSequenceKey;

        /// <summary>
        /// Magic prefix checked by VerifyTag; its last two bytes are the version mark mentioned in
        /// Payload.
        /// </summary>
        static byte[] PACKET_TAG = new byte[]{(byte)'P', (byte)'F', 0x00, 0x01 };

		public string SenderSequenceKey
        {
			get
			{
				// Built on the first read and then cached, so SenderID and SequenceNumber must be
				// set before anyone reads the key; for example, SenderID "p1" with sequence 7
				// yields "p1.7".
				if (string.IsNullOrEmpty(this.senderSequenceKey))
				{
					this.senderSequenceKey = string.Format("{0}.{1}", this.SenderID, this.SequenceNumber);
				}
				return this.senderSequenceKey;
			}
        }

		public string DestinationSequenceKey
		{
			get
			{
				if (string.IsNullOrEmpty(this.destinationSequenceKey))
				{
					this.destinationSequenceKey = string.Format("{0}.{1}", this.DestinationID, this.SequenceNumber);
				}
				return this.destinationSequenceKey;
			}
		}
		
		public bool Reliable { get; set; }

        public ushort SequenceNumber { get; set; }
        public PacketType Type { get; set; }

        public float Timestamp { get; set; } // In seconds.

		public byte[] Address { get; set; }
		
        // What is in a Data Packet
        List<byte[]> dataBlocks = new List<byte[]>();

        /// <summary>
        /// Returns a new array on each read, but the byte arrays inside it are the same ones held
        /// by the packet.
        /// </summary>
        public object[] DataBlocks
        {
            get
            {
                return this.dataBlocks.ToArray();
            }
       }

		public Dictionary<string,object> InfoData { get; set; }

		/// <summary>
		/// Validity varifiies if the packet was properly constructed from a byte stream
		/// or has valid parameters if building a packet to send.
		/// </summary>
		
		public bool IsValid { get; private set; }
		
        /// <summary>
        /// Defaults to a valid, unreliable ping, so only a parse failure turns IsValid false.
        /// </summary>
        private Packet()
        {
			this.IsValid = true;
			this.Reliable = false;
			this.Timestamp = 0;
			this.Type = PacketType.kPacketPing;
			this.dataBlocks = new List<byte[]>();
        }
		
		/// <summary>
		/// Packet to be sent to an address location.
		/// </summary>
		/// <param name="addr"></param>
		/// <param name="peerID"></param>
		/// <param name="type"></param>
		public Packet(byte[] addr, string peerID, PacketType type) : this()
		{
			this.InitToAddress(addr, peerID, type);
		}

		/// <summary>
		/// Packet constructed from a byte stream. Used for received packets.
		/// </summary>
		/// <param name="addr"></param>
		/// <param name="data"></param>
		public Packet(byte[] addr, byte[] data) : this()
		{
			this.InitFromAddress(addr, data);
		}

		/// <summary>
		/// Requires exactly four bytes; a null or wrongly sized tag fails before any byte is
		/// compared.
		/// </summary>
		public static bool VerifyTag(byte[] tag)
		{
			if (tag == null || tag.Length != PACKET_TAG.Length)
			{
				return false;
			}

			bool tag0 = PACKET_TAG[0] == tag[0];
			bool tag1 = PACKET_TAG[1] == tag[1];
			bool tag2 = PACKET_TAG[2] == tag[2];
			bool tag3 = PACKET_TAG[3] == tag[3];
			return tag0 && tag1 && tag2 && tag3;
		}


        /// <summary>
        /// Sets only the address, destination and type; SessionID and SenderID must still be
        /// assigned before Payload, because Encoding.GetBytes throws on a null string.
        /// </summary>
        public void InitToAddress(byte[] addr, string peerID, PacketType type) 
		{
			this.Address = addr;
            this.DestinationID = peerID;
            this.Type = type;
        }



        public void InitFromAddress(byte[] addr, byte[] data) 
		{
            try
            {

				this.Address = addr;
                int position = 0;

                // Read magic tag values
                int tagLength = PACKET_TAG.Length;

                // Rejects input shorter than the tag before Array.Copy is called. Shortfalls
                // further on throw inside the try and also end with IsValid false.
                if (data.Length < tagLength)
                {
                    Log.d("(Packet) Invalid tag: too short (expected:"+tagLength+" actual:"+data.Length+")");
                    this.IsValid = false;
                    return;
                }

                byte[] dataTag = new byte[tagLength];
                Array.Copy(data, position, dataTag, 0, tagLength);
                position += tagLength;

                if (!Packet.VerifyTag(dataTag))
                {
                    Log.d("(Packet) Invalid tag: " + dataTag[0] + "." + dataTag[1] + "." + dataTag[2] + "." + dataTag[3] + " != " + PACKET_TAG[0] +
                                                    "." + PACKET_TAG[1] + "." + PACKET_TAG[2] + "." + PACKET_TAG[3]);
                    this.IsValid = false;
                    return;
                }

                // Each ID is a one-byte length followed by that many UTF-8 bytes, so an encoded ID
                // can be at most 255 bytes long.
                byte sessionIDLength = PortableDataReader.readByte(data, ref position);
                byte[] sessionIDData = new byte[sessionIDLength];
                Array.Copy(data, position, sessionIDData, 0, sessionIDLength);
                this.SessionID = Encoding.UTF8.GetString(sessionIDData);
                position += sessionIDLength;

                byte senderIdLength = PortableDataReader.readByte(data, ref position);
                byte[] senderIdData = new byte[senderIdLength];
                Array.Copy(data, position, senderIdData, 0, senderIdLength);
                this.SenderID = Encoding.UTF8.GetString(senderIdData);
                position += senderIdLength;

                this.Reliable = Convert.ToBoolean(PortableDataReader.readByte(data, ref position));
                this.Type = (PacketType)PortableDataReader.readByte(data, ref position);

                // Must match the condition in Payload, or every later field would be read at the
                // wrong offset.
                if (this.Reliable || this.Type == PacketType.kPacketAck)
                {
                    this.SequenceNumber = (ushort)PortableDataReader.readShort(data, ref position);
                }

                // Example: session "ab", sender "c" and an unreliable ping take 4+1+2+1+1+1+1+4 =
                // 15 bytes; a reliable ping adds the 2-byte sequence number, for 17.
                this.Timestamp = PortableDataReader.readFloat(data, ref position);

                // PacketType specific information.
                switch (this.Type)
                {
                    // A data packet's tail is a 2-byte block count, then each block as a 2-byte
                    // length followed by its bytes; both values are read as unsigned, giving up to
                    // 65535 each.
                    case PacketType.kPacketData:
					    // 2 byte count followed by the length-prefixed data blocks
					    
                        ushort packetBlocks = (ushort)PortableDataReader.readShort(data, ref position);
                        for (int i = 0; i < packetBlocks; ++i)
                        {
                            ushort packetDataLength = (ushort)PortableDataReader.readShort(data, ref position);
                            byte[] packetData = new byte[packetDataLength];
                            Array.Copy(data, position, packetData, 0, packetDataLength);
                            position += packetDataLength;
                            this.dataBlocks.Add(packetData);
                        }
                        
					    break;
					case PacketType.kPacketConnect:
					case PacketType.kPacketInfo:
					    // A length of zero means no info dictionary, and InfoData stays null.
					    // Otherwise the bytes are a portable-data blob whose first item is cast to
					    // the dictionary.
					    ushort infoDataLength = (ushort)PortableDataReader.readShort(data, ref position);
					    if (infoDataLength > 0)
						{
							byte[] iData = new byte[infoDataLength];
							Array.Copy(data, position, iData, 0, infoDataLength);
							position += infoDataLength;
							PFPortableData pData = PFPortableData.PortableDataWithData(iData);
							this.InfoData = (Dictionary<string,object>)pData.ItemAtIndex(0);
						}
                        break;

                    default:
                        break;
                }
                
					
            }
            catch(Exception ex)
            {
                Log.d("(PFNetworkRouteWiFi) Packet parsing exception: " + ex.Message);
                this.IsValid = false;
            }
        }

        public void AddData(byte[] data)
        {
            this.dataBlocks.Add(data);
        }

        /// <summary>
        /// Emits fields in exactly the order InitFromAddress reads them.
        /// </summary>
        public byte[] Payload() 
		{
            List<byte> Payload = new List<byte>();

            // Writing out the "PF" + VERSION "\x00\x01" magic mark
            Payload.AddRange(PACKET_TAG);

            byte[] SessionIDData = Encoding.UTF8.GetBytes(this.SessionID);
            // The length is stored in one byte, matching the reader's readByte.
            byte SessionIDLength = (byte)SessionIDData.Length;
            PortableDataWriter.writeByte(SessionIDLength, Payload);
            PortableDataWriter.write(SessionIDData, Payload);

            byte[] SenderIDData = Encoding.UTF8.GetBytes(this.SenderID);
            byte SenderIDLength = (byte)SenderIDData.Length;
            PortableDataWriter.writeByte(SenderIDLength, Payload);
            PortableDataWriter.write(SenderIDData, Payload);

            PortableDataWriter.writeByte(Convert.ToByte(this.Reliable), Payload);
            PortableDataWriter.writeByte((byte)this.Type, Payload);

            // The sequence number is written only under the same condition the reader checks.
            if (this.Reliable || this.Type == PacketType.kPacketAck)
            {
                PortableDataWriter.writeShort((short)this.SequenceNumber, Payload);
            }

           
            PortableDataWriter.writeFloat(this.Timestamp, Payload);

            switch (this.Type)
            {
                case PacketType.kPacketData:
				    // Counts and lengths are cast to short, and the reader reads them back as
				    // ushort, so values up to 65535 round-trip.
				    short packetCount = (short)this.dataBlocks.Count;
                    PortableDataWriter.writeShort(packetCount, Payload);
                    foreach (byte[] packetData in this.dataBlocks)
                    {
                        PortableDataWriter.writeShort((short)packetData.Length, Payload);
                        PortableDataWriter.write(packetData, Payload);
                    }
                    break;
				case PacketType.kPacketConnect:
				case PacketType.kPacketInfo:
                    // A null InfoData is written as a zero length, which the reader treats as "no
                    // dictionary".
                    if (this.InfoData != null)
					{
						PFPortableData data = PFPortableData.PortableData();
						data.AddItem(this.InfoData);
						byte[] infoData = data.GetBytes();
						PortableDataWriter.writeShort((short)infoData.Length, Payload);
						PortableDataWriter.write(infoData, Payload);
					}
					else
					{
                        PortableDataWriter.writeShort(0, Payload);
					}
                    break;
            }
			return Payload.ToArray();
        }
    }
}
