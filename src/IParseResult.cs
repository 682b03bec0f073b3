namespace Editor {
    /// <summary>
    /// What the parser found at the caret.
    /// </summary>
    public interface IParseResult {
        bool IsShowHelp { get; }
        bool IsShowIntelisence();
        string GetWord();
        string Text { get; }
        /// <summary>
        /// Puts the selected item in place of the word being typed and returns the new caret index.
        /// </summary>
        int Replace(string selectedItem);
    }
}
