namespace Editor.Parser.IronPythonParser {
    /// <summary>
    /// Tells what a name, or the text of an expression, stands for.
    /// </summary>
    interface INameResolve {
        PyTypeInfo GetIdentifier(string name);
    }
}
