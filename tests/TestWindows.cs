/*
 * Test doubles stand in for the editor's input box, output pane, completion list and help window,
 * so tests can drive input and read results without real controls. BoundConsole builds one of each
 * and binds them through IronPythonTextBoxBuilder. Tests then call TestBox methods, which raise
 * its events to whatever handlers Bind attached. Results are read back from the TestOutput text,
 * the TestList status and list, and the TestHelp fields. The events are raised without a null
 * check, so Bind must run before any call that raises one.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace Editor.Tests {
    /// <summary>
    /// An input box that raises KeyDown, KeyPress and TextChanged in the order a WinForms TextBox
    /// does, and types a key that is left unhandled.
    /// </summary>
    class TestBox : IPythonTextBox {
        public event KeyPressEventHandler KeyPress;
        public event KeyEventHandler KeyDown;
        public event EventHandler TextChanged;
        public event EventHandler LocationChangedAndWindowLocationChanged;

        public string Text = "";
        /// <summary>
        /// Index into Text where Press inserts a typed character.
        /// </summary>
        public int Caret;

        public void GetText(out string text, out int currentIndex) {
            text = Text;
            currentIndex = Caret;
        }

        /// <summary>
        /// As a TextBox's Text and then SelectionStart are set: TextChanged sees the caret at 0.
        /// </summary>
        public void SetText(string text, int cursorIndex) {
            // The comparison is taken before assigning, so TextChanged fires only when the text
            // really differs. Handlers see the new text with the caret still at 0.
            bool changed = Text != text;
            Text = text;
            Caret = 0;
            if (changed) {
                TextChanged(this, EventArgs.Empty);
            }
            Caret = cursorIndex;
        }

        public void SelectAll() {
        }

        public Point PointToClient(Point pos) {
            // Client and screen differ by a fixed offset of (100, 200), and PointToScreen undoes
            // it. For example, screen (150, 260) becomes client (50, 60).
            return new Point(pos.X - 100, pos.Y - 200);
        }

        public Point PointToScreen(Point pos) {
            return new Point(pos.X + 100, pos.Y + 200);
        }

        public void Type(string text) {
            foreach (char c in text) {
                // Letters, digits and space map to the Keys value equal to their uppercase code:
                // 'a' gives 65, which is Keys.A, and ' ' gives 32, which is Keys.Space. '.' gives
                // OemPeriod, and any other character gives Keys.None. The character is pressed
                // only if KeyDown leaves it unhandled.
                Keys key = char.IsLetterOrDigit(c) || c == ' ' ? (Keys)char.ToUpper(c) : c == '.' ? Keys.OemPeriod : Keys.None;
                if (!Down(key).Handled) {
                    Press(c);
                }
            }
        }

        public KeyEventArgs Down(Keys keyData) {
            KeyEventArgs e = new KeyEventArgs(keyData);
            KeyDown(this, e);
            return e;
        }

        /// <summary>
        /// KeyPress; an unhandled printable character is then typed at the caret.
        /// </summary>
        public void Press(char c) {
            KeyPressEventArgs e = new KeyPressEventArgs(c);
            KeyPress(this, e);
            // Control characters below ' ', such as '\r' and '\x1B', reach KeyPress handlers but
            // are never inserted.
            if (!e.Handled && c >= ' ') {
                // With Text "ab", Caret 1 and 'x', Text becomes "axb" and Caret becomes 2.
                Text = Text.Insert(Caret, c.ToString());
                Caret++;
                TextChanged(this, EventArgs.Empty);
            }
        }

        public void Enter() {
            Down(Keys.Enter);
            Press('\r');
        }

        public void Escape() {
            Down(Keys.Escape);
            Press('\x1B');
        }

        /// <summary>
        /// Pastes a command and runs it, closing the list and the help first.
        /// </summary>
        public void Run(string command) {
            // Text is set directly, so TextChanged fires even if the command equals the current
            // text.
            Text = command;
            Caret = command.Length;
            TextChanged(this, EventArgs.Empty);
            Escape();
            Escape();
            Enter();
        }

        public void Move() {
            LocationChangedAndWindowLocationChanged(this, EventArgs.Empty);
        }
    }

    class TestOutput : ITextOutout {
        public readonly StringBuilder Text = new StringBuilder();

        public void OutputText(string Text) {
            this.Text.Append(Text);
        }
    }

    class TestList : IIntelisenceWindow {
        public string[] List = new string[0];
        public IntelisenceStatus Status;

        public void ChangeStatus(IntelisenceStatus status) {
            Status = status;
        }

        public void ChangeList(string[] list) {
            List = list;
        }

        public string Selected {
            // Yields null when the list is hidden or nothing is selected (index below 0).
            get { return Status.Visible && Status.SelectedIndex >= 0 ? List[Status.SelectedIndex] : null; }
        }
    }

    class TestHelp : IHelpWindow {
        public HelpContentCollection Helps = new HelpContentCollection();
        public bool Visible;
        public Point Location;

        public void SetText(HelpContentCollection helps) {
            Helps = helps;
        }

        public void SetVisible(bool isVisible) {
            Visible = isVisible;
        }

        public void SetLocation(Point location) {
            Location = location;
        }
    }

    /// <summary>
    /// The four windows bound as a program binds them.
    /// </summary>
    class BoundConsole {
        public readonly TestBox Box = new TestBox();
        public readonly TestOutput Output = new TestOutput();
        public readonly TestList List = new TestList();
        public readonly TestHelp Help = new TestHelp();

        public BoundConsole() {
            // Bind attaches the handlers that the TestBox events invoke.
            new IronPythonTextBoxBuilder { PytohnTextBox = Box, TextOutput = Output, IntelisenceWindow = List, HelpWindow = Help }.Bind();
        }
    }
}
