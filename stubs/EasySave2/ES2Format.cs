// Working replacement for Easy Save 2: the tagged binary format this replacement reads and
// writes (its own layout, not the package's).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Layout: the magic bytes "ES2R" and a version byte, then entries until the end, each
/// [tag: length-prefixed UTF-8 string, "" when untagged][type: byte][length: int32][value bytes].
/// </summary>
internal static class ES2Format
{
    internal static readonly byte[] MAGIC = { (byte)'E', (byte)'S', (byte)'2', (byte)'R', 1 };

    internal enum ValueType : byte
    {
        Int = 1,
        Long,
        Float,
        Double,
        Bool,
        StringSet,
        Transform,
        Color
    }

    internal class Entry
    {
        public string Tag;
        public ValueType Type;
        public byte[] Value;
    }

    internal static ValueType TypeOf(Type _type)
    {
        if (_type == typeof(int)) return ValueType.Int;
        if (_type == typeof(long)) return ValueType.Long;
        if (_type == typeof(float)) return ValueType.Float;
        if (_type == typeof(double)) return ValueType.Double;
        if (_type == typeof(bool)) return ValueType.Bool;
        if (_type == typeof(HashSet<string>)) return ValueType.StringSet;
        if (_type == typeof(Transform)) return ValueType.Transform;
        if (_type == typeof(Color)) return ValueType.Color;
        throw new NotSupportedException("ES2 cannot store the type " + _type.Name);
    }

    internal static void WriteEntry(BinaryWriter _out, string _tag, ValueType _type, object _value)
    {
        var valueBytes = new MemoryStream();
        var writer = new BinaryWriter(valueBytes);

        switch (_type)
        {
        case ValueType.Int: writer.Write((int)_value); break;
        case ValueType.Long: writer.Write((long)_value); break;
        case ValueType.Float: writer.Write((float)_value); break;
        case ValueType.Double: writer.Write((double)_value); break;
        case ValueType.Bool: writer.Write((bool)_value); break;
        case ValueType.StringSet:
            var set = (HashSet<string>)_value;
            writer.Write(set.Count);
            foreach (string item in set)
            {
                writer.Write(item);
            }
            break;
        case ValueType.Transform:
            // Local values, so the transform comes back the same under the same parent.
            var transform = (Transform)_value;
            WriteFloats(writer, transform.localPosition.x, transform.localPosition.y, transform.localPosition.z);
            WriteFloats(writer, transform.localRotation.x, transform.localRotation.y, transform.localRotation.z, transform.localRotation.w);
            WriteFloats(writer, transform.localScale.x, transform.localScale.y, transform.localScale.z);
            break;
        case ValueType.Color:
            var color = (Color)_value;
            WriteFloats(writer, color.r, color.g, color.b, color.a);
            break;
        }

        _out.Write(_tag);
        _out.Write((byte)_type);
        _out.Write((int)valueBytes.Length);
        _out.Write(valueBytes.ToArray());
    }

    /// <summary>
    /// Splits bytes into entries; throws a FormatException for bytes not in this format.
    /// </summary>
    internal static List<Entry> Parse(byte[] _bytes)
    {
        var entries = new List<Entry>();

        if (_bytes == null || !_bytes.AsSpan().StartsWith(MAGIC))
        {
            throw new FormatException("ES2: the data is not a save in this format");
        }

        var reader = new BinaryReader(new MemoryStream(_bytes, MAGIC.Length, _bytes.Length - MAGIC.Length));

        try
        {
            while (reader.BaseStream.Position < reader.BaseStream.Length)
            {
                var entry = new Entry();
                entry.Tag = reader.ReadString();
                entry.Type = (ValueType)reader.ReadByte();
                int length = reader.ReadInt32();

                if (length < 0 || length > reader.BaseStream.Length - reader.BaseStream.Position)
                {
                    throw new EndOfStreamException();
                }

                entry.Value = reader.ReadBytes(length);
                entries.Add(entry);
            }
        }
        catch (EndOfStreamException)
        {
            throw new FormatException("ES2: the save data is cut short or damaged");
        }

        return entries;
    }

    /// <summary>
    /// The entry's value as the asked type; throws when the entry holds another type.
    /// </summary>
    internal static object ReadValue(Entry _entry, ValueType _type)
    {
        if (_entry.Type != _type)
        {
            throw new InvalidCastException("ES2: '" + _entry.Tag + "' holds " + _entry.Type + ", not " + _type);
        }

        var reader = new BinaryReader(new MemoryStream(_entry.Value));

        try
        {
            switch (_type)
            {
            case ValueType.Int: return reader.ReadInt32();
            case ValueType.Long: return reader.ReadInt64();
            case ValueType.Float: return reader.ReadSingle();
            case ValueType.Double: return reader.ReadDouble();
            case ValueType.Bool: return reader.ReadBoolean();
            case ValueType.StringSet:
                int count = reader.ReadInt32();
                var set = new HashSet<string>();
                for (int i = 0; i < count; i++)
                {
                    set.Add(reader.ReadString());
                }
                return set;
            case ValueType.Transform:
                // Read into a holder array; the caller applies it to its own transform.
                var values = new float[10];
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = reader.ReadSingle();
                }
                return values;
            case ValueType.Color:
                return new Color(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
            default:
                throw new FormatException("ES2: unknown value type " + _type);
            }
        }
        catch (EndOfStreamException)
        {
            throw new FormatException("ES2: the value of '" + _entry.Tag + "' is damaged");
        }
    }

    internal static void ApplyTransform(float[] _values, Transform _target)
    {
        _target.localPosition = new Vector3(_values[0], _values[1], _values[2]);
        _target.localRotation = new Quaternion(_values[3], _values[4], _values[5], _values[6]);
        _target.localScale = new Vector3(_values[7], _values[8], _values[9]);
    }

    private static void WriteFloats(BinaryWriter _writer, params float[] _values)
    {
        foreach (float value in _values)
        {
            _writer.Write(value);
        }
    }
}
