/*
 * Describes the input box: key and text events, a location event, reading and writing the text
 * together with the caret index, and conversion between screen and client points.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Editor {
    /// <summary>
    /// The input box that the console reads and writes.
    /// </summary>
    public interface IPythonTextBox {
        event KeyPressEventHandler KeyPress;
        event KeyEventHandler KeyDown;
        event EventHandler TextChanged;
        event EventHandler LocationChangedAndWindowLocationChanged;

        void GetText(out string text, out int currentIndex);
        void SetText(string text, int cursorIndex);
        void SelectAll();
        Point PointToClient(Point pos);
        Point PointToScreen(Point pos);
    }
}
