using System;

namespace Editor.Parser.IronPythonParser {
    /// <summary>
    /// Thrown by PyParser on text that is not an expression it takes.
    /// </summary>
    class ParseErrorException : Exception {
        internal ParseErrorException(string message) : base(message) {
        }
    }
}
