/*
 * Input scheme choices; Mouse is 0, so unset fields default to Mouse.
 */
using System;

namespace Common
{
    [Serializable]
    public enum EControlScheme
    {
        Mouse,
        Keyboard,
        Gamepad,
        Touch,
        None
    }
}
