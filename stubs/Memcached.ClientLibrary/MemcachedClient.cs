// Stand-in for Memcached.ClientLibrary, which no registry here serves: a client speaking memcached's
// text protocol through SockIOPool, values serialized by BinaryFormatter.
using System;
using System.IO;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;

namespace Memcached.ClientLibrary
{
    public class MemcachedClient
    {
        /// <summary>Kept for callers; values are always stored uncompressed.</summary>
        public bool EnableCompression { get; set; }

        public bool Set(string key, object value)
        {
            byte[] data;
            using (var stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, value);
                data = stream.ToArray();
            }
            return Run(key, (reader, stream) =>
            {
                Write(stream, "set " + key + " 0 0 " + data.Length + "\r\n", data);
                return ReadLine(reader) == "STORED";
            });
        }

        public object Get(string key)
        {
            return Run(key, (reader, stream) =>
            {
                Write(stream, "get " + key + "\r\n", null);
                object value = null;
                string line;
                while ((line = ReadLine(reader)) != "END")
                {
                    // VALUE <key> <flags> <bytes>
                    string[] parts = line.Split(' ');
                    if (parts[0] != "VALUE")
                        throw new IOException("memcached: " + line);
                    byte[] data = reader.ReadBytes(int.Parse(parts[3]) + 2);
                    value = new BinaryFormatter().Deserialize(new MemoryStream(data, 0, data.Length - 2));
                }
                return value;
            });
        }

        public bool KeyExists(string key)
        {
            return Get(key) != null;
        }

        public bool Delete(string key)
        {
            return Run(key, (reader, stream) =>
            {
                Write(stream, "delete " + key + "\r\n", null);
                return ReadLine(reader) == "DELETED";
            });
        }

        private static T Run<T>(string key, Func<BinaryReader, NetworkStream, T> command)
        {
            var pool = SockIOPool.GetInstance();
            Exception last = null;
            foreach (var server in pool.ServersFor(key))
            {
                TcpClient client = null;
                try
                {
                    client = pool.Take(server);
                    var stream = client.GetStream();
                    T result = command(new BinaryReader(stream), stream);
                    pool.Return(server, client);
                    return result;
                }
                catch (Exception e) when (e is IOException || e is SocketException || e is AggregateException)
                {
                    if (client != null) client.Close();
                    last = e;
                }
            }
            // When every server fails, this stub rethrows the last network error, whereas
            // Memcached.ClientLibrary's client logs the failure and returns false from Set and
            // Delete and null from Get.
            throw last;
        }

        private static void Write(NetworkStream stream, string line, byte[] data)
        {
            var bytes = Encoding.UTF8.GetBytes(line);
            stream.Write(bytes, 0, bytes.Length);
            if (data != null)
            {
                stream.Write(data, 0, data.Length);
                stream.Write(new byte[] { 13, 10 }, 0, 2);
            }
        }

        private static string ReadLine(BinaryReader reader)
        {
            var line = new StringBuilder();
            char c;
            while ((c = (char)reader.ReadByte()) != '\n')
                if (c != '\r') line.Append(c);
            return line.ToString();
        }
    }
}
