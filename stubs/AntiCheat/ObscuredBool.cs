// Working replacement for Anti-Cheat Toolkit's ObscuredBool: a bool kept as 0 or 1 XOR-ed with a
// random key.
namespace CodeStage.AntiCheat.ObscuredTypes
{
    public struct ObscuredBool
    {
        private int m_key;
        private int m_hidden;

        private ObscuredBool(bool _value)
        {
            m_key = ObscuredKey.NextInt();
            m_hidden = (_value ? 1 : 0) ^ m_key;
        }

        private bool Value
        {
            get { return (m_hidden ^ m_key) != 0; }
        }

        public static implicit operator ObscuredBool(bool _value)
        {
            return new ObscuredBool(_value);
        }

        public static implicit operator bool(ObscuredBool _value)
        {
            return _value.Value;
        }
    }
}
