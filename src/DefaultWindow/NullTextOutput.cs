/*
 * A text output target that discards every string written to it.
 */
namespace Editor.DefaultWindow {
    class NullTextOutput:ITextOutout {
        #region ITextOutout メンバ

        public void OutputText(string Text) {
        }

        #endregion
    }
}
