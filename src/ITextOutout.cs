namespace Editor {
    /// <summary>
    /// Output window that shows the commands run and their results.
    /// </summary>
    public interface ITextOutout {
        void OutputText(string Text);
    }
}
