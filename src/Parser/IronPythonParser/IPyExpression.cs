namespace Editor.Parser.IronPythonParser {
    interface IPyExpression {
        /// <summary>
        /// The expression's text, "" for an empty one.
        /// </summary>
        string ToOriginalText();
        PyTypeInfo GetTypeInfo(INameResolve resolve);
    }
}
