// Stand-in for Memcached.ClientLibrary, which no registry here serves: the pool of TCP connections
// to the memcached servers, with only the members that Enterprise.Framework.Cache calls.
using System;
using System.Collections.Generic;
using System.Net.Sockets;

namespace Memcached.ClientLibrary
{
    public class SockIOPool
    {
        private static readonly SockIOPool Instance = new SockIOPool();

        private string[] _Servers = new string[0];
        private readonly Dictionary<string, Stack<TcpClient>> _Idle = new Dictionary<string, Stack<TcpClient>>();

        public static SockIOPool GetInstance()
        {
            return Instance;
        }

        public int InitConnections { get; set; } = 1;
        public int MinConnections { get; set; } = 1;
        public int MaxConnections { get; set; } = 10;
        public int SocketConnectTimeout { get; set; } = 1000;
        public int SocketTimeout { get; set; } = 3000;
        public int MaintenanceSleep { get; set; }
        public bool Failover { get; set; } = true;
        public bool Nagle { get; set; }

        /// <summary>Servers as "host:port".</summary>
        public void SetServers(string[] servers)
        {
            _Servers = servers;
        }

        /// <summary>
        /// Initialize in this stub only opens InitConnections sockets for each server.
        /// MaintenanceSleep and MinConnections are never read, so no maintenance thread tops up or
        /// trims the pool, unlike the library, which starts one when MaintenanceSleep is above
        /// zero.
        /// </summary>
        public void Initialize()
        {
            lock (_Idle)
            {
                foreach (var server in _Servers)
                {
                    _Idle[server] = new Stack<TcpClient>();
                    for (int i = 0; i < InitConnections; i++)
                        _Idle[server].Push(Connect(server));
                }
            }
        }

        public void Shutdown()
        {
            lock (_Idle)
            {
                foreach (var stack in _Idle.Values)
                    while (stack.Count > 0)
                        stack.Pop().Close();
                _Idle.Clear();
            }
        }

        /// <summary>
        /// The servers to try for a key: the one its hash picks first, then, with Failover, the others.
        /// </summary>
        internal IEnumerable<string> ServersFor(string key)
        {
            if (_Servers.Length == 0)
                throw new InvalidOperationException("SockIOPool has no servers");
            uint hash = 2166136261;
            foreach (char c in key)
                hash = (hash ^ c) * 16777619;
            int first = (int)(hash % (uint)_Servers.Length);
            for (int i = 0; i < (Failover ? _Servers.Length : 1); i++)
                yield return _Servers[(first + i) % _Servers.Length];
        }

        internal TcpClient Take(string server)
        {
            lock (_Idle)
            {
                Stack<TcpClient> stack;
                if (_Idle.TryGetValue(server, out stack))
                    while (stack.Count > 0)
                    {
                        var client = stack.Pop();
                        if (client.Connected)
                            return client;
                        client.Close();
                    }
            }
            return Connect(server);
        }

        internal void Return(string server, TcpClient client)
        {
            lock (_Idle)
            {
                Stack<TcpClient> stack;
                if (_Idle.TryGetValue(server, out stack) && stack.Count < MaxConnections)
                    stack.Push(client);
                else
                    client.Close();
            }
        }

        private TcpClient Connect(string server)
        {
            int colon = server.LastIndexOf(':');
            var client = new TcpClient { NoDelay = !Nagle, ReceiveTimeout = SocketTimeout, SendTimeout = SocketTimeout };
            if (!client.ConnectAsync(server.Substring(0, colon), int.Parse(server.Substring(colon + 1))).Wait(SocketConnectTimeout))
            {
                client.Close();
                throw new SocketException((int)SocketError.TimedOut);
            }
            return client;
        }
    }
}
