// Working replacement for Anti-Cheat Toolkit's ObscuredFloat: a float whose bits are kept XOR-ed
// with a random key.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public struct ObscuredFloat
    {
        private int m_key;
        private int m_hidden;

        private ObscuredFloat(float _value)
        {
            m_key = ObscuredKey.NextInt();
            m_hidden = BitConverter.SingleToInt32Bits(_value) ^ m_key;
        }

        private float Value
        {
            get { return BitConverter.Int32BitsToSingle(m_hidden ^ m_key); }
        }

        public static implicit operator ObscuredFloat(float _value)
        {
            return new ObscuredFloat(_value);
        }

        public static implicit operator float(ObscuredFloat _value)
        {
            return _value.Value;
        }
    }
}
