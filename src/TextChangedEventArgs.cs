using System;
using System.Windows.Forms;

namespace Editor {
    /// <summary>
    /// The box's new text, its caret index and the last key pressed.
    /// </summary>
    class TextChangedEventArgs : EventArgs {
        internal TextChangedEventArgs(string text, Keys lastKey, int cursorIndex) {
            Text = text;
            LastKey = lastKey;
            CursorIndex = cursorIndex;
        }

        internal string Text { get; private set; }
        internal Keys LastKey { get; private set; }
        internal int CursorIndex { get; private set; }
    }
}
