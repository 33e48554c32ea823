// Stand-in for OPS.AntiCheat's ProtectedBool: a bool kept twice, plainly and as 0/1 XORed with a
// key of its own; a read that finds the two disagreeing reports a cheat and answers the hidden
// copy.
using System;
using OPS.AntiCheat.Detector;

namespace OPS.AntiCheat.Field
{
    public struct ProtectedBool : IEquatable<ProtectedBool>
    {
        private bool _value;
        private int _obfuscated;
        private int _key;

        public ProtectedBool(bool value)
        {
            _key = ObfuscationKey.NextInt32();
            _value = value;
            _obfuscated = (value ? 1 : 0) ^ _key;
        }

        private bool Value
        {
            get
            {
                int hidden = _obfuscated ^ _key;
                if (hidden != (_value ? 1 : 0))
                {
                    FieldCheatDetector.Detected();
                }
                return hidden != 0;
            }
        }

        public static implicit operator ProtectedBool(bool value)
        {
            return new ProtectedBool(value);
        }

        public static implicit operator bool(ProtectedBool protectedValue)
        {
            return protectedValue.Value;
        }

        public bool Equals(ProtectedBool other)
        {
            return Value == other.Value;
        }

        public override bool Equals(object obj)
        {
            if (obj is ProtectedBool other)
            {
                return Equals(other);
            }
            if (obj is bool plain)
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
