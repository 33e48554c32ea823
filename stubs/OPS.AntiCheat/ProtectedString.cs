// Stand-in for OPS.AntiCheat's ProtectedString: a string kept twice, plainly and with each char
// XORed with a key of its own; a read that finds the two disagreeing reports a cheat and answers
// the hidden copy.
using System;
using OPS.AntiCheat.Detector;

namespace OPS.AntiCheat.Field
{
    public struct ProtectedString : IEquatable<ProtectedString>
    {
        private string _value;
        private string _obfuscated;
        private int _key;

        public ProtectedString(string value)
        {
            _key = ObfuscationKey.NextInt32();
            _value = value;
            _obfuscated = Xor(value, _key);
        }

        private string Value
        {
            get
            {
                string hidden = Xor(_obfuscated, _key);
                if (!string.Equals(hidden, _value, StringComparison.Ordinal))
                {
                    FieldCheatDetector.Detected();
                }
                return hidden;
            }
        }

        private static string Xor(string text, int key)
        {
            if (text == null)
            {
                return null;
            }
            char[] chars = text.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
            {
                chars[i] = (char)(chars[i] ^ (char)(key + i));
            }
            return new string(chars);
        }

        public static implicit operator ProtectedString(string value)
        {
            return new ProtectedString(value);
        }

        public bool Equals(ProtectedString other)
        {
            return string.Equals(Value, other.Value, StringComparison.Ordinal);
        }

        public override bool Equals(object obj)
        {
            if (obj is ProtectedString other)
            {
                return Equals(other);
            }
            if (obj is string plain)
            {
                return string.Equals(Value, plain, StringComparison.Ordinal);
            }
            return false;
        }

        public override int GetHashCode()
        {
            string value = Value;
            return value == null ? 0 : value.GetHashCode();
        }

        public override string ToString()
        {
            string value = Value;
            return value ?? string.Empty;
        }
    }
}
