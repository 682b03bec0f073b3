/*
 * Describes one method or constructor for the help popup: a one-line signature built by reflection
 * and documentation text looked up in an XML help cache. Content built from a plain string instead
 * carries that text as it is, with an empty signature. ToString joins the signature and the help
 * with a CRLF.
 */
using System;
using System.Text;
using System.Reflection;
using Editor.Parser.IronPythonParser;

namespace Editor {
    public class HelpContent {
        readonly XmlHelpCache _helpCache;
        readonly MethodBase _methodBase;
        readonly Type _returnType;
        string _oldVersionHelp = "";

        /// <summary>
        /// Used for constructors, where the caller supplies the type to show in the return-type
        /// slot.
        /// </summary>
        internal HelpContent(MethodBase methodBase, Type returnType, XmlHelpCache cache) {
            _methodBase = methodBase;
            _returnType = returnType;
            _helpCache = cache;
        }

        internal HelpContent(MethodInfo methodInfo,XmlHelpCache cache) {
            _helpCache = cache;
            _methodBase = methodInfo;
            _returnType = methodInfo.ReturnType;
        }

        internal HelpContent(string help) {
            _oldVersionHelp = help;
        }

        public string MethodDefine {
            get {
                // String-only content has no reflection data, so its signature is empty.
                if (_oldVersionHelp != "") {
                    return "";
                }
                StringBuilder sb = new StringBuilder();
                sb.Append(TypeNameService.ToSimpleTypeName(_returnType));
                sb.Append(" ");
                // Reflection names constructors .ctor, so the declaring type's simple name is
                // shown instead; a constructor of T taking (U x, V y), with T as return type,
                // reads "T T(U x,V y)" if those are the simple names.
                if (_methodBase.IsConstructor) {
                    string name = TypeNameService.ToSimpleTypeName(_methodBase.DeclaringType);
                    sb.Append(name);
                }
                else {
                    sb.Append(_methodBase.Name);
                }
                sb.Append("(");
                ParameterInfo[] parameterInfo = _methodBase.GetParameters();
                for (int i = 0; i < parameterInfo.Length; i++) {
                    if (i != 0) {
                        sb.Append(",");
                    }
                    sb.Append(TypeNameService.ToSimpleTypeName(parameterInfo[i].ParameterType));
                    sb.Append(" ");
                    sb.Append(parameterInfo[i].Name);
                }
                sb.Append(")");
                return sb.ToString();

            }
        }

        public string Help {
            get {
                if (_oldVersionHelp != "") {
                    return _oldVersionHelp;
                }
                return _helpCache.GetHelp(_methodBase);
            }
        }

        public override string ToString() {
            return MethodDefine + "\r\n" + Help;
        }
    }
}
