// Stands in for the Synerex peer relay (PFConstants.SYNEREX_HOST:SYNEREX_PORT) that InternetRoute talks to over TCP:
// takes each peer's identification (sysID, sessionID, display name, mode, availability), tells every peer of a
// session which others are there and available (Availability frames), forwards Data frames to the named peers of the
// sender's session, and announces a peer whose socket closed (Disconnected). Big-endian integers; strings are
// [u8 byte length][UTF-8]; frames are parsed incrementally (a frame may come split or several in one read).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace StandIn.Server
{
    public class Relay
    {
        const byte Availability = 1, Data = 2, Disconnected = 3, ChangeAvailability = 4;

        class Peer
        {
            public TcpClient Tcp;
            public NetworkStream Stream;
            public string Id, Session, Name;
            public byte Mode;
            public bool Available, Identified, Replaced;
        }

        readonly TcpListener listener;
        readonly List<Peer> peers = new List<Peer>();
        public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }
        /// <summary>A lossy link (for tests): a data payload it answers true for is not forwarded.</summary>
        public Func<byte[], bool> Loses;

        public Relay(int port) { listener = new TcpListener(IPAddress.Loopback, port); }

        public void Start()
        {
            listener.Start();
            new Thread(() => {
                while (true)
                {
                    TcpClient c;
                    try { c = listener.AcceptTcpClient(); } catch { break; }
                    c.NoDelay = true;
                    var p = new Peer { Tcp = c, Stream = c.GetStream() };
                    new Thread(() => Run(p)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop() { listener.Stop(); }

        void Run(Peer p)
        {
            var buffer = new List<byte>();
            var chunk = new byte[8192];
            try
            {
                int n;
                while ((n = p.Stream.Read(chunk, 0, chunk.Length)) > 0)
                {
                    buffer.AddRange(chunk.Take(n));
                    int used;
                    while ((used = Parse(p, buffer.ToArray())) > 0) buffer.RemoveRange(0, used);
                    if (used < 0) break;   // a frame we can't read: the stream can't be followed any more
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            Leave(p);
        }

        /// <summary>Handles one whole frame at the start of data; returns the bytes it took, 0 when the frame is not
        /// complete yet, -1 when it is not a frame.</summary>
        int Parse(Peer p, byte[] data)
        {
            int at = 0;
            try
            {
                if (!p.Identified)
                {
                    string id = Str(data, ref at), session = Str(data, ref at), name = Str(data, ref at);
                    byte mode = U8(data, ref at);
                    bool available = U8(data, ref at) == 1;
                    Identify(p, id, session, name, mode, available);
                    return at;
                }
                byte type = U8(data, ref at);
                if (type == ChangeAvailability)
                {
                    bool available = U8(data, ref at) == 1;
                    lock (peers) { p.Available = available; }
                    Console.WriteLine("[relay] " + p.Id + " available=" + available);
                    Announce(p.Session);
                    return at;
                }
                if (type == Data)
                {
                    int count = U8(data, ref at);
                    var to = new List<string>();
                    for (int i = 0; i < count; i++) to.Add(Str(data, ref at));
                    int len = U16(data, ref at);
                    if (at + len > data.Length) return 0;
                    var payload = new byte[len];
                    Array.Copy(data, at, payload, 0, len);
                    at += len;
                    Forward(p, to, payload);
                    return at;
                }
                Console.WriteLine("[relay] unknown frame type " + type + " from " + p.Id + "; closing it");
                return -1;
            }
            catch (IndexOutOfRangeException) { return 0; }
        }

        static byte U8(byte[] d, ref int at) { if (at >= d.Length) throw new IndexOutOfRangeException(); return d[at++]; }
        static int U16(byte[] d, ref int at) { int hi = U8(d, ref at); return (hi << 8) | U8(d, ref at); }
        static string Str(byte[] d, ref int at)
        {
            int len = U8(d, ref at);
            if (at + len > d.Length) throw new IndexOutOfRangeException();
            string s = Encoding.UTF8.GetString(d, at, len);
            at += len;
            return s;
        }

        static void PutStr(List<byte> o, string s)
        {
            byte[] b = Encoding.UTF8.GetBytes(s ?? "");
            if (b.Length > 255) Array.Resize(ref b, 255);
            o.Add((byte)b.Length);
            o.AddRange(b);
        }

        static void PutU16(List<byte> o, int v) { o.Add((byte)(v >> 8)); o.Add((byte)v); }

        void Identify(Peer p, string id, string session, string name, byte mode, bool available)
        {
            Peer old;
            lock (peers)
            {
                old = peers.FirstOrDefault(x => x.Id == id && x != p);
                if (old != null) { old.Replaced = true; peers.Remove(old); }
                p.Id = id; p.Session = session; p.Name = name; p.Mode = mode; p.Available = available; p.Identified = true;
                peers.Add(p);
            }
            if (old != null) old.Tcp.Close();   // the same peer again (a reconnect): the new socket takes its place
            Console.WriteLine("[relay] " + id + " (" + name + ") joined session " + session + " available=" + available);
            if (old != null && old.Session != session) Announce(old.Session);
            Announce(session);
        }

        /// <summary>Sends every peer of the session the list of the others with their availability.</summary>
        void Announce(string session)
        {
            List<Peer> members;
            lock (peers) members = peers.Where(x => x.Session == session).ToList();
            foreach (Peer to in members)
            {
                var o = new List<byte> { Availability, 0 };
                List<Peer> others = members.Where(x => x != to).ToList();
                PutU16(o, others.Count);
                foreach (Peer x in others) { PutStr(o, x.Id); PutStr(o, x.Name); o.Add((byte)(x.Available ? 1 : 0)); }
                Send(to, o);
            }
        }

        void Forward(Peer from, List<string> to, byte[] payload)
        {
            if (Loses != null && Loses(payload)) return;
            var o = new List<byte> { Data };
            PutStr(o, from.Id);
            PutStr(o, from.Name);
            PutU16(o, payload.Length);
            o.AddRange(payload);
            List<Peer> targets;
            lock (peers) targets = peers.Where(x => x.Session == from.Session && to.Contains(x.Id)).ToList();
            foreach (Peer t in targets) Send(t, o);
        }

        void Leave(Peer p)
        {
            bool was;
            lock (peers) was = peers.Remove(p);
            try { p.Tcp.Close(); } catch { }
            if (!was || p.Replaced) return;
            Console.WriteLine("[relay] " + p.Id + " left session " + p.Session);
            var o = new List<byte> { Disconnected };
            PutStr(o, p.Id);
            List<Peer> others;
            lock (peers) others = peers.Where(x => x.Session == p.Session).ToList();
            foreach (Peer x in others) Send(x, o);
            Announce(p.Session);
        }

        /// <summary>A broken link (for tests): closes the relay's socket to that peer, as a dropped connection, and
        /// tells the others at once (before the peer can connect again in its place).</summary>
        public void Cut(string id)
        {
            List<Peer> cut;
            lock (peers) cut = peers.Where(x => x.Id == id).ToList();
            foreach (Peer p in cut) { p.Tcp.Client.Shutdown(SocketShutdown.Both); Leave(p); }
        }

        static void Send(Peer to, List<byte> frame)
        {
            byte[] b = frame.ToArray();
            try { lock (to) to.Stream.Write(b, 0, b.Length); }
            catch (Exception) { }   // its reader notices the closed socket and it leaves
        }
    }
}
