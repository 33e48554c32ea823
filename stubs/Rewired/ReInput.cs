// Stand-in for Rewired's input API: ReInput, the static entry point to the players and the
// controllers. Actions are pressed by the start program's `press` command (PressAction), from
// the one joystick; typed keys make the keyboard the last active controller (KeyboardPressed),
// typed clicks and hovers the mouse (MouseUsed).
using System;
using System.Collections.Generic;

namespace Rewired
{
    public static class ReInput
    {
        private static readonly PlayerHelper s_players = new PlayerHelper();
        private static readonly ControllerHelper s_controllers = new ControllerHelper();

        public static PlayerHelper players => s_players;

        public static ControllerHelper controllers => s_controllers;

        // The keyboard, the mouse and the joystick that belong to player 0.
        internal static readonly Keyboard s_keyboard = new Keyboard();
        internal static readonly Mouse s_mouse = new Mouse();
        internal static readonly Joystick s_joystick = new Joystick();

        private static Controller s_lastActive = s_keyboard;

        // The controller that was used last among the inputs queued for the next frame.
        private static Controller s_queuedLastActive;

        // Forgets every press and vibration; the keyboard is the last active controller again.
        internal static void Reset()
        {
            s_players.ResetAll();
            s_keyboard.ResetState();
            s_mouse.ResetState();
            s_joystick.ResetState();
            s_joystick.ClearVibrations();
            s_lastActive = s_keyboard;
            s_queuedLastActive = null;
        }

        // The inputs queued since the last frame become this frame's presses.
        internal static void BeginFrame()
        {
            s_players.BeginFrameAll();
            s_keyboard.BeginFrame();
            s_mouse.BeginFrame();
            s_joystick.BeginFrame();
            if (s_queuedLastActive != null)
            {
                s_lastActive = s_queuedLastActive;
                s_queuedLastActive = null;
            }
        }

        // What was down this frame is up the next frame, and released after that.
        internal static void EndFrame()
        {
            s_players.EndFrameAll();
            s_keyboard.EndFrame();
            s_mouse.EndFrame();
            s_joystick.EndFrame();
        }

        // Presses an action of player 0 for the next frame, from the joystick.
        internal static void PressAction(int actionId, string actionName, float value)
        {
            s_players.GetPlayer(0).QueuePress(actionId, actionName, value);
            s_joystick.QueuePress();
            s_queuedLastActive = s_joystick;
        }

        // A typed key: the keyboard is the last active controller, with a button down next frame.
        internal static void KeyboardPressed()
        {
            s_keyboard.QueuePress();
            s_queuedLastActive = s_keyboard;
        }

        // A typed click or hover: the mouse is the last active controller, with a button down next
        // frame on a click.
        internal static void MouseUsed(bool click)
        {
            if (click)
            {
                s_mouse.QueuePress();
            }
            s_queuedLastActive = s_mouse;
        }

        public sealed class PlayerHelper
        {
            private readonly Dictionary<int, Player> _players = new Dictionary<int, Player>();

            internal PlayerHelper()
            {
            }

            // The player with that id (created on first use); null for a negative id.
            public Player GetPlayer(int playerId)
            {
                if (playerId < 0)
                {
                    return null;
                }
                Player player;
                if (!_players.TryGetValue(playerId, out player))
                {
                    player = new Player(playerId);
                    _players.Add(playerId, player);
                }
                return player;
            }

            internal void ResetAll()
            {
                foreach (Player player in _players.Values)
                {
                    player.ResetState();
                }
            }

            internal void BeginFrameAll()
            {
                foreach (Player player in _players.Values)
                {
                    player.BeginFrame();
                }
            }

            internal void EndFrameAll()
            {
                foreach (Player player in _players.Values)
                {
                    player.EndFrame();
                }
            }
        }

        public sealed class ControllerHelper
        {
            internal ControllerHelper()
            {
            }

            public Controller GetLastActiveController()
            {
                return s_lastActive;
            }
        }
    }
}
