// Stand-in for Rewired's input API: the controllers (keyboard, mouse, one joystick) with their
// any-button state per frame, and the joystick's vibration, recorded for tests to read and logged
// as the pad would be felt.
using System;
using System.Collections.Generic;

namespace Rewired
{
    public enum ControllerType
    {
        Keyboard = 0,
        Mouse = 1,
        Joystick = 2,
        Custom = 20
    }

    public abstract class Controller
    {
        private readonly ControllerType _type;
        private readonly string _name;

        // A button queued for the next frame, down this frame, and released this frame.
        private bool _queued;
        private bool _anyDown;
        private bool _anyUp;

        internal Controller(ControllerType type, string name)
        {
            _type = type;
            _name = name;
        }

        public ControllerType type => _type;

        public bool GetAnyButtonDown()
        {
            return _anyDown;
        }

        public bool GetAnyButtonUp()
        {
            return _anyUp;
        }

        public override string ToString()
        {
            return _name;
        }

        internal void QueuePress()
        {
            _queued = true;
        }

        internal void BeginFrame()
        {
            _anyDown = _queued;
            _queued = false;
        }

        internal void EndFrame()
        {
            _anyUp = _anyDown;
            _anyDown = false;
        }

        internal void ResetState()
        {
            _queued = false;
            _anyDown = false;
            _anyUp = false;
        }
    }

    public sealed class Keyboard : Controller
    {
        internal Keyboard() : base(ControllerType.Keyboard, "Keyboard")
        {
        }
    }

    public sealed class Mouse : Controller
    {
        internal Mouse() : base(ControllerType.Mouse, "Mouse")
        {
        }
    }

    public sealed class Joystick : Controller
    {
        // One call of SetVibration.
        public struct VibrationRecord
        {
            public int motorIndex;
            public float motorLevel;
            public float duration;

            public VibrationRecord(int motorIndex, float motorLevel, float duration)
            {
                this.motorIndex = motorIndex;
                this.motorLevel = motorLevel;
                this.duration = duration;
            }

            public override string ToString()
            {
                return "motor " + motorIndex + " level " + motorLevel + " for " + duration + " s";
            }
        }

        private const int MotorCount = 2;

        // Every SetVibration call since the last reset, oldest first.
        public readonly List<VibrationRecord> vibrations = new List<VibrationRecord>();

        // How many times StopVibration ran since the last reset.
        public int vibrationStops;

        internal Joystick() : base(ControllerType.Joystick, "Gamepad")
        {
        }

        public bool supportsVibration => true;

        public int vibrationMotorCount => MotorCount;

        public void SetVibration(int motorIndex, float motorLevel, float duration)
        {
            if (motorIndex < 0 || motorIndex >= MotorCount)
            {
                return;
            }
            vibrations.Add(new VibrationRecord(motorIndex, Math.Clamp(motorLevel, 0f, 1f), duration));
            UnityEngine.Debug.Log("Gamepad vibrates: " + vibrations[vibrations.Count - 1]);
        }

        public void StopVibration()
        {
            vibrationStops++;
            UnityEngine.Debug.Log("Gamepad vibration stops");
        }

        internal void ClearVibrations()
        {
            vibrations.Clear();
            vibrationStops = 0;
        }
    }
}
