// Working replacement for Easy Save 2's ES2Writer: collects tagged (or untagged, sequential)
// values in this replacement's binary format and stores them at the settings' location.
using System;
using System.IO;

public class ES2Writer : IDisposable
{
    private readonly string m_name;
    private readonly ES2Settings m_settings;
    private readonly BinaryWriter m_writer;

    private ES2Writer(string _name, ES2Settings _settings)
    {
        m_name = _name;
        m_settings = _settings;

        var memory = new MemoryStream();
        m_writer = new BinaryWriter(memory);
        m_writer.Write(ES2Format.MAGIC);
        stream = new ES2Stream(memory);
    }

    /// <summary>
    /// The bytes written so far, header included.
    /// </summary>
    public ES2Stream stream { get; private set; }

    public static ES2Writer Create(string _name, ES2Settings _settings)
    {
        return new ES2Writer(_name, _settings);
    }

    /// <summary>
    /// Writes a value under a tag: int, long, float, double, bool, HashSet&lt;string&gt;,
    /// Transform or Color; any other type throws.
    /// </summary>
    public void Write<T>(T _value, string _tag)
    {
        ES2Format.WriteEntry(m_writer, _tag, ES2Format.TypeOf(typeof(T)), _value);
    }

    /// <summary>
    /// Writes an untagged value; an ES2Reader reads these back in the same order.
    /// </summary>
    public void Write<T>(T _value)
    {
        Write(_value, string.Empty);
    }

    /// <summary>
    /// Stores the bytes under the writer's name, replacing what was there (the game always writes
    /// every tag, so nothing is merged). The Memory location keeps them in the stream only.
    /// </summary>
    public void Save(bool _checkForOverwrite)
    {
        m_writer.Flush();
        ES2.SaveRaw(stream.ReadAllBytes(), m_name, m_settings);
    }

    public void Dispose()
    {
        stream.Close();
    }
}
