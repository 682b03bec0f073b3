using System.Drawing;

namespace Editor {
    /// <summary>
    /// Passes the help list, its visibility and its position to the injected window.
    /// </summary>
    class HelpController {
        IHelpWindow _window;
        bool _visible;

        internal void Injection(IHelpWindow window) {
            _window = window;
        }

        internal bool Visible {
            get { return _visible; }
            set {
                _visible = value;
                _window.SetVisible(value);
            }
        }

        internal void SetText(HelpContentCollection helps) {
            _window.SetText(helps);
        }

        internal void SetWindowPos(Point location) {
            _window.SetLocation(location);
        }
    }
}
