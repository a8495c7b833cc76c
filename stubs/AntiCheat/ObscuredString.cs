// Working replacement for Anti-Cheat Toolkit's ObscuredString: a string whose characters are kept
// XOR-ed with a random key.
namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>
    /// Equal by value, so a HashSet&lt;ObscuredString&gt; finds a plain string converted to it.
    /// A null string converts to and from null.
    /// </summary>
    public sealed class ObscuredString
    {
        private readonly char m_key;
        private readonly char[] m_hidden;

        private ObscuredString(string _value)
        {
            m_key = (char)ObscuredKey.NextInt();
            m_hidden = _value.ToCharArray();

            for (int i = 0; i < m_hidden.Length; i++)
            {
                m_hidden[i] ^= m_key;
            }
        }

        private string Value
        {
            get
            {
                var chars = new char[m_hidden.Length];

                for (int i = 0; i < chars.Length; i++)
                {
                    chars[i] = (char)(m_hidden[i] ^ m_key);
                }

                return new string(chars);
            }
        }

        public static implicit operator ObscuredString(string _value)
        {
            return _value == null ? null : new ObscuredString(_value);
        }

        public static implicit operator string(ObscuredString _value)
        {
            return _value == null ? null : _value.Value;
        }

        public override bool Equals(object _other)
        {
            return _other is ObscuredString other && Value == other.Value;
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }
    }
}
