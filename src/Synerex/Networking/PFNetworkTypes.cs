/*
 * Declares the networking layer's shared enums, configuration, delegates and callback interfaces.
 * Several enums are wire values: MsgType opens each relay frame, PayloadType opens each relayed
 * payload, PFDataType tags each portable-data item, and PFNetworkMode is written in the
 * identification frame. Their numbers must therefore stay as declared. NetworkRouteDelegator
 * callbacks name the NetworkRoute they come from, while PFNetworkDelegator callbacks name the
 * PFNetwork.
 */
using System;

namespace Synerex
{
    // Routes are bit flags: a peer's AvailableRoutes is a mask of these (0 = none).
    public enum PFNetworkRoute
    {
        /// <summary>
        /// The values are powers of two so they combine into a mask; for example, Bluetooth |
        /// Internet = 5. The zero member has no bit, so testing a mask against it with &amp; never
        /// matches.
        /// </summary>
        kPFNetworkRouteAny = 0,
        kPFNetworkRouteBluetooth = 1,
        kPFNetworkRouteWiFi = 2,
        kPFNetworkRouteInternet = 4
    }

    public enum PFPeerState
    {
        kPFPeerStateDisconnected = 0,
        kPFPeerStateConnectPending,
        kPFPeerStateConnected,
        kPFPeerStateReconnecting,
        kPFPeerStateReconnectPending,
        /// <summary>
        /// An alias of the value 0. With two names on one value, ToString may print either one, so
        /// compare values, not names.
        /// </summary>
        NotConnected = kPFPeerStateDisconnected
    }

    // Sent as one byte in the identification frame.
    public enum PFNetworkMode
    {
        kPFNetworkModePeer = 0,
        kPFNetworkModeServer = 1,
        kPFNetworkModeClient = 2
    }

    public enum PFNetworkSendMode
    {
        kPFNetworkSendUnreliable = 0,
        kPFNetworkSendReliable = 1
    }

    // Relay frame types (first byte of every frame after the identification).
    public enum MsgType : byte
    {
        /// <summary>
        /// Numbering starts at 1, so a zero first byte matches no frame type.
        /// </summary>
        kMsgTypeAvailability = 1,
        kMsgTypeData = 2,
        kMsgTypeDisconnected = 3,
        kMsgTypeChangeAvailability = 4
    }

    // Peer-to-peer tag, first int of a relayed payload.
    public enum PayloadType
    {
        kPTConnect = 1,
        kPTConnectResponse = 2,
        kPTDisconnect = 3,
        kPTData = 4
    }

    // Tag bytes of PFPortableData items (fixed by PortableDataWriter).
    public enum PFDataType : byte
    {
        /// <summary>
        /// These are byte tags, so renumbering a member makes data written under the old number
        /// read as a different type.
        /// </summary>
        kDataTypeUint8 = 0,
        kDataTypeInt8 = 1,
        kDataTypeUint16 = 2,
        kDataTypeInt16 = 3,
        kDataTypeUint32 = 4,
        kDataTypeInt32 = 5,
        kDataTypeFloat32 = 6,
        kDataTypeFloat64 = 7,
        kDataTypeUtf8String = 8,
        kDataTypeBytes = 9,
        kDataTypeCollection = 10,
        kDataTypeMap = 11
    }

    public enum PacketType : byte
    {
        /// <summary>
        /// Numbered implicitly from 0, so inserting a member in the middle shifts every later
        /// value.
        /// </summary>
        kPacketPing = 0,
        kPacketAck,
        kPacketData,
        kPacketConnect,
        kPacketInfo
    }

    public static class PFSessionRole
    {
        /// <summary>
        /// Same number as kPFNetworkModeClient (2).
        /// </summary>
        public const int RoleClient = 2;
    }

    public class PFNetworkConfig
    {
        public string displayName;
        public string sessionId;
        /// <summary>
        /// Both timeouts start at 5.0 and the mode starts at peer unless the caller sets them.
        /// </summary>
        public float connectTimeout = 5.0f;
        public float disconnectTimeout = 5.0f;
        public PFNetworkMode networkMode = PFNetworkMode.kPFNetworkModePeer;
    }

    public delegate string PeerIdentifierGenerator();
    public delegate void PFMessageHandler(PFPortableData data, string sender);
    public delegate void LogWrite(string text);

    public interface IInitable
    {
        void Init();
    }

    public interface PFNetworkDelegator
    {
        bool networkShouldAcceptConnection(PFNetwork network, string peerId);
        void networkPeerRouteChangedAvailability(PFNetwork network, string peerID, PFNetworkRoute route, bool available);
        void networkPeerChangedState(PFNetwork network, string peerID, PFPeerState state);
        void networkConnectionAttemptFailed(PFNetwork network, string peerID, string error);
        void networkReconnectionFailed(PFNetwork network, string peerID);
        void networkReceivedData(PFNetwork network, byte[] data, string peer);
        void networkWillShutdown(PFNetwork network);
    }

    public interface NetworkRouteDelegator
    {
        bool routeShouldAcceptConnection(NetworkRoute route, string peerId);
        void routePeerChangeState(NetworkRoute route, string peerId, PFPeerState state);
        void routePeerChangedAvailabilty(NetworkRoute route, string peerId, bool available);
        void routeConnectionAttemptFailed(NetworkRoute route, string peerId, string error);
        void routeReceivedData(NetworkRoute route, string peerID, byte[] data);
    }

    public interface PFMessengerDelegator
    {
        void PFUnhandledMessage(string message, PFPortableData data, string sender);
    }
}

namespace Common
{
    public enum SessionState
    {
        kPFSessionStateLobby = 0
    }
}
