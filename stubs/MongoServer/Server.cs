// Stand-in for a MongoDB server: listens on 127.0.0.1:27017 and answers the official driver's wire
// protocol for what the game asks: the handshake (hello/isMaster, in OP_QUERY or OP_MSG), ping,
// find with equality filters and insert; any other command (endSessions, ...) is answered ok.
// Documents live in memory while it runs; BSON is read and written with the MongoDB.Bson package.
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace MongoServer
{
    public static class Server
    {
        const int Port = 27017, OpReply = 1, OpQuery = 2004, OpMsg = 2013;
        static readonly Dictionary<string, List<BsonDocument>> collections = new Dictionary<string, List<BsonDocument>>();

        public static void Main()
        {
            if (!StartIfFree()) Console.WriteLine($"port {Port} is taken");
            else Console.WriteLine($"MongoDB stand-in listening on 127.0.0.1:{Port}");
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Starts serving in the background unless something already listens on the port.</summary>
        public static bool StartIfFree()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, Port);
            try
            {
                listener.Start();
            }
            catch (SocketException)
            {
                return false;
            }
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
            return true;
        }

        static void Serve(TcpClient client)
        {
            using NetworkStream stream = client.GetStream();
            BinaryReader reader = new BinaryReader(stream);
            try
            {
                while (true)
                {
                    int length = reader.ReadInt32(), requestId = reader.ReadInt32();
                    reader.ReadInt32();
                    int opCode = reader.ReadInt32();
                    BinaryReader body = new BinaryReader(new MemoryStream(reader.ReadBytes(length - 16)));
                    stream.Write(opCode == OpQuery ? Query(requestId, body) : Msg(requestId, body));
                }
            }
            catch (IOException)
            {
            }
        }

        // OP_QUERY, used for the first handshake: flags, collection name, skip, return, command.
        static byte[] Query(int requestId, BinaryReader body)
        {
            body.ReadInt32();
            while (body.ReadByte() != 0) { }
            body.ReadBytes(8);
            BsonDocument reply = Command(ReadDocument(body));
            return Frame(requestId, OpReply, w =>
            {
                w.Write(0);
                w.Write(0L);
                w.Write(0);
                w.Write(1);
                w.Write(reply.ToBson());
            });
        }

        // OP_MSG: flags, then sections: a command document (kind 0) and document sequences (kind 1)
        // that belong to the command under their identifier.
        static byte[] Msg(int requestId, BinaryReader body)
        {
            uint flags = body.ReadUInt32();
            long end = body.BaseStream.Length - ((flags & 1) != 0 ? 4 : 0);
            BsonDocument command = null;
            Dictionary<string, BsonArray> sequences = new Dictionary<string, BsonArray>();
            while (body.BaseStream.Position < end)
            {
                if (body.ReadByte() == 0)
                {
                    command = ReadDocument(body);
                    continue;
                }
                long sectionEnd = body.BaseStream.Position + body.ReadInt32();
                StringBuilder identifier = new StringBuilder();
                for (byte b; (b = body.ReadByte()) != 0;) identifier.Append((char)b);
                BsonArray documents = new BsonArray();
                while (body.BaseStream.Position < sectionEnd) documents.Add(ReadDocument(body));
                sequences[identifier.ToString()] = documents;
            }
            foreach (KeyValuePair<string, BsonArray> sequence in sequences) command[sequence.Key] = sequence.Value;
            BsonDocument reply = Command(command);
            return Frame(requestId, OpMsg, w =>
            {
                w.Write(0);
                w.Write((byte)0);
                w.Write(reply.ToBson());
            });
        }

        static BsonDocument ReadDocument(BinaryReader body)
        {
            int length = body.ReadInt32();
            body.BaseStream.Position -= 4;
            return BsonSerializer.Deserialize<BsonDocument>(body.ReadBytes(length));
        }

        static byte[] Frame(int responseTo, int opCode, Action<BinaryWriter> write)
        {
            MemoryStream message = new MemoryStream();
            BinaryWriter w = new BinaryWriter(message);
            w.Write(0);
            w.Write(responseTo + 1);
            w.Write(responseTo);
            w.Write(opCode);
            write(w);
            w.Seek(0, SeekOrigin.Begin);
            w.Write((int)message.Length);
            return message.ToArray();
        }

        static BsonDocument Command(BsonDocument command)
        {
            string name = command.GetElement(0).Name;
            string ns = command.GetValue("$db", "admin").AsString + "." + command[0];
            lock (collections)
            {
                List<BsonDocument> Collection() => collections.TryGetValue(ns, out List<BsonDocument> found) ? found : collections[ns] = new List<BsonDocument>();
                switch (name.ToLowerInvariant())
                {
                    case "hello":
                    case "ismaster":
                        return new BsonDocument
                        {
                            { "helloOk", true }, { "ismaster", true }, { "isWritablePrimary", true },
                            { "maxBsonObjectSize", 16 * 1024 * 1024 }, { "maxMessageSizeBytes", 48000000 }, { "maxWriteBatchSize", 100000 },
                            { "localTime", DateTime.UtcNow }, { "logicalSessionTimeoutMinutes", 30 }, { "connectionId", 1 },
                            { "minWireVersion", 0 }, { "maxWireVersion", 21 }, { "readOnly", false }, { "ok", 1.0 },
                        };
                    case "find":
                        BsonDocument filter = command.GetValue("filter", new BsonDocument()).AsBsonDocument;
                        // A filter value is compared to the stored field by plain equality, so a
                        // query operator such as $gt or $in matches only a field holding that very
                        // document, unlike a real MongoDB server, which evaluates the operators.
                        IEnumerable<BsonDocument> matches = Collection().Where(d => filter.All(e => d.TryGetValue(e.Name, out BsonValue v) && v.Equals(e.Value)));
                        int limit = command.GetValue("limit", 0).ToInt32();
                        BsonArray batch = new BsonArray(limit > 0 ? matches.Take(limit) : matches);
                        // Every match goes into firstBatch with cursor id 0, so the driver never
                        // asks for more; a real server caps the first batch (101 documents by
                        // default) and keeps a cursor open for the rest.
                        return new BsonDocument { { "cursor", new BsonDocument { { "firstBatch", batch }, { "id", 0L }, { "ns", ns } } }, { "ok", 1.0 } };
                    case "insert":
                        BsonArray documents = command["documents"].AsBsonArray;
                        // Documents are stored as sent: unlike a real server, no _id is added when
                        // one is missing and a repeated _id is not rejected with a duplicate key
                        // error.
                        Collection().AddRange(documents.Select(d => d.AsBsonDocument));
                        return new BsonDocument { { "n", documents.Count }, { "ok", 1.0 } };
                    default:
                        // A real server answers a command it does not know with ok 0 and an error,
                        // where here it succeeds.
                        return new BsonDocument("ok", 1.0);
                }
            }
        }
    }
}
