// Working replacement for Easy Save 2's ES2Reader: reads what ES2Writer wrote, by tag or in
// order. Bytes not in this format, a missing tag or a tag of another type throw.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class ES2Reader : IDisposable
{
    private readonly List<ES2Format.Entry> m_entries;
    private int m_next;

    private ES2Reader(byte[] _bytes)
    {
        m_entries = ES2Format.Parse(_bytes);
        stream = new ES2Stream(new MemoryStream(_bytes, false));
    }

    /// <summary>
    /// The bytes this reader reads.
    /// </summary>
    public ES2Stream stream { get; private set; }

    /// <summary>
    /// Reads the entry stored under that name; throws when it does not exist.
    /// </summary>
    public static ES2Reader Create(string _name, ES2Settings _settings)
    {
        byte[] bytes = ES2.LoadRaw(_name, _settings);

        if (bytes == null)
        {
            throw new FileNotFoundException("ES2: no saved data named " + _name + " in " + _settings.saveLocation);
        }

        return new ES2Reader(bytes);
    }

    /// <summary>
    /// Reads bytes held in memory, e.g. a copy loaded from the cloud.
    /// </summary>
    public static ES2Reader Create(byte[] _bytes, ES2Settings _settings)
    {
        return new ES2Reader(_bytes);
    }

    public bool TagExists(string _tag)
    {
        return Find(_tag) != null;
    }

    public T Read<T>(string _tag)
    {
        ES2Format.Entry entry = Find(_tag);

        if (entry == null)
        {
            throw new KeyNotFoundException("ES2: no tag '" + _tag + "'");
        }

        return (T)ES2Format.ReadValue(entry, ES2Format.TypeOf(typeof(T)));
    }

    /// <summary>
    /// The next value in write order (untagged writes are read back this way).
    /// </summary>
    public T Read<T>()
    {
        return (T)ES2Format.ReadValue(NextEntry(), ES2Format.TypeOf(typeof(T)));
    }

    /// <summary>
    /// Fills an existing transform with the next value in write order.
    /// </summary>
    public void Read<T>(T _target) where T : Component
    {
        var values = (float[])ES2Format.ReadValue(NextEntry(), ES2Format.TypeOf(typeof(T)));
        ES2Format.ApplyTransform(values, _target.transform);
    }

    public HashSet<T> ReadHashSet<T>(string _tag)
    {
        return Read<HashSet<T>>(_tag);
    }

    public void Dispose()
    {
        stream.Close();
    }

    private ES2Format.Entry Find(string _tag)
    {
        foreach (ES2Format.Entry entry in m_entries)
        {
            if (entry.Tag == _tag)
            {
                return entry;
            }
        }

        return null;
    }

    private ES2Format.Entry NextEntry()
    {
        if (m_next >= m_entries.Count)
        {
            throw new EndOfStreamException("ES2: no more values to read");
        }

        return m_entries[m_next++];
    }
}
