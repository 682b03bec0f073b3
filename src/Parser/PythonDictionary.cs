/*
 * Answers completion and help queries for the editor by asking a live IronPython engine and by
 * .NET reflection. GetChild and GetHelp take the ParseResult's expressions and call GetTypeInfo
 * with this object as the name resolver, so those calls come back into GetIdentifier, which
 * evaluates a name and classifies the resulting value. That classification picks the source of
 * names: public members of a .NET type, the output of Python dir(), or dir() of the globals plus
 * the keyword list. Help for .NET methods and constructors reads XML documentation files found
 * beside the assembly, loaded once per assembly into the help cache.
 */
using System;
using System.Collections.Generic;
using IronPython.Hosting;
using System.Reflection;
using IronPython.Runtime;
using IronPython.Runtime.Calls;
using IronPython.Runtime.Types;
using System.Text.RegularExpressions;
using Editor.Parser.IronPythonParser;
using IronPython.Runtime.Exceptions;
using System.Globalization;
using System.Threading;
using System.IO;

namespace Editor.Parser {
    class PythonDictionary : IIntelisenceDictionary, INameResolve {
        PythonEngine _engine;
        /// <summary>
        /// Filled lazily per assembly by SetCacheIfNonExists and shared with every HelpContent
        /// created here.
        /// </summary>
        XmlHelpCache _helpCache = new XmlHelpCache();
        /// <summary>
        /// Splits a culture name into alphanumeric runs, e.g. "ja-JP" into "ja" and "JP", for the
        /// XML folder search.
        /// </summary>
        Regex regex = new Regex("[a-zA-Z0-9]+", RegexOptions.Compiled);

        internal PythonDictionary(PythonEngine engine) {
            _engine = engine;
        }
        /// <summary>
        /// クラスのなかにある子供を返す
        /// Admin->Interger
        /// Array,->class
        /// </summary>
        /// <returns></returns>
        public string[] GetChild(IParseResult result) {
            ParseResult parseResult = result as ParseResult;
            // Other IParseResult implementations get no suggestions.
            if (parseResult == null) {
                return new string[0];
            }
            PyTypeInfo typeInfo = parseResult.IntelisenceExpression.GetTypeInfo(this);
            
            // A class shows its public static members; events, methods and variables show the
            // public instance members of their .NET type; namespaces, Python classes and Python
            // variables list dir() of the expression's example text, while Python methods list
            // nothing.
            if (typeInfo.KindOfType == KindOfType.DotNetClass) {
                return GetStaticMembers(typeInfo.DotNetType);
            }
            if (typeInfo.KindOfType == KindOfType.DotNetEvent) {
                return GetInstanceMembers(typeInfo.DotNetType);
            }
            if (typeInfo.KindOfType == KindOfType.DotNetMethod) {
                return GetInstanceMembers(typeInfo.DotNetType);
            }
            if (typeInfo.KindOfType == KindOfType.DotNetNamaSpace) {
                return GetPythonDir(typeInfo.ExampleText);
            }
            if (typeInfo.KindOfType == KindOfType.DotNetVariable) {
                return GetInstanceMembers(typeInfo.DotNetType);
            }
            if (typeInfo.KindOfType == KindOfType.PythonClass) {
                return GetPythonDir(typeInfo.ExampleText);
            }
            if (typeInfo.KindOfType == KindOfType.PythonMethod) {
                return new string[0];
            }
            if (typeInfo.KindOfType == KindOfType.PythonNameSpace) {
                return GetPythonDir(typeInfo.ExampleText);
            }
            if (typeInfo.KindOfType == KindOfType.PythonVariable) {
                return GetPythonDir(typeInfo.ExampleText);
            }
            if (typeInfo.KindOfType == KindOfType.Unknown) {
                // Unresolved names fall back to the global dir() names merged with the keywords
                // and sorted.
                List<string> list = new List<string>();
                list.AddRange(GetPythonDir(""));
                list.AddRange(GetReserved());
                list.Sort();
                return list.ToArray();
            }
            return new string[0];
        }

        /// <summary>
        /// Python keywords offered alongside the global names; a new array is built on each call.
        /// </summary>
        string[] GetReserved(){
            string[] reserved = new string[]{"and", "as", "assert", "break", "class", "continue", "def", "del", "elif", "else", "except", "exec", "finally", 
        "for", "from", "global", "if", "import", "in", "is", "lambda", "not", "or", "pass", "print", "raise", "return", "try", "while", "with", "yield"};
        return reserved;
        }
        string[] GetInstanceMembers(Type type) {
            BindingFlags bindingFlags = BindingFlags.Instance | BindingFlags.Public;
            return GetMembers(type, bindingFlags);
        }

        string[] GetStaticMembers(Type type) {
            BindingFlags bindingFlags = BindingFlags.Static | BindingFlags.Public;
            return GetMembers(type, bindingFlags);
        }

        static string[] GetMembers(Type type, BindingFlags bindingFlags) {
            MemberInfo[] memberInfos = type.GetMembers(bindingFlags);
            List<string> names = new List<string>();
            foreach (MemberInfo memberInfo in memberInfos) {
                // Drops property accessors (get_/set_), constructors and repeated names, so
                // several overloads of one method appear once; Contains makes this a linear scan
                // per member.
                if (memberInfo.Name.StartsWith("get_") ||
                    memberInfo.Name.StartsWith("set_") ||
                    memberInfo.Name.StartsWith(".ctor") ||
                    names.Contains(memberInfo.Name)) {
                    continue;
                }
                names.Add(memberInfo.Name);
            }
            names.Sort();
            return names.ToArray();
        }

        public HelpContentCollection GetHelp(IParseResult result) {
            ParseResult parseResult = result as ParseResult;
            if (parseResult == null) {
                return new HelpContentCollection();
            }
            PyTypeInfo typeInfo = parseResult.HelpExpression.GetTypeInfo(this);
            // Only .NET methods and classes produce help; every other kind gives an empty
            // collection.
            if (typeInfo.KindOfType == KindOfType.DotNetMethod) {
                    // A member that is not a MethodInfo becomes null here, and GetDotNetHelp then
                    // returns an empty collection.
                    return GetDotNetHelp(typeInfo.MemberInfo as MethodInfo);
            }
            if (typeInfo.KindOfType == KindOfType.DotNetClass) {
                return GetDotNetConstractorHelp(typeInfo.DotNetType);
            }
            if (typeInfo.KindOfType == KindOfType.PythonMethod) {
                return new HelpContentCollection();
            }
            return new HelpContentCollection();
        }

        HelpContentCollection GetDotNetConstractorHelp(Type type) {
            if (type == null) {
                return new HelpContentCollection();
            }
            SetCacheIfNonExists(type);
            // One entry per public constructor; passing the type as the return type makes each
            // signature start with the type name.
            ConstructorInfo[] constructors= type.GetConstructors();
            HelpContentCollection result=new HelpContentCollection();
            HelpContent content;
            foreach (ConstructorInfo constractor in constructors) {
                content = new HelpContent(constractor,type,_helpCache);
                result.Add(content);
            }
            return result;
        }

        void SetCacheIfNonExists(Type type) {
            // When no XML file is found nothing is stored, so the file search runs again on the
            // next request for that assembly.
            if (!_helpCache.Contains(type.Assembly)) {
                string xmlFilePath = GetXmlFilePath(type);
                if (xmlFilePath != "") {
                    _helpCache.AddXml(type.Assembly, xmlFilePath);
                }
            }
        }
        
        HelpContentCollection GetDotNetHelp(MethodInfo method) {

            if (method == null) {
                return new HelpContentCollection();
            }
            SetCacheIfNonExists(method.DeclaringType);
            BindingFlags bindingFlags;
            // Overloads are gathered by name with the same static or instance binding as the
            // chosen method, so each overload gets its own entry.
            if (method.IsStatic) {
                bindingFlags = BindingFlags.Public | BindingFlags.Static;
            }
            else {
                bindingFlags = BindingFlags.Public| BindingFlags.Instance;
            }

            MemberInfo[] memberInfos=method.DeclaringType.GetMember(method.Name, bindingFlags);
            HelpContentCollection helps=new HelpContentCollection();
            foreach (MemberInfo memberInfo in memberInfos) {
                MethodInfo mi = memberInfo as MethodInfo;
                // Members sharing the name that are not methods, such as fields or events, are
                // skipped.
                if (mi != null) {
                    HelpContent helpContent = new HelpContent(mi,_helpCache);
                    helps.Add(helpContent);
                }
            }
            return helps;
        }

        string GetXmlFilePath(Type type) {
            // The current thread culture picks the localized documentation folder.
            CultureInfo ci = Thread.CurrentThread.CurrentCulture;
            string location =type.Assembly.Location;
            string directory = Path.GetDirectoryName(location);
            string xmlFileName = Path.GetFileNameWithoutExtension(location) + ".xml";
            string result=GetXmlFilePathFromDirAndFileName(ci, directory, xmlFileName);
            if(result==""){
                // If nothing is found, the same search is repeated in the directory with
                // Framework64 replaced by Framework.
                directory = directory.Replace("Framework64", "Framework");
                result = GetXmlFilePathFromDirAndFileName(ci, directory, xmlFileName);
            }
            return result;
        }

        string GetXmlFilePathFromDirAndFileName(CultureInfo ci,string dir,string xmlFileName) {
            // Search order for culture "ja-JP", directory D and file A.xml: D\ja-JP\A.xml, then
            // D\ja\A.xml and D\JP\A.xml, then D\A.xml; the first path that exists wins, and an
            // empty string means none exists.
            string path = Path.Combine(Path.Combine(dir, ci.Name), xmlFileName);
            if (File.Exists(path)) {
                return path;
            }

            MatchCollection matches = regex.Matches(ci.Name);
            foreach (Match match in matches) {
                path = Path.Combine(Path.Combine(dir, match.Value), xmlFileName);
                if (File.Exists(path)) {
                    return path;
                }
            }

            path = Path.Combine(dir, xmlFileName);
            if (File.Exists(path)) {
                return path;
            }
            return "";
        }

        public PyTypeInfo GetIdentifier(string name) {
            object val = null;
            try {
                // Name errors, missing members and syntax errors leave val null and yield Unknown;
                // any other exception propagates to the caller.
                val=_engine.Evaluate(name);
            }
            catch (PythonNameErrorException) {
            }
            catch (MissingMemberException) {
            }
            catch (PythonSyntaxErrorException) {
            }
            if (val == null) {
                return new PyTypeInfo(null, name, KindOfType.Unknown);
            }
            // The checks run in order: built-in and bound built-in functions are Python methods,
            // modules are namespaces, DynamicType values are .NET classes carrying their
            // underlying type, any other object from the IronPython assembly is a Python variable,
            // and anything else is a .NET variable of its runtime type.
            if (val.GetType() == typeof(BuiltinFunction)) {
                return new PyTypeInfo(null, name, KindOfType.PythonMethod);
            }
            if (val.GetType() == typeof(PythonModule)) {
                return new PyTypeInfo(null, name, KindOfType.DotNetNamaSpace);
            }
            if (val is DynamicType) {
                DynamicType dType = (DynamicType)val;
                return new PyTypeInfo(dType.type, name, KindOfType.DotNetClass);
            }
            if (val.GetType() == typeof(BoundBuiltinFunction)) {
                return new PyTypeInfo(null, name, KindOfType.PythonMethod);
            }
            if (val.GetType().Assembly == typeof(PythonEngine).Assembly) {
                return new PyTypeInfo(null, name, KindOfType.PythonVariable);
            }
            Type type = val.GetType();
            return new PyTypeInfo(type, name, KindOfType.DotNetVariable);
        }

        /// <summary>
        /// dirを実行して選択可能なものの教習を取得する。
        /// </summary>
        /// <param name="cls"></param>
        /// <returns></returns>
        public string[] GetPythonDir(string cls) {
            object result;
            try {
                // cls is spliced into the dir() call unchanged; an empty cls gives dir() of the
                // current scope, and any evaluation error yields an empty array.
                result = _engine.Evaluate(string.Format("dir({0})", cls));
            }
            catch {
                return new string[0];
            }
            string text = result.ToString();
            // Picks quoted identifier names from the printed list, e.g. "['abc', 'x_1']" gives abc
            // and x_1, and skips names with other characters; this local regex is separate from
            // the field of the same name.
            Regex regex = new Regex("'([a-zA-Z0-9_]+)'");
            MatchCollection matches = regex.Matches(text);
            return CreateArray(matches, cls == "");
        }

        /// <summary>
        /// Collects the captured name of each match and returns them sorted with the default string
        /// comparer.
        /// </summary>
        string[] CreateArray(MatchCollection matches, bool isAddReservedAdd) {
            List<string> list = new List<string>();
            for (int i = 0; i < matches.Count; i++) {
                list.Add(matches[i].Groups[1].Value);
            }
            list.Sort();
            if (!isAddReservedAdd) {
                return list.ToArray();
            }
            return list.ToArray();
        }
    }
}
