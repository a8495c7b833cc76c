// Working replacement for Anti-Cheat Toolkit's ObscuredInt: an int kept XOR-ed with a random key.
namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>
    /// Behaves like an int through implicit conversions; memory holds only the XOR-ed value.
    /// The default (key 0, hidden 0) is 0.
    /// </summary>
    public struct ObscuredInt
    {
        private int m_key;
        private int m_hidden;

        private ObscuredInt(int _value)
        {
            m_key = ObscuredKey.NextInt();
            m_hidden = _value ^ m_key;
        }

        private int Value
        {
            get { return m_hidden ^ m_key; }
        }

        /// <summary>
        /// Keeps the value under a new key.
        /// </summary>
        public void RandomizeCryptoKey()
        {
            int value = Value;
            m_key = ObscuredKey.NextInt();
            m_hidden = value ^ m_key;
        }

        public static implicit operator ObscuredInt(int _value)
        {
            return new ObscuredInt(_value);
        }

        public static implicit operator int(ObscuredInt _value)
        {
            return _value.Value;
        }

        public static ObscuredInt operator ++(ObscuredInt _value)
        {
            return new ObscuredInt(_value.Value + 1);
        }

        public static ObscuredInt operator --(ObscuredInt _value)
        {
            return new ObscuredInt(_value.Value - 1);
        }

        public override string ToString()
        {
            return Value.ToString();
        }
    }
}
