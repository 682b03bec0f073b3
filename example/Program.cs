/*
 * Builds a WinForms console window whose four controls implement the editor interfaces and hands
 * them to IronPythonTextBoxBuilder through Bind. The input box raises its combined location event
 * when it moves inside its parent and, through the form's LocationChanged handler, when the whole
 * window moves. The completion list and the help label take screen points and convert them into
 * their parent's client coordinates before placing themselves.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Editor;

namespace Example {
    /// <summary>
    /// The single-line input box. TextBox already has the events, SelectAll and the point
    /// conversions.
    /// </summary>
    class InputBox : TextBox, IPythonTextBox {
        /// <summary>
        /// Raised from two places: this box's own OnLocationChanged, and the form's LocationChanged
        /// handler wired in Main through RaiseLocationChanged.
        /// </summary>
        public event EventHandler LocationChangedAndWindowLocationChanged;

        public void GetText(out string text, out int currentIndex) {
            text = Text;
            // SelectionStart serves as the caret index reported together with the text.
            currentIndex = SelectionStart;
        }

        public void SetText(string text, int cursorIndex) {
            Text = text;
            SelectionStart = cursorIndex;
        }

        internal void RaiseLocationChanged() {
            if (LocationChangedAndWindowLocationChanged != null) {
                LocationChangedAndWindowLocationChanged(this, EventArgs.Empty);
            }
        }

        protected override void OnLocationChanged(EventArgs e) {
            base.OnLocationChanged(e);
            RaiseLocationChanged();
        }
    }

    class OutputBox : TextBox, ITextOutout {
        public void OutputText(string Text) {
            AppendText(Text);
        }
    }

    class CompletionList : ListBox, IIntelisenceWindow {
        public void ChangeList(string[] list) {
            Items.Clear();
            Items.AddRange(list);
        }

        public void ChangeStatus(IntelisenceStatus status) {
            // status.Location is taken as a screen point and converted into the parent's client
            // coordinates.
            Location = Parent.PointToClient(status.Location);
            Visible = status.Visible;
            // An index at or past the item count is ignored and the previous selection stays.
            if (status.SelectedIndex < Items.Count) {
                SelectedIndex = status.SelectedIndex;
                // Scrolls the selection to the top of the list; Math.Max keeps TopIndex at 0 when
                // the index is negative, such as -1.
                TopIndex = Math.Max(0, status.SelectedIndex);
            }
        }
    }

    /// <summary>
    /// Shows the help just above the point it is given, the input box's top-left corner.
    /// </summary>
    class HelpLabel : Label, IHelpWindow {
        public void SetText(HelpContentCollection helps) {
            // Each help entry's text, with trailing white space trimmed, becomes one line of the
            // label.
            Text = string.Join("\r\n", helps.ConvertAll(help => help.ToString().TrimEnd()));
        }

        public void SetVisible(bool isVisible) {
            Visible = isVisible;
        }

        public void SetLocation(Point location) {
            Point client = Parent.PointToClient(location);
            // Subtracting Height puts the label's bottom edge on the given point, so it sits just
            // above it: for a client point (0, 300) and a label 45 high, Location becomes (0,
            // 255).
            Location = new Point(client.X, client.Y - Height);
        }
    }

    static class Program {
        [STAThread]
        static void Main() {
            var form = new Form { Text = "IronPython console", ClientSize = new Size(640, 480) };
            var output = new OutputBox { Bounds = new Rectangle(0, 0, 640, 300), Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical };
            var input = new InputBox { Bounds = new Rectangle(0, 300, 640, 20) };
            var list = new CompletionList { Bounds = new Rectangle(0, 320, 240, 150), Visible = false };
            var help = new HelpLabel { AutoSize = true, BorderStyle = BorderStyle.FixedSingle, BackColor = SystemColors.Info, Visible = false };
            // The first control added lies on top.
            form.Controls.AddRange(new Control[] { list, help, input, output });
            // Moving the window does not move the box within the form, so the box's own
            // OnLocationChanged stays silent; this forwards the move instead.
            form.LocationChanged += delegate { input.RaiseLocationChanged(); };
            form.Shown += delegate { input.Focus(); };

            // Bind runs before Application.Run, so its handlers are attached before the form is
            // shown.
            new IronPythonTextBoxBuilder { PytohnTextBox = input, TextOutput = output, IntelisenceWindow = list, HelpWindow = help }.Bind();
            Application.Run(form);
        }
    }
}
