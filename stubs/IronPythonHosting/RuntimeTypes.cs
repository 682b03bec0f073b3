// Stand-in for the IronPython 1.x runtime types that the library checks values against; the
// PythonEngine stand-in returns them from Evaluate.
using System;

namespace IronPython.Runtime {
    /// <summary>A Python module or a .NET namespace.</summary>
    public class PythonModule {
    }
}

namespace IronPython.Runtime.Types {
    /// <summary>A .NET type or a built-in Python type.</summary>
    public class DynamicType {
        public Type type;

        internal DynamicType(Type type) {
            this.type = type;
        }
    }
}

namespace IronPython.Runtime.Calls {
    /// <summary>A built-in function or .NET method group.</summary>
    public class BuiltinFunction {
    }

    /// <summary>A built-in function bound to an object.</summary>
    public class BoundBuiltinFunction {
    }
}

namespace IronPython.Runtime.Exceptions {
    public class PythonNameErrorException : Exception {
        internal PythonNameErrorException(string message, Exception inner) : base(message, inner) {
        }
    }

    public class PythonSyntaxErrorException : Exception {
        internal PythonSyntaxErrorException(string message, Exception inner) : base(message, inner) {
        }
    }
}
