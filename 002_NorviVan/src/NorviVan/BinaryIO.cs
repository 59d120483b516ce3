/*
 * Extension methods on BinaryReader and BinaryWriter that give the save format its length-prefixed
 * arrays, dictionaries, nullable byte blocks and range-checked enums. Each reader mirrors a
 * writer: arrays and byte blocks start with an Int32 count, where -1 marks null, and dictionaries
 * start with a count followed by alternating keys and values. Single values are dispatched on
 * type: int, long, float, string and Vector3 both ways, plus IIxnenexSerializable on the writing
 * side. Serializable objects receive a saveVer on read so their Read can branch on the file's
 * format version, while their Write takes none.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace NorviVan
{
    public static class ReaderExtensions
    {
        /// <summary>
        /// Reads three consecutive floats in x, y, z order, the same order Write(Vector3) emits.
        /// </summary>
        public static Vector3 ReadVector3(this BinaryReader reader)
        {
            float x = reader.ReadSingle();
            float y = reader.ReadSingle();
            float z = reader.ReadSingle();
            return new Vector3(x, y, z);
        }

        /// <summary>
        /// Any negative length yields null, which matches the -1 that WriteBytesOrNull writes; a
        /// length of 0 yields an empty array, not null.
        /// </summary>
        public static byte[] ReadBytesOrNull(this BinaryReader reader)
        {
            int count = reader.ReadInt32();
            if (count < 0)
                return null;

            return reader.ReadBytes(count);
        }

        /// <summary>
        /// A count of -1 means null. Other negative counts, counts above limit and counts larger
        /// than the whole stream length throw InvalidDataException before the array is allocated,
        /// so a corrupted count such as 2,000,000,000 on a 1 KB stream is rejected instead of
        /// allocated.
        /// </summary>
        public static T[] ReadSerializableArray<T>(this BinaryReader reader, int saveVer, int limit = int.MaxValue)
            where T : IIxnenexSerializable, new()
        {
            var len = reader.ReadInt32();
            if (len == -1)
                return null;
            if (len > limit || len < 0 || len > reader.BaseStream.Length)
                throw new InvalidDataException();

            T[] arr = new T[len];
            for (int i = 0; i < len; i++)
            {
                // Each element is freshly constructed and then fills itself through its own Read,
                // with the same saveVer passed down.
                var val = new T();
                val.Read(reader, saveVer);
                arr[i] = val;
            }

            return arr;
        }

        /// <summary>
        /// Uses the same count rules as ReadSerializableArray, but elements go through ReadValue,
        /// so T must be one of the types ReadValue accepts; saveVer is not used here.
        /// </summary>
        public static T[] ReadSimpleArray<T>(this BinaryReader reader, int saveVer, int limit = int.MaxValue)
        {
            var len = reader.ReadInt32();
            if (len == -1)
                return null;
            if (len > limit || len < 0 || len > reader.BaseStream.Length)
                throw new InvalidDataException();

            T[] arr = new T[len];
            for (int i = 0; i < len; i++)
            {
                arr[i] = reader.ReadValue<T>();
            }

            return arr;
        }

        /// <summary>
        /// Only int, long, float, string and Vector3 are read; any other type throws. WriteValue
        /// also accepts IIxnenexSerializable, so those values are read with ReadSerializableDict or
        /// ReadSerializableArray.
        /// </summary>
        public static T ReadValue<T>(this BinaryReader reader)
        {
            object val = null;
            if (typeof(T) == typeof(int))
                val = reader.ReadInt32();
            else if (typeof(T) == typeof(long))
                val = reader.ReadInt64();
            else if (typeof(T) == typeof(float))
                val = reader.ReadSingle();
            else if (typeof(T) == typeof(string))
                val = reader.ReadString();
            else if (typeof(T) == typeof(Vector3))
                val = reader.ReadVector3();
            else
                throw new System.ArgumentException("Invalid type argument for ReadValue");

            // Each branch matched typeof(T) exactly, so unboxing the stored object back to T
            // always succeeds.
            return (T)(val);
        }

        /// <summary>
        /// The count is not validated: zero or a negative count gives an empty dictionary, and a
        /// repeated key makes Add throw ArgumentException.
        /// </summary>
        public static Dictionary<K, V> ReadDict<K, V>(this BinaryReader reader)
        {
            var result = new Dictionary<K, V>();

            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                var key = reader.ReadValue<K>();
                var value = reader.ReadValue<V>();

                result.Add(key, value);
            }

            return result;
        }

        /// <summary>
        /// Same layout as ReadDict, but each value is constructed with new V() and reads itself
        /// with saveVer; keys still go through ReadValue.
        /// </summary>
        public static Dictionary<K, V> ReadSerializableDict<K, V>(this BinaryReader reader, int saveVer)
            where V: IIxnenexSerializable, new()
        {
            var result = new Dictionary<K, V>();

            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                var key = reader.ReadValue<K>();
                var value = new V();
                value.Read(reader, saveVer);

                result.Add(key, value);
            }

            return result;
        }

        /// <summary>
        /// Reads an Int32 and returns it as T only when it lies within minValue..maxValue
        /// inclusive; for example, with bounds None (0) and FishCaught (2), a stored 1 gives
        /// SelectionShowed and a stored 5 gives defaultValue.
        /// </summary>
        public static T ReadEnum<T>(this BinaryReader reader, T defaultValue, T minValue, T maxValue) where T : System.Enum, System.IConvertible
        {
            int iVal = reader.ReadInt32();
            if (iVal >= Convert.ToInt32(minValue) && iVal <= Convert.ToInt32(maxValue))
                return (T)System.Enum.ToObject(typeof(T), iVal);
            else
                return defaultValue;
        }
    }
    
    public static class WriterExtensions
    {
        /// <summary>
        /// Writes x, y, z as three floats, the order ReadVector3 expects.
        /// </summary>
        public static void Write(this BinaryWriter writer, Vector3 data)
        {
            writer.Write(data.x);
            writer.Write(data.y);
            writer.Write(data.z);
        }

        /// <summary>
        /// Null writes only -1. Otherwise the length is written, followed by the raw bytes, so an
        /// empty array round-trips as empty rather than null.
        /// </summary>
        public static void WriteBytesOrNull(this BinaryWriter writer, byte[] data)
        {
            if (data == null)
            {
                writer.Write(-1);
                return;
            }

            writer.Write(data.Length);
            writer.Write(data);
        }

        public static void Write(this BinaryWriter writer, IIxnenexSerializable data)
        {
            data.Write(writer);
        }

        /// <summary>
        /// With nullEmpty true a null array writes count 0 and reads back as an empty array; with
        /// false it writes -1 and reads back as null.
        /// </summary>
        public static void WriteSerializableArray<T>(this BinaryWriter writer, T[] data, bool nullEmpty = false)
            where T : IIxnenexSerializable
        {
            if (data == null)
            {
                writer.Write(nullEmpty ? 0 : -1);
                return;
            }

            writer.Write(data.Length);
            // Each element resolves to the Write(IIxnenexSerializable) overload above, which
            // delegates to the element's own Write.
            foreach (var val in data)
                writer.Write(val);
        }

        public static void WriteSimpleArray<T>(this BinaryWriter writer, T[] data, bool nullEmpty = false)
        {
            if (data == null)
            {
                writer.Write(nullEmpty ? 0 : -1);
                return;
            }

            writer.Write(data.Length);
            foreach (var val in data)
                writer.WriteValue(val);
        }

        /// <summary>
        /// The value is boxed once into odata so each branch can cast it back. A null reference
        /// matches none of the type tests and throws ArgumentException.
        /// </summary>
        public static void WriteValue<T>(this BinaryWriter writer, T data)
        {
            object odata = data;
            if (data is int)
                writer.Write((int)odata);
            else if (data is long)
                writer.Write((long)odata);
            else if (data is float)
                writer.Write((float)odata);
            else if (data is string)
                writer.Write((string)odata);
            else if (data is Vector3)
                writer.Write((Vector3)odata);
            else if (data is IIxnenexSerializable)
                ((IIxnenexSerializable)odata).Write(writer);
            else
                throw new System.ArgumentException(string.Format("Invalid type argument for WriteValue {0}", typeof(T)));
        }

        /// <summary>
        /// Writes the count, then each key and value through WriteValue; ReadDict can only read
        /// this back when K and V are types ReadValue accepts.
        /// </summary>
        public static void WriteDict<K, V>(this BinaryWriter writer, Dictionary<K, V> data)
        {
            writer.Write(data.Count);
            foreach (var entry in data)
            {
                writer.WriteValue(entry.Key);
                writer.WriteValue(entry.Value);
            }
        }
    }
}
