using System;
using System.Reflection;

namespace Editor.Parser.IronPythonParser {
    enum KindOfType {
        DotNetClass,
        DotNetEvent,
        DotNetMethod,
        DotNetNamaSpace,
        DotNetVariable,
        PythonClass,
        PythonMethod,
        PythonNameSpace,
        PythonVariable,
        Unknown
    }

    /// <summary>
    /// What an expression stands for: its kind, its .NET type where it has one, and the text that
    /// gives it in Python.
    /// </summary>
    class PyTypeInfo {
        internal PyTypeInfo(Type dotNetType, string exampleText, KindOfType kind) {
            DotNetType = dotNetType;
            ExampleText = exampleText;
            KindOfType = kind;
        }

        internal Type DotNetType { get; private set; }
        internal string ExampleText { get; private set; }
        internal KindOfType KindOfType { get; private set; }

        /// <summary>
        /// The reflected member; for DotNetMethod the MethodInfo.
        /// </summary>
        internal MemberInfo MemberInfo { get; set; }
    }
}
