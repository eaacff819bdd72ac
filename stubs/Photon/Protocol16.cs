// Stand-in for Photon's binary serialization (ExitGames.Client.Photon): Protocol16 turns a value (null, bool,
// numbers, strings, object arrays and arrays of these) into bytes and reads the same value back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ExitGames.Client.Photon
{
    public class Protocol16
    {
        /// <summary>
        /// These codes are not the type codes that Photon's Protocol16 puts on the wire, so the
        /// bytes written here read back only through this class.
        /// </summary>
        enum Code : byte
        {
            Null,
            Bool,
            Byte,
            Short,
            Int,
            Long,
            Float,
            Double,
            String,
            ObjectArray,
            Array,
        }

        /// <summary>
        /// Only these nine types and one-dimensional arrays of them can be written. A Hashtable, a
        /// Dictionary or a registered custom type throws ArgumentException here, unlike Photon's
        /// Protocol16, which serializes them.
        /// </summary>
        static readonly Dictionary<Type, Code> CodeByType = new Dictionary<Type, Code>
        {
            { typeof(bool), Code.Bool },
            { typeof(byte), Code.Byte },
            { typeof(short), Code.Short },
            { typeof(int), Code.Int },
            { typeof(long), Code.Long },
            { typeof(float), Code.Float },
            { typeof(double), Code.Double },
            { typeof(string), Code.String },
            { typeof(object[]), Code.ObjectArray },
        };

        static readonly Dictionary<Code, Type> TypeByCode = new Dictionary<Code, Type>();

        static Protocol16()
        {
            foreach (var pair in CodeByType) TypeByCode[pair.Value] = pair.Key;
        }

        public byte[] Serialize(object obj)
        {
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream, Encoding.UTF8))
            {
                Write(writer, obj);
                writer.Flush();
                return stream.ToArray();
            }
        }

        public object Deserialize(byte[] serializedData)
        {
            using (var reader = new BinaryReader(new MemoryStream(serializedData), Encoding.UTF8))
            {
                return Read(reader);
            }
        }

        static Code GetCode(Type type)
        {
            if (CodeByType.TryGetValue(type, out Code code)) return code;
            if (type.IsArray && type.GetArrayRank() == 1) return Code.Array;
            throw new ArgumentException("Protocol16: cannot serialize type " + type);
        }

        static void Write(BinaryWriter writer, object obj)
        {
            if (obj == null)
            {
                writer.Write((byte)Code.Null);
                return;
            }

            Code code = GetCode(obj.GetType());
            writer.Write((byte)code);

            switch (code)
            {
                case Code.Bool: writer.Write((bool)obj); break;
                case Code.Byte: writer.Write((byte)obj); break;
                case Code.Short: writer.Write((short)obj); break;
                case Code.Int: writer.Write((int)obj); break;
                case Code.Long: writer.Write((long)obj); break;
                case Code.Float: writer.Write((float)obj); break;
                case Code.Double: writer.Write((double)obj); break;
                case Code.String: writer.Write((string)obj); break;
                case Code.ObjectArray:
                    var objects = (object[])obj;
                    writer.Write(objects.Length);
                    foreach (object element in objects) Write(writer, element);
                    break;
                case Code.Array:
                    // A typed array keeps its element type: the element code comes first, then each element in full.
                    var array = (Array)obj;
                    writer.Write((byte)GetElementCode(array.GetType().GetElementType()));
                    writer.Write(array.Length);
                    foreach (object element in array) Write(writer, element);
                    break;
            }
        }

        static Code GetElementCode(Type elementType)
        {
            if (CodeByType.TryGetValue(elementType, out Code code)) return code;
            throw new ArgumentException("Protocol16: cannot serialize arrays of " + elementType);
        }

        static Type TypeOf(Code code)
        {
            if (TypeByCode.TryGetValue(code, out Type type)) return type;
            throw new InvalidDataException("Protocol16: unknown type code " + (byte)code);
        }

        static object Read(BinaryReader reader)
        {
            var code = (Code)reader.ReadByte();

            switch (code)
            {
                case Code.Null: return null;
                case Code.Bool: return reader.ReadBoolean();
                case Code.Byte: return reader.ReadByte();
                case Code.Short: return reader.ReadInt16();
                case Code.Int: return reader.ReadInt32();
                case Code.Long: return reader.ReadInt64();
                case Code.Float: return reader.ReadSingle();
                case Code.Double: return reader.ReadDouble();
                case Code.String: return reader.ReadString();
                case Code.ObjectArray:
                {
                    var objects = new object[reader.ReadInt32()];
                    for (int i = 0; i < objects.Length; i++) objects[i] = Read(reader);
                    return objects;
                }
                case Code.Array:
                {
                    Type elementType = TypeOf((Code)reader.ReadByte());
                    var array = System.Array.CreateInstance(elementType, reader.ReadInt32());
                    for (int i = 0; i < array.Length; i++) array.SetValue(Read(reader), i);
                    return array;
                }
                default:
                    throw new InvalidDataException("Protocol16: unknown type code " + (byte)code);
            }
        }
    }
}
