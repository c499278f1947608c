/*
 * TcpFrames builds and parses length-prefixed frames and the typed argument lists inside them, and
 * both TcpServer and TcpTransport read with Receive and write with Frame and Send. A transport's
 * outgoing Create, RFC or Destroy goes to the server, whose Forward relays the same bytes to the
 * other players, where Execute turns them into PFTNManager.OnCreate, PFTNObject.Execute or a Unity
 * Destroy. Receive keeps unfinished frames in a per-socket byte list, so each socket must keep its
 * own buffer from one call to the next. TcpPump, created by the first successful Connect, drives
 * both Poll methods from Update.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;

// PFTNet over TCP: the host peer runs a small game server (PFTNServerInstance) on PFTNManager.serverAddress:serverPort,
// every peer (the host too) connects to it; the server numbers the players (host = 1), forwards each creation, RFC and
// destruction to the other players (Target.Host only to the host) and keeps the persistent/saved ones for late joiners.
// Frames: [int32 length][u8 type][body], little-endian (BinaryWriter). Sockets are polled each frame on the main thread.

namespace PFTNet
{
    public static class TcpFrames
    {
        /// <summary>
        /// Type byte values, written right after the length; the server reads them at body[0] to
        /// decide whether a frame is saved and who gets it.
        /// </summary>
        public const byte PlayerId = 1, Create = 2, RFC = 3, Destroy = 4;

        public static byte[] Frame(byte type, Action<BinaryWriter> body)
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            // Placeholder for the length, overwritten once the body size is known.
            w.Write(0);
            w.Write(type);
            body(w);
            w.Flush();
            byte[] bytes = ms.ToArray();
            // The length counts the type byte and body but not the four-byte prefix: a Destroy
            // frame is 4 + 1 + 4 = 9 bytes, so 5 is written over the placeholder.
            BitConverter.GetBytes(bytes.Length - 4).CopyTo(bytes, 0);
            return bytes;
        }

        /// <summary>Reads what the socket has into the buffer and returns every complete frame (type byte + body).</summary>
        public static List<byte[]> Receive(Socket socket, List<byte> buffer, out bool closed)
        {
            closed = false;
            List<byte[]> frames = new List<byte[]>();
            try
            {
                // Poll with a zero timeout never blocks; a socket also reads as readable when the
                // peer has closed it.
                while (socket.Poll(0, SelectMode.SelectRead))
                {
                    // The chunk is at least one byte so a readable socket with nothing available
                    // still gets a Receive, whose zero result marks the close.
                    byte[] chunk = new byte[Math.Max(socket.Available, 1)];
                    int n = socket.Receive(chunk);
                    if (n <= 0) { closed = true; break; }
                    for (int i = 0; i < n; i++) buffer.Add(chunk[i]);
                }
            }
            catch (SocketException) { closed = true; }
            catch (ObjectDisposedException) { closed = true; }
            // Frames already buffered are still parsed after a close, so bytes that arrived before
            // it are delivered.
            while (buffer.Count >= 4)
            {
                int len = BitConverter.ToInt32(buffer.GetRange(0, 4).ToArray(), 0);
                // Every frame has at least its type byte, so a length of zero or less means the
                // stream can't be parsed further.
                if (len <= 0) { closed = true; buffer.Clear(); break; }
                // An unfinished frame stays in the buffer for the next call.
                if (buffer.Count < 4 + len) break;
                frames.Add(buffer.GetRange(4, len).ToArray());
                buffer.RemoveRange(0, 4 + len);
            }
            return frames;
        }

        public static bool Send(Socket socket, byte[] frame)
        {
            // Socket and disposal errors come back as false; the caller decides whether to drop
            // the link.
            try { socket.Send(frame); return true; }
            catch (SocketException) { return false; }
            catch (ObjectDisposedException) { return false; }
        }

        public static void WriteArgs(BinaryWriter w, object[] args)
        {
            // Layout is the count, then for each argument a tag byte and its value; ReadArgs must
            // use the same tags in the same way.
            w.Write(args.Length);
            foreach (object o in args)
            {
                // Null is a lone tag 0; enums carry their assembly-qualified type name and int
                // value so the receiver can rebuild the same enum type. Any type not listed throws
                // out of the Frame call that is writing the body.
                if (o == null) w.Write((byte)0);
                else if (o is Enum) { w.Write((byte)1); w.Write(o.GetType().AssemblyQualifiedName); w.Write(Convert.ToInt32(o)); }
                else if (o is bool) { w.Write((byte)2); w.Write((bool)o); }
                else if (o is int) { w.Write((byte)3); w.Write((int)o); }
                else if (o is byte) { w.Write((byte)4); w.Write((byte)o); }
                else if (o is float) { w.Write((byte)5); w.Write((float)o); }
                else if (o is double) { w.Write((byte)6); w.Write((double)o); }
                else if (o is long) { w.Write((byte)7); w.Write((long)o); }
                else if (o is string) { w.Write((byte)8); w.Write((string)o); }
                else if (o is Vector3) { Vector3 v = (Vector3)o; w.Write((byte)9); w.Write(v.x); w.Write(v.y); w.Write(v.z); }
                else if (o is Vector2) { Vector2 v = (Vector2)o; w.Write((byte)10); w.Write(v.x); w.Write(v.y); }
                else if (o is Quaternion) { Quaternion q = (Quaternion)o; w.Write((byte)11); w.Write(q.x); w.Write(q.y); w.Write(q.z); w.Write(q.w); }
                else throw new ArgumentException("PFTNet cannot send a " + o.GetType());
            }
        }

        public static object[] ReadArgs(BinaryReader r)
        {
            // Tag 0 has no case below, so a null argument stays null in the array.
            object[] args = new object[r.ReadInt32()];
            for (int i = 0; i < args.Length; i++)
            {
                switch (r.ReadByte())
                {
                    // Type.GetType resolves the sender's assembly-qualified name, and
                    // Enum.ToObject boxes the int as that enum.
                    case 1: Type t = Type.GetType(r.ReadString()); args[i] = Enum.ToObject(t, r.ReadInt32()); break;
                    case 2: args[i] = r.ReadBoolean(); break;
                    case 3: args[i] = r.ReadInt32(); break;
                    case 4: args[i] = r.ReadByte(); break;
                    case 5: args[i] = r.ReadSingle(); break;
                    case 6: args[i] = r.ReadDouble(); break;
                    case 7: args[i] = r.ReadInt64(); break;
                    case 8: args[i] = r.ReadString(); break;
                    case 9: args[i] = new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle()); break;
                    case 10: args[i] = new Vector2(r.ReadSingle(), r.ReadSingle()); break;
                    case 11: args[i] = new Quaternion(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle()); break;
                }
            }
            return args;
        }
    }

    /// <summary>The game server a host runs: numbers the players and forwards their frames.</summary>
    public class TcpServer
    {
        /// <summary>
        /// Per-connection state; buffer holds the bytes of a frame not yet complete.
        /// </summary>
        class Player { public Socket socket; public int id; public List<byte> buffer = new List<byte>(); }

        private TcpListener listener;
        private List<Player> players = new List<Player>();
        /// <summary>
        /// Complete frames, length prefix included, replayed in arrival order to each player who
        /// connects later.
        /// </summary>
        private List<byte[]> saved = new List<byte[]>();
        /// <summary>
        /// Ids are handed out in accept order starting at 1 and never reused, so the first peer
        /// accepted is player 1, the one Target.Host frames go to.
        /// </summary>
        private int nextId = 1;

        public TcpServer(string address, int port)
        {
            listener = new TcpListener(IPAddress.Parse(address), port);
            listener.Start();
        }

        public void Stop()
        {
            listener.Stop();
            foreach (Player p in players) p.socket.Close();
            players.Clear();
        }

        public void Poll()
        {
            while (listener.Pending())
            {
                // AcceptSocket doesn't wait here because Pending reported a waiting connection.
                Player p = new Player { socket = listener.AcceptSocket(), id = nextId++ };
                p.socket.NoDelay = true;
                players.Add(p);
                // The id frame goes first so the new player has its playerID before the saved
                // creations and RFCs reach it.
                TcpFrames.Send(p.socket, TcpFrames.Frame(TcpFrames.PlayerId, w => w.Write(p.id)));
                foreach (byte[] f in saved) TcpFrames.Send(p.socket, f);
            }
            // Iterates a copy because closed players are removed inside the loop.
            foreach (Player p in players.ToArray())
            {
                bool closed;
                foreach (byte[] body in TcpFrames.Receive(p.socket, p.buffer, out closed)) Forward(p, body);
                if (closed) { p.socket.Close(); players.Remove(p); }
            }
        }

        private static bool SavedFor(byte[] frame, uint objectID)
        {
            // The reader skips the 4-byte length and the type byte, so for an RFC frame it starts
            // at the object id.
            BinaryReader r = new BinaryReader(new MemoryStream(frame, 5, frame.Length - 5));
            // A Create body puts rccId and the prefab name before the object id, so those are read
            // and dropped.
            if (frame[4] == TcpFrames.Create) { r.ReadInt32(); r.ReadString(); }
            return r.ReadUInt32() == objectID;
        }

        private void Forward(Player from, byte[] body)
        {
            // Receive strips the length prefix, so it is put back before the frame is stored or
            // relayed.
            byte[] frame = new byte[body.Length + 4];
            BitConverter.GetBytes(body.Length).CopyTo(frame, 0);
            body.CopyTo(frame, 4);
            bool save = false, hostOnly = false;
            // SendCreate writes the persistent flag last, so the body's final byte is that bool, 1
            // when true.
            if (body[0] == TcpFrames.Create) save = body[body.Length - 1] == 1;
            else if (body[0] == TcpFrames.RFC)
            {
                // body[1..4] is the object id, so the target byte sits at index 5.
                Target target = (Target)body[5];
                save = target == Target.AllSaved || target == Target.OthersSaved;
                hostOnly = target == Target.Host;
            }
            if (body[0] == TcpFrames.Destroy && body.Length >= 5)
            {
                uint gone = BitConverter.ToUInt32(body, 1);
                // Drops the saved Create and RFC frames of the destroyed object so late joiners
                // don't rebuild it; the Destroy frame itself is not saved.
                saved.RemoveAll(f => SavedFor(f, gone));
            }
            if (save) saved.Add(frame);
            // The sender never gets its own frame back, and a Target.Host RFC goes only to player
            // 1.
            foreach (Player p in players)
                if (p != from && (!hostOnly || p.id == 1)) TcpFrames.Send(p.socket, frame);
        }
    }

    /// <summary>A player's link to the game server; plugged into PFTNManager.transport.</summary>
    public class TcpTransport : IPFTNTransport
    {
        private Socket socket;
        private List<byte> buffer = new List<byte>();
        private int id;

        /// <summary>
        /// True only after the server's PlayerId frame has set a non-zero id; until then Send drops
        /// outgoing frames.
        /// </summary>
        public bool isConnected { get { return socket != null && id != 0; } }
        /// <summary>
        /// Hosting depends on whether this process runs the server, not on playerID.
        /// </summary>
        public bool isHosting { get { return PFTNServerInstance.server != null; } }
        public int playerID { get { return id; } }

        public void Connect()
        {
            // Closes any earlier socket and resets the buffer and id first.
            Disconnect();
            socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            socket.NoDelay = true;
            socket.ReceiveBufferSize = TcpProtocol.maxBufferSize;
            socket.SendBufferSize = TcpProtocol.maxBufferSize * TcpProtocol.sendBufferCount;
            // SendTimeout is in milliseconds, hence the factor of 1000 on the delay in seconds.
            socket.SendTimeout = (int)(TcpProtocol.sendBufferDelay * 1000f);
            try { socket.Connect(PFTNManager.serverAddress, PFTNManager.serverPort); }
            catch (SocketException ex)
            {
                // After a failure the socket is discarded, so isConnected stays false and the pump
                // is not started.
                Debug.LogWarning("PFTNet: cannot reach the game server: " + ex.Message);
                socket.Close();
                socket = null;
                return;
            }
            // Ensure does nothing if the pump exists; once it does, it polls this transport every
            // frame.
            TcpPump.Ensure();
        }

        public void Disconnect()
        {
            if (socket == null) return;
            socket.Close();
            socket = null;
            buffer.Clear();
            id = 0;
        }

        public void Poll()
        {
            // Nothing to read until Connect has succeeded.
            if (socket == null) return;
            bool closed;
            foreach (byte[] body in TcpFrames.Receive(socket, buffer, out closed)) Execute(body);
            // Frames read before the close are executed first, then the link is reset.
            if (closed) Disconnect();
        }

        private void Execute(byte[] body)
        {
            // The reader starts after the type byte; the field order below must match the Send
            // methods.
            BinaryReader r = new BinaryReader(new MemoryStream(body, 1, body.Length - 1));
            switch (body[0])
            {
                case TcpFrames.PlayerId:
                    id = r.ReadInt32();
                    Debug.Log("PFTNet: connected to the game server as player " + id);
                    break;
                case TcpFrames.Create:
                    int rccId = r.ReadInt32();
                    GameObject prefab = PFTNManager.FindPrefab(r.ReadString());
                    uint objectID = r.ReadUInt32();
                    // owner is the id the creator wrote, not this player's id.
                    int owner = r.ReadInt32();
                    // The trailing persistent bool is left unread; only the server uses it.
                    PFTNManager.OnCreate(rccId, prefab, objectID, owner, TcpFrames.ReadArgs(r));
                    break;
                case TcpFrames.RFC:
                    uint uid = r.ReadUInt32();
                    // The target byte only steers the server's routing.
                    r.ReadByte();
                    int rfcId = r.ReadInt32();
                    string rfcName = r.ReadString();
                    object[] args = TcpFrames.ReadArgs(r);
                    PFTNObject tno = PFTNObject.Find(uid);
                    // An empty name becomes null, so the RFC is addressed by rfcId alone; frames
                    // for objects not found here are ignored.
                    if (tno != null) tno.Execute(rfcId, rfcName.Length == 0 ? null : rfcName, args);
                    break;
                case TcpFrames.Destroy:
                    PFTNObject gone = PFTNObject.Find(r.ReadUInt32());
                    // Unity carries out the destroy at the end of the current frame.
                    if (gone != null) UnityEngine.Object.Destroy(gone.gameObject);
                    break;
            }
        }

        private void Send(byte[] frame)
        {
            // A failed send tears the link down.
            if (isConnected && !TcpFrames.Send(socket, frame)) Disconnect();
        }

        public void SendCreate(int rccId, GameObject prefab, uint objectID, bool persistent, object[] args)
        {
            Send(TcpFrames.Frame(TcpFrames.Create, w => {
                // A null prefab is sent as an empty name; the sender's own id goes as owner.
                w.Write(rccId); w.Write(prefab != null ? prefab.name : ""); w.Write(objectID); w.Write(id);
                TcpFrames.WriteArgs(w, args); w.Write(persistent);
            }));
        }

        public void SendRFC(uint objectID, int rfcId, string rfcName, Target target, object[] args)
        {
            Send(TcpFrames.Frame(TcpFrames.RFC, w => {
                // A null rfcName is sent as an empty string, which Execute turns back into null.
                w.Write(objectID); w.Write((byte)target); w.Write(rfcId); w.Write(rfcName ?? ""); TcpFrames.WriteArgs(w, args);
            }));
        }

        public void SendDestroy(uint objectID)
        {
            Send(TcpFrames.Frame(TcpFrames.Destroy, w => w.Write(objectID)));
        }
    }

    /// <summary>Polls the game server and the transport once a frame.</summary>
    public class TcpPump : MonoBehaviour
    {
        private static TcpPump pump;

        public static void Ensure()
        {
            // Only one pump per process; DontDestroyOnLoad keeps it polling across scene loads.
            if (pump != null) return;
            GameObject go = new GameObject("PFTNet");
            DontDestroyOnLoad(go);
            pump = go.AddComponent<TcpPump>();
        }

        void Update()
        {
            // Polls the server first and then the local transport, each only when it exists.
            if (PFTNServerInstance.server != null) PFTNServerInstance.server.Poll();
            TcpTransport t = PFTNManager.transport as TcpTransport;
            if (t != null) t.Poll();
        }
    }
}
