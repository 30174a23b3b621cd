using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace EvteRio.HelpViewer
{
    /// <summary>
    /// A key with the modifiers pressed with it.
    /// </summary>
    public class HVKeyDefinition
    {
        public HVKeyDefinition(Keys key, bool isAltPressed, bool isControlPressed, bool isShiftPressed)
        {
            Key = key;
            IsAltPressed = isAltPressed;
            IsControlPressed = isControlPressed;
            IsShiftPressed = isShiftPressed;
        }

        public Keys Key { get; }
        public bool IsAltPressed { get; }
        public bool IsControlPressed { get; }
        public bool IsShiftPressed { get; }

        public bool IsAltOnly => IsAltPressed && !IsControlPressed && !IsShiftPressed;
        public bool IsControlOnly => IsControlPressed && !IsAltPressed && !IsShiftPressed;
        public bool IsNoModifiers => !IsAltPressed && !IsControlPressed && !IsShiftPressed;
    }

    /// <summary>
    /// The browser's text sizes, with their values in the registry.
    /// </summary>
    public enum HVTopicTextSize
    {
        Smallest = 0,
        Smaller = 1,
        Medium = 2,
        Larger = 3,
        Largest = 4,
        Unknown = -1
    }

    /// <summary>
    /// Stops and restarts the drawing of a control while it is changed.
    /// </summary>
    public static class HVControlHelper
    {
        const int WM_SETREDRAW = 0x000B;

        [DllImport("user32.dll")]
        static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        public static void SuspendDrawing(Control control)
        {
            SendMessage(control.Handle, WM_SETREDRAW, IntPtr.Zero, IntPtr.Zero);
        }

        public static void ResumeDrawing(Control control)
        {
            SendMessage(control.Handle, WM_SETREDRAW, (IntPtr)1, IntPtr.Zero);
            control.Refresh();
        }
    }

    public static class HVFormExtensions
    {
        /// <summary>
        /// Brings a minimized form back to its normal state.
        /// </summary>
        public static void RestoreIfMinimized(this Form form)
        {
            if (form.WindowState == FormWindowState.Minimized)
            {
                form.WindowState = FormWindowState.Normal;
            }
        }
    }
}
