// A plain stand-in for Unity 4's legacy networking (Network, NetworkView, RPC), written for this
// project, not Unity's code: one NetPeer per World over real, non-blocking loopback TCP sockets,
// polled once a frame; length-prefixed binary frames.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;

namespace UnityEngine
{
    public enum NetworkPeerType { Disconnected, Server, Client, Connecting }
    public enum RPCMode { Server, Others, All, OthersBuffered, AllBuffered }
    public enum NetworkDisconnection { LostConnection, Disconnected }
    public enum NetworkConnectionError
    {
        NoError, ConnectionFailed, AlreadyConnectedToServer, TooManyConnectedPlayers,
        CreateSocketOrThreadFailure, EmptyConnectTarget
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RPCAttribute : Attribute { }

    public struct NetworkPlayer
    {
        public int index;
        public NetworkPlayer(int index) { this.index = index; }
        /// <summary>
        /// This stub gives a fixed loopback address for every player, unlike Unity, which gives the
        /// player's real IP address.
        /// </summary>
        public string ipAddress { get { return "127.0.0.1"; } }
        public int port { get { return World.current == null ? 0 : World.current.net.PortOf(index); } }
        public static bool operator ==(NetworkPlayer a, NetworkPlayer b) { return a.index == b.index; }
        public static bool operator !=(NetworkPlayer a, NetworkPlayer b) { return a.index != b.index; }
        public override bool Equals(object o) { return o is NetworkPlayer p && p.index == index; }
        public override int GetHashCode() { return index; }
        public override string ToString() { return index.ToString(CultureInfo.InvariantCulture); }
    }

    public struct NetworkViewID
    {
        public int id;
        public NetworkPlayer owner;
        public NetworkViewID(int id, NetworkPlayer owner) { this.id = id; this.owner = owner; }
        public override string ToString() { return "ViewID " + id + " (owner " + owner + ")"; }
    }

    public class NetworkView : Behaviour
    {
        public NetworkViewID viewID { get; internal set; }
        public NetworkPlayer owner { get { return viewID.owner; } }
        public bool isMine { get { return owner == Network.player; } }

        // scene views take the next scene ID (OnCreated runs after a clone's field copy);
        // network-instantiated clones get theirs just before Awake
        protected internal override void OnCreated() { World.current.net.SceneView(this); }

        public void RPC(string name, RPCMode mode, params object[] args)
        {
            World.current.net.Rpc(this, name, (byte)mode, 0, args);
        }

        public void RPC(string name, NetworkPlayer target, params object[] args)
        {
            World.current.net.Rpc(this, name, NetPeer.ToPlayer, target.index, args);
        }
    }

    public static class Network
    {
        static NetPeer net { get { return World.current.net; } }
        /// <summary>
        /// useNat is ignored, and the server binds only the loopback address, so only peers on this
        /// machine can join; Unity listens for remote players and uses NAT punchthrough when useNat
        /// is true.
        /// </summary>
        public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
        {
            return net.InitializeServer(connections, listenPort);
        }
        public static NetworkConnectionError Connect(string IP, int remotePort) { return net.Connect(IP, remotePort); }
        /// <summary>
        /// timeout is ignored in this stub: each connection gets one last non-blocking send and is
        /// closed at once, where Unity waits up to timeout milliseconds for the disconnect notice
        /// to go out.
        /// </summary>
        public static void Disconnect(int timeout = 200) { net.Disconnect(); }
        public static NetworkPeerType peerType { get { return net.peerType; } }
        public static bool isServer { get { return net.peerType == NetworkPeerType.Server; } }
        public static bool isClient { get { return net.peerType == NetworkPeerType.Client; } }
        public static NetworkPlayer player { get { return new NetworkPlayer(net.player); } }
        public static NetworkPlayer[] connections { get { return net.Connections(); } }
        public static int GetAveragePing(NetworkPlayer target) { return net.Ping(target.index); }
        /// <summary>
        /// group is dropped in this stub, unlike Unity, which puts the instantiation and its view's
        /// messages in that network group.
        /// </summary>
        public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group)
        {
            return net.Instantiate(prefab, position, rotation);
        }
        public static void RemoveRPCs(NetworkPlayer target) { net.RemoveRPCs(target.index); }
        public static void DestroyPlayerObjects(NetworkPlayer target) { net.DestroyPlayerObjects(target.index); }
    }

    // The network peer of one World. All socket I/O is non-blocking; Receive() (called by
    // World.Step each frame) accepts, completes connects, reads whole frames and acts on them.
    public sealed class NetPeer
    {
        internal const byte ToPlayer = 255;
        const byte MWelcome = 1, MFull = 2, MRpc = 3, MInst = 4, MRemove = 5, MDestroy = 6, MPing = 7, MPong = 8;
        const int MaxFrame = 1 << 24, ConnectTimeoutMs = 5000;

        sealed class Conn
        {
            public Socket sock; public int player, port, ping, len, olen;
            public bool welcomed, closed, broken;
            public long lastPing;
            public byte[] buf = new byte[8192], obuf = new byte[8192];
        }
        sealed class Buffered { public int sender; public byte[] frame; }

        readonly World world;
        public NetworkPeerType peerType;
        public int player;                                  // own number: 0 = server / disconnected
        Socket listener, connecting;
        bool connectFailed;
        long connectStart;
        int listenPort, serverPort, maxConnections, nextPlayer, sceneIds, instIds;
        internal bool instantiating;                        // a network clone is being made
        readonly List<Conn> conns = new List<Conn>();
        readonly List<Buffered> buffer = new List<Buffered>();   // server: buffered RPCs + instantiations
        readonly Dictionary<int, NetworkView> views = new Dictionary<int, NetworkView>();
        readonly Dictionary<int, List<GameObject>> owned = new Dictionary<int, List<GameObject>>();

        public NetPeer(World world) { this.world = world; }

        // ---- view IDs ----
        public void ResetSceneViewIds()
        {
            sceneIds = 0;
            var gone = new List<int>();
            foreach (var kv in views) if (kv.Value == null) gone.Add(kv.Key);
            foreach (int id in gone) views.Remove(id);
        }

        internal void SceneView(NetworkView v)
        {
            if (!instantiating) SetId(v, ++sceneIds, 0);
        }

        void SetId(NetworkView v, int id, int owner)
        {
            v.viewID = new NetworkViewID(id, new NetworkPlayer(owner));
            views[id] = v;
        }

        NetworkView FindView(int id)
        {
            return views.TryGetValue(id, out var v) && v != null && v.viewID.id == id ? v : null;
        }

        // ---- connection setup ----
        public NetworkConnectionError InitializeServer(int max, int port)
        {
            if (peerType != NetworkPeerType.Disconnected)
            {
                world.Log("Network.InitializeServer: already connected");
                return NetworkConnectionError.AlreadyConnectedToServer;
            }
            var s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                // plain SO_REUSEADDR (rebind past TIME_WAIT); .NET's ReuseAddress also sets
                // SO_REUSEPORT on Unix, which would let two servers share a port
                if (OperatingSystem.IsLinux()) s.SetRawSocketOption(1, 2, BitConverter.GetBytes(1));
                else if (OperatingSystem.IsMacOS()) s.SetRawSocketOption(0xffff, 4, BitConverter.GetBytes(1));
                s.Bind(new IPEndPoint(IPAddress.Loopback, port));
                s.Listen(16);
                s.Blocking = false;
            }
            catch (SocketException e)
            {
                s.Dispose();
                world.Log("Failed to initialize network interface on port " + port + ": " + e.Message);
                return NetworkConnectionError.CreateSocketOrThreadFailure;
            }
            listener = s; listenPort = port; maxConnections = max; nextPlayer = 1;
            peerType = NetworkPeerType.Server; player = 0;
            return NetworkConnectionError.NoError;
        }

        public NetworkConnectionError Connect(string ip, int port)
        {
            if (peerType != NetworkPeerType.Disconnected)
            {
                world.Log("Network.Connect: already connected");
                return NetworkConnectionError.AlreadyConnectedToServer;
            }
            if (string.IsNullOrEmpty(ip)) return NetworkConnectionError.EmptyConnectTarget;
            IPAddress addr;
            if (ip.Trim() == "localhost") addr = IPAddress.Loopback;
            else if (!IPAddress.TryParse(ip.Trim(), out addr)) addr = null;
            peerType = NetworkPeerType.Connecting; serverPort = port;
            connectStart = Environment.TickCount64;
            connecting = new Socket(addr == null ? AddressFamily.InterNetwork : addr.AddressFamily,
                SocketType.Stream, ProtocolType.Tcp);
            // a non-blocking connect, polled each frame (no thread pool, so no real-time lag)
            connectFailed = addr == null;
            try
            {
                connecting.Blocking = false;
                if (addr != null) connecting.Connect(new IPEndPoint(addr, port));
            }
            catch (SocketException e)
            {
                connectFailed = e.SocketErrorCode != SocketError.WouldBlock && e.SocketErrorCode != SocketError.InProgress;
            }
            return NetworkConnectionError.NoError;
        }

        public void Disconnect()
        {
            var was = peerType;
            CloseAll();
            if (was == NetworkPeerType.Server || was == NetworkPeerType.Client)
                Notify("OnDisconnectedFromServer", NetworkDisconnection.Disconnected);
        }

        public void Shutdown() { CloseAll(); }

        void CloseAll()
        {
            foreach (var c in conns) Close(c);
            conns.Clear();
            try { listener?.Close(); } catch (Exception) { }
            try { connecting?.Close(); } catch (Exception) { }
            listener = null; connecting = null;
            peerType = NetworkPeerType.Disconnected; player = 0;
            buffer.Clear(); owned.Clear();
        }

        void Close(Conn c)
        {
            if (c.closed) return;
            c.closed = true;
            Flush(c);
            try { c.sock.Shutdown(SocketShutdown.Both); } catch (Exception) { }
            try { c.sock.Close(); } catch (Exception) { }
        }

        Conn AddConn(Socket s, int playerNo)
        {
            s.Blocking = false; s.NoDelay = true;
            var c = new Conn { sock = s, player = playerNo, port = ((IPEndPoint)s.RemoteEndPoint).Port };
            conns.Add(c);
            return c;
        }

        // ---- the frame poll ----
        public void Receive()
        {
            var prev = World.current;
            World.current = world;
            try
            {
                if (listener != null) Accept();
                if (peerType == NetworkPeerType.Connecting) PollConnect();
                foreach (var c in conns.ToArray()) if (!c.closed) Pump(c);
            }
            catch (Exception e) { world.Log("Network error: " + e.Message); }
            finally { World.current = prev; }
        }

        // the frame's end: what this peer queued during the frame leaves together, in order
        public void SendQueued()
        {
            var prev = World.current;
            World.current = world;
            try
            {
                long now = Environment.TickCount64;
                foreach (var c in conns.ToArray())
                {
                    if (c.closed || !c.welcomed) continue;
                    if (now - c.lastPing >= 1000) { c.lastPing = now; Send(c, Frame(MPing, w => w.Write(now))); }
                    Flush(c);
                    if (c.broken) Lost(c);
                }
            }
            catch (Exception e) { world.Log("Network error: " + e.Message); }
            finally { World.current = prev; }
        }

        void Accept()
        {
            while (listener != null && listener.Poll(0, SelectMode.SelectRead))
            {
                Socket s;
                try { s = listener.Accept(); } catch (SocketException) { return; }
                if (conns.Count >= maxConnections)
                {
                    var full = AddConn(s, -1);
                    Send(full, Frame(MFull, null));
                    Close(full); conns.Remove(full);
                    continue;
                }
                var c = AddConn(s, nextPlayer++);
                c.welcomed = true;
                Send(c, Frame(MWelcome, w => w.Write(c.player)));
                foreach (var b in buffer) Send(c, b.frame);
                Notify("OnPlayerConnected", new NetworkPlayer(c.player));
            }
        }

        void PollConnect()
        {
            if (connecting != null && (connectFailed || connecting.Poll(0, SelectMode.SelectWrite) || connecting.Poll(0, SelectMode.SelectError)))
            {
                bool ok = !connectFailed;
                try
                {
                    if (ok && (int)connecting.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Error) == 0) AddConn(connecting, 0);
                    else ok = false;
                }
                catch (Exception) { ok = false; }
                if (!ok) { FailConnect(NetworkConnectionError.ConnectionFailed); return; }
                connecting = null;
            }
            if (Environment.TickCount64 - connectStart > ConnectTimeoutMs) FailConnect(NetworkConnectionError.ConnectionFailed);
        }

        void FailConnect(NetworkConnectionError error)
        {
            CloseAll();
            Notify("OnFailedToConnect", error);
        }

        void Pump(Conn c)
        {
            bool gone = false;
            try
            {
                while (true)
                {
                    if (c.len == c.buf.Length) Array.Resize(ref c.buf, c.buf.Length * 2);
                    int n = c.sock.Receive(c.buf, c.len, c.buf.Length - c.len, SocketFlags.None, out SocketError err);
                    if (err == SocketError.WouldBlock) break;
                    if (err != SocketError.Success || n == 0) { gone = true; break; }
                    c.len += n;
                }
            }
            catch (Exception) { gone = true; }
            int off = 0;
            while (!c.closed && c.len - off >= 4)            // frames that arrived before a close still count
            {
                int flen = BitConverter.ToInt32(c.buf, off);
                if (flen < 1 || flen > MaxFrame) { gone = true; break; }
                if (c.len - off < 4 + flen) break;
                var frame = new byte[4 + flen];
                Buffer.BlockCopy(c.buf, off, frame, 0, frame.Length);
                off += frame.Length;
                try { Handle(c, frame); }
                catch (Exception e) { world.Log("Network: bad message dropped: " + e.Message); }
            }
            if (c.closed) return;
            Buffer.BlockCopy(c.buf, off, c.buf, 0, c.len - off);
            c.len -= off;
            if (gone || c.broken) Lost(c);
        }

        // a connection closed from the other side (or failed)
        void Lost(Conn c)
        {
            if (c.closed) return;
            if (peerType == NetworkPeerType.Server)
            {
                Close(c); conns.Remove(c);
                Notify("OnPlayerDisconnected", new NetworkPlayer(c.player));
            }
            else if (peerType == NetworkPeerType.Client)
            {
                CloseAll();
                Notify("OnDisconnectedFromServer", NetworkDisconnection.LostConnection);
            }
            else FailConnect(NetworkConnectionError.ConnectionFailed);
        }

        void Handle(Conn c, byte[] frame)
        {
            var r = new BinaryReader(new MemoryStream(frame, 4, frame.Length - 4));
            bool server = peerType == NetworkPeerType.Server;
            switch (r.ReadByte())
            {
                case MWelcome:
                    if (peerType != NetworkPeerType.Connecting) return;
                    player = r.ReadInt32(); c.welcomed = true;
                    peerType = NetworkPeerType.Client;
                    Notify("OnConnectedToServer");
                    break;
                case MFull:
                    FailConnect(NetworkConnectionError.TooManyConnectedPlayers);
                    break;
                case MRpc:
                    OnRpc(c, r, frame);
                    break;
                case MInst:
                    OnInstantiate(c, r, frame);
                    break;
                case MRemove:
                    if (server) RemoveRPCs(r.ReadInt32());
                    break;
                case MDestroy:
                    if (server) DestroyPlayerObjects(r.ReadInt32()); else DestroyOwned(r.ReadInt32());
                    break;
                case MPing:
                    long ts = r.ReadInt64();
                    Send(c, Frame(MPong, w => w.Write(ts)));
                    break;
                case MPong:
                    c.ping = (int)(Environment.TickCount64 - r.ReadInt64());
                    break;
            }
        }

        // ---- RPC ----
        internal void Rpc(NetworkView v, string name, byte mode, int target, object[] args)
        {
            args = args ?? new object[0];
            byte[] frame;
            try { frame = Frame(MRpc, w => WriteRpc(w, v.viewID.id, name, mode, target, args)); }
            catch (ArgumentException e) { world.Log("RPC " + name + " not sent: " + e.Message); return; }
            bool all = mode == (byte)RPCMode.All || mode == (byte)RPCMode.AllBuffered;
            bool buffered = mode == (byte)RPCMode.OthersBuffered || mode == (byte)RPCMode.AllBuffered;
            bool toSelf = mode == ToPlayer && target == player;
            if (all || toSelf) Execute(v, name, args);
            if (toSelf) return;
            if (peerType == NetworkPeerType.Server)
            {
                if (mode == ToPlayer) { SendTo(target, frame); return; }
                if (mode == (byte)RPCMode.Server) { Execute(v, name, args); return; }
                if (buffered) buffer.Add(new Buffered { sender = 0, frame = frame });
                foreach (var c in conns) Send(c, frame);
            }
            else if (peerType == NetworkPeerType.Client) Send(conns[0], frame);
        }

        void OnRpc(Conn c, BinaryReader r, byte[] frame)
        {
            int id = r.ReadInt32();
            string name = r.ReadString();
            byte mode = r.ReadByte();
            int target = r.ReadInt32();
            var args = new object[r.ReadByte()];
            for (int i = 0; i < args.Length; i++) args[i] = ReadArg(r);
            if (peerType == NetworkPeerType.Server)
            {
                if (mode == ToPlayer && target != 0) { SendTo(target, frame); return; }
                if (mode == (byte)RPCMode.OthersBuffered || mode == (byte)RPCMode.AllBuffered)
                    buffer.Add(new Buffered { sender = c.player, frame = frame });
                if (mode != ToPlayer && mode != (byte)RPCMode.Server)
                    foreach (var o in conns) if (o != c) Send(o, frame);
            }
            var v = FindView(id);
            if (v != null) Execute(v, name, args);
        }

        // calls every [RPC] method of that name (and argument count) on the view's GameObject
        void Execute(NetworkView v, string name, object[] args)
        {
            bool found = false;
            foreach (var mb in v.gameObject.GetComponents<MonoBehaviour>())
            {
                MethodInfo m = FindRpc(mb.GetType(), name, args.Length);
                if (m == null) continue;
                found = true;
                var ps = m.GetParameters();
                var call = new object[args.Length];
                try { for (int i = 0; i < call.Length; i++) call[i] = Convert(args[i], ps[i].ParameterType); }
                catch (Exception e) { world.Log("RPC " + name + ": bad arguments: " + e.Message); continue; }
                World.Invoke(mb, name, call);
            }
            if (!found)
                world.Log("RPC call failed because the function '" + name + "' does not exist in any script attached to '" + v.gameObject.name + "'");
        }

        static MethodInfo FindRpc(Type t, string name, int count)
        {
            const BindingFlags F = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var m in t.GetMethods(F))
                    if (m.Name == name && m.GetParameters().Length == count && m.IsDefined(typeof(RPCAttribute), true)) return m;
            return null;
        }

        static object Convert(object a, Type t)
        {
            if (a == null || t.IsInstanceOfType(a)) return a;
            if (t == typeof(NetworkPlayer) && a is int i) return new NetworkPlayer(i);
            if (a is NetworkPlayer p) a = p.index;
            return System.Convert.ChangeType(a, t, CultureInfo.InvariantCulture);
        }

        void SendTo(int playerNo, byte[] frame)
        {
            if (peerType == NetworkPeerType.Client) { Send(conns[0], frame); return; }
            foreach (var c in conns) if (c.player == playerNo) Send(c, frame);
        }

        // ---- Network.Instantiate ----
        internal Object Instantiate(Object prefab, Vector3 pos, Quaternion rot)
        {
            if (peerType != NetworkPeerType.Server && peerType != NetworkPeerType.Client)
            {
                world.Log("Failed Network.Instantiate because we are not connected.");
                return null;
            }
            GameObject go = prefab as GameObject;
            if (go == null && prefab is Component comp) go = comp.gameObject;
            if (go == null) return null;
            string name = go.transform.root.gameObject.name;
            return Spawn(prefab, pos, rot, player, null, ids =>
            {
                // sent before the clone's Awake, so RPCs from Awake follow it on the wire
                byte[] frame = InstantiateFrame(name, pos, rot, player, ids);
                if (peerType == NetworkPeerType.Client) { Send(conns[0], frame); return; }
                buffer.Add(new Buffered { sender = 0, frame = frame });
                foreach (var c in conns) Send(c, frame);
            });
        }

        // clones `prefab` through World.InstantiateWith; views get `ids` (or fresh IDs) before Awake
        Object Spawn(Object prefab, Vector3 pos, Quaternion rot, int owner, List<int> ids, Action<List<int>> made)
        {
            GameObject root = null;
            instantiating = true;
            try
            {
                var clone = World.InstantiateWith(prefab, pos, rot, r =>
                {
                    instantiating = false;
                    root = r;
                    var vs = r.GetComponentsInChildren<NetworkView>();
                    var used = new List<int>();
                    for (int i = 0; i < vs.Length; i++)
                    {
                        int id = ids == null ? (player + 1) * 100000 + ++instIds : i < ids.Count ? ids[i] : 0;
                        used.Add(id);
                        SetId(vs[i], id, owner);
                    }
                    made?.Invoke(used);
                });
                if (root != null) Owned(owner).Add(root);
                return clone;
            }
            finally { instantiating = false; }
        }

        void OnInstantiate(Conn c, BinaryReader r, byte[] frame)
        {
            string name = r.ReadString();
            Vector3 pos = ReadVector3(r);
            Quaternion rot = ReadQuaternion(r);
            int owner = r.ReadInt32();
            var ids = new List<int>();
            for (int n = r.ReadInt32(); n > 0; n--) ids.Add(r.ReadInt32());
            if (peerType == NetworkPeerType.Server)
            {
                buffer.Add(new Buffered { sender = owner, frame = frame });
                foreach (var o in conns) if (o != c) Send(o, frame);
            }
            var prefab = world.FindPrefab(name);
            if (prefab == null) { world.Log("Network.Instantiate: no prefab named " + name); return; }
            Spawn(prefab, pos, rot, owner, ids, null);
            // the clone starts before the messages that came with it, which may call its RPCs
            world.RunStarts();
        }

        List<GameObject> Owned(int playerNo)
        {
            if (!owned.TryGetValue(playerNo, out var list)) owned[playerNo] = list = new List<GameObject>();
            return list;
        }

        public void RemoveRPCs(int playerNo)
        {
            if (peerType == NetworkPeerType.Server) buffer.RemoveAll(b => b.sender == playerNo);
            else if (peerType == NetworkPeerType.Client) Send(conns[0], Frame(MRemove, w => w.Write(playerNo)));
        }

        public void DestroyPlayerObjects(int playerNo)
        {
            if (peerType == NetworkPeerType.Client) { Send(conns[0], Frame(MDestroy, w => w.Write(playerNo))); return; }
            DestroyOwned(playerNo);
            foreach (var c in conns) Send(c, Frame(MDestroy, w => w.Write(playerNo)));
        }

        void DestroyOwned(int playerNo)
        {
            if (!owned.TryGetValue(playerNo, out var list)) return;
            owned.Remove(playerNo);
            foreach (var go in list) Object.Destroy(go);
        }

        // ---- queries ----
        public NetworkPlayer[] Connections()
        {
            if (peerType == NetworkPeerType.Client) return new[] { new NetworkPlayer(0) };
            if (peerType != NetworkPeerType.Server) return new NetworkPlayer[0];
            var list = new List<NetworkPlayer>();
            foreach (var c in conns) if (!c.closed) list.Add(new NetworkPlayer(c.player));
            return list.ToArray();
        }

        Conn ConnOf(int playerNo)
        {
            if (peerType == NetworkPeerType.Client) return playerNo == 0 && conns.Count > 0 ? conns[0] : null;
            if (peerType == NetworkPeerType.Server) return conns.Find(c => c.player == playerNo);
            return null;
        }

        public int Ping(int playerNo)
        {
            var c = ConnOf(playerNo);
            return c == null ? -1 : c.ping;
        }

        internal int PortOf(int playerNo)
        {
            if (playerNo == player)
            {
                if (peerType == NetworkPeerType.Server) return listenPort;
                if (peerType == NetworkPeerType.Client) return ((IPEndPoint)conns[0].sock.LocalEndPoint).Port;
            }
            var c = ConnOf(playerNo);
            return c == null ? 0 : c.port;
        }

        // ---- messages to scripts: with the argument, or to a parameterless handler ----
        void Notify(string message, params object[] args)
        {
            foreach (var mb in world.Components<MonoBehaviour>())
                if (!World.Invoke(mb, message, args) && args.Length > 0) World.Invoke(mb, message, new object[0]);
        }

        // ---- wire format ----
        static byte[] Frame(byte type, Action<BinaryWriter> body)
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            w.Write(0);
            w.Write(type);
            body?.Invoke(w);
            w.Flush();
            var b = ms.ToArray();
            BitConverter.TryWriteBytes(new Span<byte>(b, 0, 4), b.Length - 4);
            return b;
        }

        static byte[] InstantiateFrame(string name, Vector3 pos, Quaternion rot, int owner, List<int> ids)
        {
            return Frame(MInst, w =>
            {
                w.Write(name);
                WriteArg(w, pos, false);
                WriteArg(w, rot, false);
                w.Write(owner);
                w.Write(ids.Count);
                foreach (int id in ids) w.Write(id);
            });
        }

        static void WriteRpc(BinaryWriter w, int id, string name, byte mode, int target, object[] args)
        {
            w.Write(id); w.Write(name); w.Write(mode); w.Write(target);
            w.Write((byte)args.Length);
            foreach (var a in args) WriteArg(w, a, true);
        }

        static void WriteArg(BinaryWriter w, object a, bool tag)
        {
            byte t = a == null ? (byte)0 : a is string ? (byte)1 : a is int ? (byte)2 : a is bool ? (byte)3
                : a is float ? (byte)4 : a is Vector3 ? (byte)5 : a is Quaternion ? (byte)6
                : a is NetworkPlayer ? (byte)7 : a is NetworkViewID ? (byte)8 : (byte)99;
            if (t == 99) throw new ArgumentException("unsupported RPC argument type " + a.GetType().Name);
            if (tag) w.Write(t);
            switch (a)
            {
                case string s: w.Write(s); break;
                case int i: w.Write(i); break;
                case bool b: w.Write(b); break;
                case float f: w.Write(f); break;
                case Vector3 v: w.Write(v.x); w.Write(v.y); w.Write(v.z); break;
                case Quaternion q: w.Write(q.x); w.Write(q.y); w.Write(q.z); w.Write(q.w); break;
                case NetworkPlayer p: w.Write(p.index); break;
                case NetworkViewID id: w.Write(id.id); w.Write(id.owner.index); break;
            }
        }

        static object ReadArg(BinaryReader r)
        {
            switch (r.ReadByte())
            {
                case 0: return null;
                case 1: return r.ReadString();
                case 2: return r.ReadInt32();
                case 3: return r.ReadBoolean();
                case 4: return r.ReadSingle();
                case 5: return ReadVector3(r);
                case 6: return ReadQuaternion(r);
                case 7: return new NetworkPlayer(r.ReadInt32());
                case 8: return new NetworkViewID(r.ReadInt32(), new NetworkPlayer(r.ReadInt32()));
                default: throw new InvalidDataException("bad argument tag");
            }
        }

        static Vector3 ReadVector3(BinaryReader r) { return new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle()); }

        static Quaternion ReadQuaternion(BinaryReader r)
        {
            var q = new Quaternion();
            q.x = r.ReadSingle(); q.y = r.ReadSingle(); q.z = r.ReadSingle(); q.w = r.ReadSingle();
            return q;
        }

        // ---- sending: an outgoing buffer per connection, written at the frame's end (SendQueued) or
        // on close, without blocking ----
        void Send(Conn c, byte[] frame)
        {
            if (c.closed) return;
            if (c.olen + frame.Length > c.obuf.Length) Array.Resize(ref c.obuf, Math.Max(c.obuf.Length * 2, c.olen + frame.Length));
            Buffer.BlockCopy(frame, 0, c.obuf, c.olen, frame.Length);
            c.olen += frame.Length;
        }

        void Flush(Conn c)
        {
            try
            {
                while (c.olen > 0 && !c.broken)
                {
                    int n = c.sock.Send(c.obuf, 0, c.olen, SocketFlags.None, out SocketError err);
                    if (err == SocketError.WouldBlock) return;
                    if (err != SocketError.Success) { c.broken = true; return; }
                    Buffer.BlockCopy(c.obuf, n, c.obuf, 0, c.olen - n);
                    c.olen -= n;
                }
            }
            catch (Exception) { c.broken = true; }
        }
    }
}
