/*
 * Implements the help window as no-ops, so help text, visibility and location sent to it have no
 * visible effect.
 */
using System.Drawing;

namespace Editor.DefaultWindow {
    class NullHelp : IHelpWindow {
        public void SetText(HelpContentCollection helps) {
        }

        public void SetVisible(bool isVisible) {
        }

        public void SetLocation(Point location) {
        }
    }
}
