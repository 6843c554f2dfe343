// Stand-in for the Mirror networking library's messages: MessageBase, NetworkWriter, NetworkReader
// and the attributes its weaver reads. Bytes are real; there is no weaver, so a message without a
// Serialize of its own writes its public fields, as the weaver's code would.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace Mirror
{
    public abstract class MessageBase
    {
        public virtual void Serialize(NetworkWriter writer)
        {
            foreach (FieldInfo f in WovenFields())
            {
                // Only int fields get their own writer here, and any other field is written as a
                // string, unlike Mirror's weaver, which writes each supported type with its own
                // writer.
                if (f.FieldType == typeof(int)) writer.WritePackedInt32((int)f.GetValue(this));
                else writer.WriteString((string)f.GetValue(this));
            }
        }

        public virtual void Deserialize(NetworkReader reader)
        {
            foreach (FieldInfo f in WovenFields())
            {
                f.SetValue(this, f.FieldType == typeof(int) ? reader.ReadPackedInt32() : reader.ReadString());
            }
        }

        FieldInfo[] WovenFields() => GetType().GetMethod(nameof(Serialize)).DeclaringType == typeof(MessageBase) ? GetType().GetFields() : Array.Empty<FieldInfo>();
    }

    public class NetworkWriter
    {
        readonly MemoryStream stream = new MemoryStream();
        readonly BinaryWriter writer;

        public NetworkWriter() => writer = new BinaryWriter(stream);

        public byte[] ToArray() => stream.ToArray();
        public void WriteBoolean(bool value) => writer.Write(value);
        public void WriteSingle(float value) => writer.Write(value);
        public void WriteInt64(long value) => writer.Write(value);
        public void WritePackedInt32(int value) => writer.Write7BitEncodedInt(value);
        public void WriteGuid(Guid value) => writer.Write(value.ToByteArray());

        public void WriteVector2(Vector2 value)
        {
            writer.Write(value.x);
            writer.Write(value.y);
        }

        public void WriteString(string value)
        {
            writer.Write(value != null);
            if (value != null) writer.Write(value);
        }

        public void WriteBytesAndSize(byte[] value)
        {
            writer.Write7BitEncodedInt(value.Length);
            writer.Write(value);
        }
    }

    public class NetworkReader
    {
        readonly BinaryReader reader;

        public NetworkReader(byte[] bytes) => reader = new BinaryReader(new MemoryStream(bytes));

        public bool ReadBoolean() => reader.ReadBoolean();
        public float ReadSingle() => reader.ReadSingle();
        public long ReadInt64() => reader.ReadInt64();
        public int ReadPackedInt32() => reader.Read7BitEncodedInt();
        public Guid ReadGuid() => new Guid(reader.ReadBytes(16));
        public Vector2 ReadVector2() => new Vector2(reader.ReadSingle(), reader.ReadSingle());
        public string ReadString() => reader.ReadBoolean() ? reader.ReadString() : null;
        public byte[] ReadBytesAndSize() => reader.ReadBytes(reader.Read7BitEncodedInt());
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SyncVarAttribute : Attribute
    {
        public string hook;
    }

    /// <summary>
    /// Nothing reads these attributes, so a method marked with one runs where it is called, unlike
    /// Mirror, whose weaver routes or guards it.
    /// </summary>
    public sealed class CommandAttribute : Attribute { }

    public sealed class ServerAttribute : Attribute { }

    public sealed class ClientRpcAttribute : Attribute { }

    public sealed class TargetRpcAttribute : Attribute { }
}
