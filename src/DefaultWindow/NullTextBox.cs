/*
 * Implements the Python text box interface with empty behaviour: it reports empty text with the
 * cursor at 0, ignores writes and selection, and maps every point to the origin.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Editor.DefaultWindow {
    class NullTextBox:IPythonTextBox {
        #region ITextBox メンバ

        /// <summary>
        /// These events are declared to satisfy the interface, but nothing in this class raises
        /// them.
        /// </summary>
        public event KeyPressEventHandler KeyPress;

        public event KeyEventHandler KeyDown;

        public event EventHandler TextChanged;

        public void GetText(out string text, out int currentIndex) {
            text = "";
            currentIndex = 0;
        }

        public void SetText(string text, int cursorIndex) {
        }

        public void SelectAll() {
        }

        public Point PointToClient(Point pos) {
            return new Point();
        }

        public Point PointToScreen(Point pos) {
            return new Point();
        }

        public event EventHandler LocationChangedAndWindowLocationChanged;

        #endregion
    }
}
