/*
 * Wraps user32's GetCaretPos so callers get the caret position, in its window's client
 * coordinates, as a Point.
 */
using System.Drawing;
using System.Runtime.InteropServices;

namespace Editor {
    static class Win32 {
        [DllImport("user32.dll")]
        static extern bool GetCaretPos(out Point point);

        internal static Point GetCaretPosition() {
            Point point;
            GetCaretPos(out point);
            return point;
        }
    }
}
