// Stands in for the CnControls asset: CnInputManager answers the virtual joystick axes and buttons that the host feeds.
using System.Collections.Generic;

namespace CnControls
{
    public static class CnInputManager
    {
        internal static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();
        internal static readonly Dictionary<string, bool> Buttons = new Dictionary<string, bool>();

        public static float GetAxis(string axisName)
        {
            Axes.TryGetValue(axisName, out float value);
            return value;
        }

        public static bool GetButton(string buttonName)
        {
            Buttons.TryGetValue(buttonName, out bool pressed);
            return pressed;
        }
    }
}

namespace UnityEngine
{
    public static partial class EngineHost
    {
        // Moves the virtual joystick: the axis keeps this value until set again.
        public static void SetVirtualAxis(string axisName, float value)
        {
            CnControls.CnInputManager.Axes[axisName] = value;
        }

        // Holds (true) or releases (false) a virtual button.
        public static void SetVirtualButton(string buttonName, bool pressed)
        {
            CnControls.CnInputManager.Buttons[buttonName] = pressed;
        }
    }
}
