namespace Editor {
    /// <summary>
    /// Parses the box's text at the caret for completion and method help.
    /// </summary>
    public interface IPythonParser {
        IParseResult Parse(string text, int index, IParseResult lastResult);
        void ResetStatus();
    }
}
