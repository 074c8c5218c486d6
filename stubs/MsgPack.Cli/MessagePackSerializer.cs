// Stand-in for the MsgPack.Cli package, which no registry here serves: the members its callers use,
// handing on to MessagePack (MessagePack-CSharp).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace MsgPack
{
    /// <summary>
    /// One unpacked value.
    /// </summary>
    public struct MessagePackObject
    {
        private readonly object _value;

        public MessagePackObject(object value)
        {
            _value = value;
        }

        public int AsInt32() => Convert.ToInt32(_value);
        public long AsInt64() => Convert.ToInt64(_value);
        public float AsSingle() => Convert.ToSingle(_value);
        public string AsString() => (string)_value;
    }
}

namespace MsgPack.Serialization
{
    public abstract class MessagePackSerializer
    {
    }

    public abstract class MessagePackSerializer<T> : MessagePackSerializer
    {
        /// <summary>
        /// Reads exactly one object from the stream's position. A cut or damaged object throws and
        /// leaves the position where it was.
        /// </summary>
        public abstract T Unpack(Stream stream);
    }

    public class SerializationContext
    {
        public static SerializationContext Default { get; } = new SerializationContext();

        public MessagePackSerializer<T> GetSerializer<T>()
        {
            if (typeof(T) != typeof(Dictionary<string, object>))
                throw new NotSupportedException(typeof(T).ToString());
            return (MessagePackSerializer<T>)(object)new MapSerializer();
        }
    }

    /// <summary>
    /// A map with string keys; each value comes boxed in a MessagePackObject.
    /// </summary>
    internal class MapSerializer : MessagePackSerializer<Dictionary<string, object>>
    {
        public override Dictionary<string, object> Unpack(Stream stream)
        {
            long start = stream.Position;
            var rest = new byte[stream.Length - start];
            stream.ReadExactly(rest);
            stream.Position = start;
            var map = global::MessagePack.MessagePackSerializer.Deserialize<Dictionary<string, object>>(rest, out int bytesRead);
            stream.Position = start + bytesRead;
            return map?.ToDictionary(kv => kv.Key, kv => (object)new MessagePackObject(kv.Value));
        }
    }
}
