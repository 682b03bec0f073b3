namespace Editor.Parser.IronPythonParser {
    /// <summary>
    /// One token: its text as it stands in the input, and its type.
    /// </summary>
    class PyToken {
        internal PyToken(string text, TokenType type) {
            Text = text;
            Type = type;
        }

        internal string Text { get; private set; }
        internal TokenType Type { get; private set; }
    }
}
