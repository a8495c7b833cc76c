// Working replacement for Anti-Cheat Toolkit's ObscuredLong: a long kept XOR-ed with a random key.
namespace CodeStage.AntiCheat.ObscuredTypes
{
    public struct ObscuredLong
    {
        private long m_key;
        private long m_hidden;

        private ObscuredLong(long _value)
        {
            m_key = ObscuredKey.NextLong();
            m_hidden = _value ^ m_key;
        }

        private long Value
        {
            get { return m_hidden ^ m_key; }
        }

        public static implicit operator ObscuredLong(long _value)
        {
            return new ObscuredLong(_value);
        }

        public static implicit operator long(ObscuredLong _value)
        {
            return _value.Value;
        }
    }
}
