// Stand-in for Rewired's input players. Every player reads the one shared keyboard and pad: the
// host presses actions and holds axes for one frame.
using System.Collections.Generic;

namespace Rewired
{
    public static class ReInput
    {
        static readonly HashSet<string> pressed = new HashSet<string>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly Dictionary<int, Player> created = new Dictionary<int, Player>();

        public static PlayerHelper players { get; } = new PlayerHelper();

        public static void PressButton(string action) { pressed.Add(action); }

        public static void SetAxis(string action, float value) { axes[action] = value; }

        internal static bool IsPressed(string action) { return pressed.Contains(action); }

        internal static float Axis(string action) { return axes.TryGetValue(action, out float value) ? value : 0f; }

        internal static void EndFrame()
        {
            pressed.Clear();
            axes.Clear();
        }

        public sealed class PlayerHelper
        {
            public Player GetPlayer(int playerId)
            {
                if (!created.ContainsKey(playerId)) created[playerId] = new Player { id = playerId };
                return created[playerId];
            }
        }
    }

    public sealed class Player
    {
        public int id { get; internal set; }
        public ControllerHelper controllers { get; } = new ControllerHelper();

        public bool GetButtonDown(string actionName) { return ReInput.IsPressed(actionName); }

        public float GetAxis(string actionName) { return ReInput.Axis(actionName); }

        public sealed class ControllerHelper
        {
            /// <summary>
            /// Both flags start false and nothing in this stub sets them, whereas Rewired reports
            /// whether a keyboard or mouse is assigned to the player.
            /// </summary>
            public bool hasKeyboard;
            public bool hasMouse;
        }
    }
}
