// Stand-in for the Photon client library (Photon3Unity3D.dll, ExitGames.Client.Photon): the Hashtable PUN uses for custom
// properties (a missing key reads as null), DebugLevel, and Protocol.Serialize/Deserialize (a BinaryWriter round trip).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace ExitGames.Client.Photon {
    public enum DebugLevel : byte { OFF = 0, ERROR = 1, WARNING = 2, INFO = 3, ALL = 5 }

    public class Hashtable : Dictionary<object, object> {
        /// <summary>Reading a key that is not there gives null instead of throwing.</summary>
        public new object this[object key] {
            get { object value; return TryGetValue(key, out value) ? value : null; }
            set { base[key] = value; }
        }

        /// <summary>Enumerates DictionaryEntry items, so <c>foreach (DictionaryEntry e in table)</c> works.</summary>
        public new IEnumerator<DictionaryEntry> GetEnumerator() {
            foreach (KeyValuePair<object, object> pair in (Dictionary<object, object>)this)
                yield return new DictionaryEntry(pair.Key, pair.Value);
        }
    }

    public static class Protocol {
        /// <summary>
        /// The bytes use this stub's own type-code format, not Photon's binary protocol, so only
        /// this Deserialize can read them.
        /// </summary>
        public static byte[] Serialize(object obj) {
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream)) {
                Write(writer, obj);
                writer.Flush();
                return stream.ToArray();
            }
        }

        public static object Deserialize(byte[] serializedData) {
            using (var reader = new BinaryReader(new MemoryStream(serializedData)))
                return Read(reader);
        }

        // One type-code byte, then the value: '*' null, 's' string, 'i' int, 'o' bool, 'f' float, 'd' double,
        // 'l' long, 'b' byte, 'x' byte[], 'z' object[], 'h' Hashtable.
        private static void Write(BinaryWriter writer, object obj) {
            if (obj == null) { writer.Write((byte)'*'); }
            else if (obj is string) { writer.Write((byte)'s'); writer.Write((string)obj); }
            else if (obj is int) { writer.Write((byte)'i'); writer.Write((int)obj); }
            else if (obj is bool) { writer.Write((byte)'o'); writer.Write((bool)obj); }
            else if (obj is float) { writer.Write((byte)'f'); writer.Write((float)obj); }
            else if (obj is double) { writer.Write((byte)'d'); writer.Write((double)obj); }
            else if (obj is long) { writer.Write((byte)'l'); writer.Write((long)obj); }
            else if (obj is byte) { writer.Write((byte)'b'); writer.Write((byte)obj); }
            else if (obj is byte[]) {
                var bytes = (byte[])obj;
                writer.Write((byte)'x'); writer.Write(bytes.Length); writer.Write(bytes);
            }
            else if (obj is object[]) {
                // A string[] or any other reference-type array also lands here through array
                // covariance and comes back as object[]; Photon's protocol returns it as the typed
                // array.
                var items = (object[])obj;
                writer.Write((byte)'z'); writer.Write(items.Length);
                foreach (object item in items) Write(writer, item);
            }
            else if (obj is Hashtable) {
                var table = (Hashtable)obj;
                writer.Write((byte)'h'); writer.Write(table.Count);
                foreach (DictionaryEntry entry in table) { Write(writer, entry.Key); Write(writer, entry.Value); }
            }
            else {
                // Photon's protocol also serializes short, int[] and Dictionary values, which
                // throw here.
                throw new NotSupportedException("Protocol.Serialize: type " + obj.GetType() + " is not supported.");
            }
        }

        private static object Read(BinaryReader reader) {
            char code = (char)reader.ReadByte();
            switch (code) {
                case '*': return null;
                case 's': return reader.ReadString();
                case 'i': return reader.ReadInt32();
                case 'o': return reader.ReadBoolean();
                case 'f': return reader.ReadSingle();
                case 'd': return reader.ReadDouble();
                case 'l': return reader.ReadInt64();
                case 'b': return reader.ReadByte();
                case 'x': return reader.ReadBytes(reader.ReadInt32());
                case 'z': {
                    var items = new object[reader.ReadInt32()];
                    for (int i = 0; i < items.Length; i++) items[i] = Read(reader);
                    return items;
                }
                case 'h': {
                    int count = reader.ReadInt32();
                    var table = new Hashtable();
                    for (int i = 0; i < count; i++) { object key = Read(reader); table[key] = Read(reader); }
                    return table;
                }
                default: throw new InvalidDataException("Protocol.Deserialize: unknown type code '" + code + "'.");
            }
        }
    }
}
