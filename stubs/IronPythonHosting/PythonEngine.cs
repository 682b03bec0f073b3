// Stand-in for the IronPython 1.x hosting API that the library was written against, which no
// registry serves. It holds only the members the library calls; each hands on to IronPython 3.4.2.
extern alias ipy;
using System;
using System.IO;
using System.Text;
using IronPython.Runtime;
using IronPython.Runtime.Calls;
using IronPython.Runtime.Exceptions;
using IronPython.Runtime.Types;
using Microsoft.Scripting;
using Microsoft.Scripting.Actions;
using Microsoft.Scripting.Hosting;
using Python = ipy::IronPython.Hosting.Python;

namespace IronPython.Hosting {
    /// <summary>
    /// One Python engine; every call runs in the same module scope.
    /// </summary>
    public class PythonEngine {
        readonly ScriptEngine _engine = Python.CreateEngine();
        readonly ScriptScope _scope;

        public PythonEngine() {
            _scope = _engine.CreateScope();
            Sys = new PythonSystemState(_engine);
        }

        public PythonSystemState Sys { get; private set; }

        public void AddToPath(string path) {
            var paths = _engine.GetSearchPaths();
            paths.Add(path);
            _engine.SetSearchPaths(paths);
        }

        /// <summary>
        /// False only when an unfinished statement or token is allowed and the text is one.
        /// </summary>
        public bool ParseInteractiveInput(string text, bool allowIncompleteStatement) {
            ScriptCodeParseResult code = _engine.CreateScriptSourceFromString(text, SourceCodeKind.InteractiveCode).GetCodeProperties();
            return !(allowIncompleteStatement && (code == ScriptCodeParseResult.IncompleteStatement || code == ScriptCodeParseResult.IncompleteToken));
        }

        public void SetStandardOutput(Stream stream) {
            _engine.Runtime.IO.SetOutput(stream, Sys.DefaultEncoding);
        }

        /// <summary>
        /// Runs one interactive statement, echoing an expression's value.
        /// </summary>
        public void ExecuteToConsole(string text) {
            // A line with no statement runs nothing, as at the Python prompt.
            if (_engine.CreateScriptSourceFromString(text, SourceCodeKind.InteractiveCode).GetCodeProperties() != ScriptCodeParseResult.Empty) {
                Run(text, SourceCodeKind.InteractiveCode);
            }
        }

        public void Execute(string text) {
            Run(text, SourceCodeKind.Statements);
        }

        public object Evaluate(string text) {
            object value = Run(text, SourceCodeKind.Expression);
            if (value is ipy::IronPython.Runtime.PythonModule || value is NamespaceTracker) {
                return new PythonModule();
            }
            var pythonType = value as ipy::IronPython.Runtime.Types.PythonType;
            if (pythonType != null) {
                // A class defined in Python has a generated CLR type that maps back to another
                // Python type; it is a Python value below.
                Type clrType = ipy::IronPython.Runtime.ClrModule.GetClrType(pythonType);
                if (ipy::IronPython.Runtime.Types.DynamicHelpers.GetPythonTypeFromType(clrType) == pythonType) {
                    return new DynamicType(clrType);
                }
            }
            var function = value as ipy::IronPython.Runtime.Types.BuiltinFunction;
            if (function != null) {
                return function.__self__ == null ? (object)new BuiltinFunction() : new BoundBuiltinFunction();
            }
            if (value != null && (value.GetType().Assembly == typeof(ipy::IronPython.Runtime.PythonList).Assembly || value is ipy::IronPython.Runtime.Types.IPythonObject)) {
                return new PythonValue(_engine.Operations.Format(value));
            }
            return value;
        }

        object Run(string text, SourceCodeKind kind) {
            try {
                return _engine.CreateScriptSourceFromString(text, kind).Execute(_scope);
            }
            catch (ipy::IronPython.Runtime.UnboundNameException e) {
                throw new PythonNameErrorException(e.Message, e);
            }
            catch (SyntaxErrorException e) {
                throw new PythonSyntaxErrorException(e.Message, e);
            }
        }
    }

    /// <summary>
    /// The parts of Python's sys that the library sets.
    /// </summary>
    public class PythonSystemState {
        readonly ScriptScope _sys;

        internal PythonSystemState(ScriptEngine engine) {
            _sys = Python.GetSysModule(engine);
            DefaultEncoding = Encoding.Default;
        }

        public string executable {
            set { _sys.SetVariable("executable", value); }
        }

        public string prefix {
            set { _sys.SetVariable("prefix", value); }
        }

        /// <summary>
        /// The encoding of the stream handed to SetStandardOutput.
        /// </summary>
        public Encoding DefaultEncoding { get; set; }
    }

    /// <summary>
    /// Any other Python value; its text is the value's repr.
    /// </summary>
    class PythonValue {
        readonly string _repr;

        internal PythonValue(string repr) {
            _repr = repr;
        }

        public override string ToString() {
            return _repr;
        }
    }
}
