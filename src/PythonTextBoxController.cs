using System;
using System.Drawing;
using System.Windows.Forms;

namespace Editor {
    /// <summary>
    /// The core's only view of the input box: passes its events on, keeps the command history and
    /// recalls it with Up and Down.
    /// </summary>
    class PythonTextBoxController {
        readonly IPythonTextBox _box;
        readonly ITextOutout _output;
        readonly CommandListHistory _history = new CommandListHistory();
        CommandListHistoryIterator _iterator;
        // Whether Up or Down has shown a command since the last one was run.
        bool _recalled;
        Keys _lastKey;

        internal event EventHandler<TextChangedEventArgs> TextChanged;
        internal event EventHandler Initialized;
        internal event KeyEventHandler KeyDown;
        internal event KeyPressEventHandler KeyPress;
        internal event EventHandler LocationChangedAndWindowLocationChanged;

        internal PythonTextBoxController(IPythonTextBox box, ITextOutout output) {
            _box = box;
            _output = output;
            _box.KeyDown += new KeyEventHandler(_box_KeyDown);
            _box.KeyPress += new KeyPressEventHandler(_box_KeyPress);
            _box.TextChanged += new EventHandler(_box_TextChanged);
            _box.LocationChangedAndWindowLocationChanged += new EventHandler(_box_LocationChangedAndWindowLocationChanged);
        }

        /// <summary>
        /// Raised once by the builder after the core is made; then the first prompt is written.
        /// </summary>
        internal void Initialize() {
            if (Initialized != null) {
                Initialized(this, EventArgs.Empty);
            }
            _output.OutputText(">>> ");
        }

        void _box_KeyDown(object sender, KeyEventArgs e) {
            _lastKey = e.KeyCode;
            if (KeyDown != null) {
                KeyDown(this, e);
            }
            // Up and Down that the core left unhandled (the list is closed) recall the history.
            if (e.Handled || _iterator == null) {
                return;
            }
            if (e.KeyCode == Keys.Up) {
                if (_recalled) {
                    _iterator.Decrement();
                }
                ShowHistory(_iterator.GetValue());
                e.Handled = true;
                _recalled = true;
            }
            else if (e.KeyCode == Keys.Down) {
                _iterator.Increment();
                ShowHistory(_iterator.GetValue());
                e.Handled = true;
                _recalled = true;
            }
        }

        void ShowHistory(string text) {
            _box.SetText(text, text.Length);
        }

        void _box_KeyPress(object sender, KeyPressEventArgs e) {
            if (KeyPress != null) {
                KeyPress(this, e);
            }
        }

        void _box_TextChanged(object sender, EventArgs e) {
            string text;
            int index;
            _box.GetText(out text, out index);
            if (TextChanged != null) {
                TextChanged(this, new TextChangedEventArgs(text, _lastKey, index));
            }
        }

        void _box_LocationChangedAndWindowLocationChanged(object sender, EventArgs e) {
            if (LocationChangedAndWindowLocationChanged != null) {
                LocationChangedAndWindowLocationChanged(this, e);
            }
        }

        internal void GetText(out string text, out int index) {
            _box.GetText(out text, out index);
        }

        internal void SetText(string text, int index) {
            _box.SetText(text, index);
        }

        /// <summary>
        /// The box's top-left corner on the screen.
        /// </summary>
        internal Point GetBasePositoin() {
            return _box.PointToScreen(new Point(0, 0));
        }

        internal void SetCommandHistory(string text) {
            _history.Add(text);
            _iterator = _history.GetEndIterator();
            _recalled = false;
        }
    }
}
