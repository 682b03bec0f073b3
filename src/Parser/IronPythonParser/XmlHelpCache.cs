/*
 * Loads an assembly's XML documentation file into a map from each member's documentation ID to its
 * summary. Help for a method is found by rebuilding that ID from reflection. Contains tells
 * callers whether an assembly is already loaded; AddXml replaces any earlier entry for the same
 * assembly. GetHelp returns "" when the assembly was never added or the ID is missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml;

namespace Editor.Parser.IronPythonParser {
    /// <summary>
    /// The summaries of each assembly's XML documentation file, by documentation ID.
    /// </summary>
    class XmlHelpCache {
        readonly Dictionary<Assembly, Dictionary<string, string>> _summaries = new Dictionary<Assembly, Dictionary<string, string>>();

        internal bool Contains(Assembly assembly) {
            return _summaries.ContainsKey(assembly);
        }

        internal void AddXml(Assembly assembly, string path) {
            XmlDocument document = new XmlDocument();
            document.Load(path);
            Dictionary<string, string> summaries = new Dictionary<string, string>();
            foreach (XmlElement member in document.SelectNodes("/doc/members/member")) {
                XmlNode summary = member.SelectSingleNode("summary");
                if (summary != null) {
                    // Runs of white space, including the XML's line breaks, collapse to single
                    // spaces; a repeated name keeps the last summary.
                    summaries[member.GetAttribute("name")] = Regex.Replace(summary.InnerText, @"\s+", " ").Trim();
                }
            }
            _summaries[assembly] = summaries;
        }

        /// <summary>
        /// The summary of the method or constructor, or "" when there is none.
        /// </summary>
        internal string GetHelp(MethodBase method) {
            Dictionary<string, string> summaries;
            string summary;
            // The lookup uses the declaring type's assembly, so an inherited method is looked up
            // in the assembly that declares it.
            if (_summaries.TryGetValue(method.DeclaringType.Assembly, out summaries) && summaries.TryGetValue(GetDocumentId(method), out summary)) {
                return summary;
            }
            return "";
        }

        /// <summary>
        /// For example "M:System.Console.WriteLine(System.String,System.Object[])".
        /// </summary>
        static string GetDocumentId(MethodBase method) {
            string id = "M:" + GetDocumentTypeName(method.DeclaringType) + "." + (method.IsConstructor ? "#ctor" : method.Name);
            if (method.IsGenericMethod) {
                // A generic method adds ``n with its type-parameter count, as in
                // "M:N.C.F``1(``0)".
                id += "``" + method.GetGenericArguments().Length;
            }
            ParameterInfo[] parameters = method.GetParameters();
            // A method without parameters gets no parentheses in its ID.
            if (parameters.Length != 0) {
                id += "(" + string.Join(",", parameters.Select(parameter => GetDocumentTypeName(parameter.ParameterType))) + ")";
            }
            return id;
        }

        static string GetDocumentTypeName(Type type) {
            if (type.IsGenericParameter) {
                // Type parameters are written by position: ``n for a method's, `n for a type's.
                return (type.DeclaringMethod != null ? "``" : "`") + type.GenericParameterPosition;
            }
            if (type.HasElementType) {
                // ref and out parameters end in @, pointers in *, arrays in [].
                return GetDocumentTypeName(type.GetElementType()) + (type.IsByRef ? "@" : type.IsPointer ? "*" : "[]");
            }
            // Nested types join their declaring type's name with a dot; type.Name keeps its arity,
            // as in "System.Collections.Generic.List`1".
            string name = type.IsNested ? GetDocumentTypeName(type.DeclaringType) + "." + type.Name : type.Namespace + "." + type.Name;
            if (type.IsGenericType && !type.IsGenericTypeDefinition) {
                // A constructed type replaces the arity with its arguments in braces: List<String>
                // gives "System.Collections.Generic.List{System.String}".
                name = name.Substring(0, name.LastIndexOf('`')) + "{" + string.Join(",", type.GetGenericArguments().Select(GetDocumentTypeName)) + "}";
            }
            return name;
        }
    }
}
