// Stand-in for OPS.AntiCheat's ProtectedInt32: an int kept twice, plainly and XORed with a key
// of its own; a read that finds the two disagreeing reports a cheat and answers the hidden copy.
using System;
using OPS.AntiCheat.Detector;

namespace OPS.AntiCheat.Field
{
    public struct ProtectedInt32 : IEquatable<ProtectedInt32>
    {
        private int _value;
        private int _obfuscated;
        private int _key;

        public ProtectedInt32(int value)
        {
            _key = ObfuscationKey.NextInt32();
            _value = value;
            _obfuscated = value ^ _key;
        }

        private int Value
        {
            get
            {
                int hidden = _obfuscated ^ _key;
                if (hidden != _value)
                {
                    FieldCheatDetector.Detected();
                }
                return hidden;
            }
        }

        public static implicit operator ProtectedInt32(int value)
        {
            return new ProtectedInt32(value);
        }

        public static implicit operator int(ProtectedInt32 protectedValue)
        {
            return protectedValue.Value;
        }

        public bool Equals(ProtectedInt32 other)
        {
            return Value == other.Value;
        }

        public override bool Equals(object obj)
        {
            if (obj is ProtectedInt32 other)
            {
                return Equals(other);
            }
            if (obj is int plain)
            {
                return Value == plain;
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
