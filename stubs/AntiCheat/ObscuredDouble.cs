// Working replacement for Anti-Cheat Toolkit's ObscuredDouble: a double whose bits are kept
// XOR-ed with a random key.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public struct ObscuredDouble
    {
        private long m_key;
        private long m_hidden;

        private ObscuredDouble(double _value)
        {
            m_key = ObscuredKey.NextLong();
            m_hidden = BitConverter.DoubleToInt64Bits(_value) ^ m_key;
        }

        private double Value
        {
            get { return BitConverter.Int64BitsToDouble(m_hidden ^ m_key); }
        }

        public static implicit operator ObscuredDouble(double _value)
        {
            return new ObscuredDouble(_value);
        }

        public static implicit operator double(ObscuredDouble _value)
        {
            return _value.Value;
        }
    }
}
