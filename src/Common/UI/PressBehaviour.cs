/*
 * Bit flags: Any is Short | Long (3), and None is its own bit, 4.
 */
using System;

namespace Common.UI
{
    [Serializable]
    [Flags]
    public enum PressBehaviour
    {
        Short = 0b0001, // 1
        Long = 0b0010, // 2
        Any = 0b0011, // 3
        None = 0b0100, // 4
        Tap = 0b1000
    }
}
