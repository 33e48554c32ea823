// Stand-in for Rewired's input API: Player, whose actions are read by id or by name. An action
// pressed by ReInput.PressAction is down (and held) for one frame and up the frame after; a
// pressed action's axis reads its pressed value (1, or -1 for the negative side) while it is held.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace Rewired
{
    public sealed class Player
    {
        private readonly int _id;
        private readonly ControllerHelper _controllers;

        // Presses queued for the next frame, held this frame, and released this frame.
        private readonly List<ActionPress> _queued = new List<ActionPress>();
        private readonly List<ActionPress> _down = new List<ActionPress>();
        private readonly List<ActionPress> _up = new List<ActionPress>();

        internal Player(int id)
        {
            _id = id;
            _controllers = new ControllerHelper(this);
        }

        public ControllerHelper controllers => _controllers;

        public bool GetButtonDown(int actionId)
        {
            return Contains(_down, actionId);
        }

        public bool GetButtonDown(string actionName)
        {
            return Contains(_down, actionName);
        }

        public bool GetButtonUp(int actionId)
        {
            return Contains(_up, actionId);
        }

        public bool GetAnyButton()
        {
            return _down.Count > 0;
        }

        public float GetAxis(int actionId)
        {
            foreach (ActionPress press in _down)
            {
                if (press.Id == actionId)
                {
                    return press.Value;
                }
            }
            return 0f;
        }

        public float GetAxis(string actionName)
        {
            foreach (ActionPress press in _down)
            {
                if (string.Equals(press.Name, actionName, StringComparison.Ordinal))
                {
                    return press.Value;
                }
            }
            return 0f;
        }

        public Vector2 GetAxis2D(int xAxisActionId, int yAxisActionId)
        {
            return new Vector2(GetAxis(xAxisActionId), GetAxis(yAxisActionId));
        }

        // Stops the motors of every joystick of this player.
        public void StopVibration()
        {
            foreach (Joystick joystick in _controllers.Joysticks)
            {
                joystick.StopVibration();
            }
        }

        internal void QueuePress(int actionId, string actionName, float value)
        {
            _queued.Add(new ActionPress(actionId, actionName, value));
        }

        internal void BeginFrame()
        {
            _down.Clear();
            _down.AddRange(_queued);
            _queued.Clear();
        }

        internal void EndFrame()
        {
            _up.Clear();
            _up.AddRange(_down);
            _down.Clear();
        }

        internal void ResetState()
        {
            _queued.Clear();
            _down.Clear();
            _up.Clear();
        }

        private static bool Contains(List<ActionPress> presses, int actionId)
        {
            foreach (ActionPress press in presses)
            {
                if (press.Id == actionId)
                {
                    return true;
                }
            }
            return false;
        }

        private static bool Contains(List<ActionPress> presses, string actionName)
        {
            if (actionName == null)
            {
                return false;
            }
            foreach (ActionPress press in presses)
            {
                if (string.Equals(press.Name, actionName, StringComparison.Ordinal))
                {
                    return true;
                }
            }
            return false;
        }

        private readonly struct ActionPress
        {
            public readonly int Id;
            public readonly string Name;
            public readonly float Value;

            public ActionPress(int id, string name, float value)
            {
                Id = id;
                Name = name;
                Value = value;
            }
        }

        // The controllers assigned to a player: player 0 owns the one joystick.
        public sealed class ControllerHelper
        {
            private readonly Player _player;

            internal ControllerHelper(Player player)
            {
                _player = player;
            }

            public IList<Joystick> Joysticks
            {
                get
                {
                    List<Joystick> joysticks = new List<Joystick>();
                    if (_player._id == 0)
                    {
                        // This stub's joystick list is built again on each read and holds the one
                        // joystick only for player 0, so every other player id gets an empty list;
                        // Rewired instead lists whichever joysticks are assigned to that player.
                        joysticks.Add(ReInput.s_joystick);
                    }
                    return new ReadOnlyCollection<Joystick>(joysticks);
                }
            }
        }
    }
}
