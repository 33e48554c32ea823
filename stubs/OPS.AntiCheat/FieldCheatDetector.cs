// Stand-in for OPS.AntiCheat's field cheat detector: its event fires when a protected field's
// value was changed behind the field's back (its two copies disagree on read).
using System;

namespace OPS.AntiCheat.Detector
{
    public static class FieldCheatDetector
    {
        public static event Action OnFieldCheatDetected;

        internal static void Reset() => OnFieldCheatDetected = null;

        internal static void Detected()
        {
            Action handler = OnFieldCheatDetected;
            if (handler != null)
            {
                handler();
            }
        }
    }
}
