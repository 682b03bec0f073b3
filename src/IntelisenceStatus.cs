/*
 * Plain settable state for the completion popup: visibility, screen position, selected index and
 * selection flags.
 */
using System.Drawing;

namespace Editor
{
    public class IntelisenceStatus
    {
        public bool Visible { get; set; }
        public Point Location { get; set; }
        public int SelectedIndex { get; set; }
        public bool IsAutoSelect { get; set; }
        public bool IsSelected { get; set; }
    }
}
