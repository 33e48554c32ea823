// Stand-in for OPS.AntiCheat's ProtectedDouble: a double kept twice, plainly and as its bits
// XORed with a key of its own; a read that finds the two disagreeing reports a cheat and
// answers the hidden copy.
using System;
using OPS.AntiCheat.Detector;

namespace OPS.AntiCheat.Field
{
    public struct ProtectedDouble : IEquatable<ProtectedDouble>
    {
        private double _value;
        private long _obfuscated;
        private long _key;

        public ProtectedDouble(double value)
        {
            _key = ObfuscationKey.NextInt64();
            _value = value;
            _obfuscated = BitConverter.DoubleToInt64Bits(value) ^ _key;
        }

        private double Value
        {
            get
            {
                long hiddenBits = _obfuscated ^ _key;
                if (hiddenBits != BitConverter.DoubleToInt64Bits(_value))
                {
                    FieldCheatDetector.Detected();
                }
                return BitConverter.Int64BitsToDouble(hiddenBits);
            }
        }

        public static implicit operator ProtectedDouble(double value)
        {
            return new ProtectedDouble(value);
        }

        public static implicit operator double(ProtectedDouble protectedValue)
        {
            return protectedValue.Value;
        }

        public bool Equals(ProtectedDouble other)
        {
            return Value.Equals(other.Value);
        }

        public override bool Equals(object obj)
        {
            if (obj is ProtectedDouble other)
            {
                return Equals(other);
            }
            if (obj is double plain)
            {
                return Value.Equals(plain);
            }
            return false;
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }

        public override string ToString()
        {
            return Value.ToString();
        }
    }
}
