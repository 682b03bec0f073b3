using System.Drawing;

namespace Editor {
    /// <summary>
    /// Window that shows the method help.
    /// </summary>
    public interface IHelpWindow {
        void SetText(HelpContentCollection helps);
        void SetVisible(bool isVisible);
        void SetLocation(Point location);
    }
}
