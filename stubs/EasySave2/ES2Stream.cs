// Working replacement for Easy Save 2's stream: the bytes behind a reader or writer.
using System.IO;

public class ES2Stream
{
    private readonly MemoryStream m_memory;

    internal ES2Stream(MemoryStream _memory)
    {
        m_memory = _memory;
    }

    /// <summary>
    /// All bytes in this replacement's format, e.g. to copy a written save to the cloud.
    /// </summary>
    public byte[] ReadAllBytes()
    {
        return m_memory.ToArray();
    }

    internal void Close()
    {
        m_memory.Dispose();
    }
}
