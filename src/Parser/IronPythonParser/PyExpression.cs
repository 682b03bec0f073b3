/*
 * Represents a dotted expression as a chain in which each node keeps its full text and the node
 * before it. GetTypeInfo recurses to the leftmost atom and resolves it by name. Each trailer then
 * tries reflection on its target's .NET type, and when reflection gives nothing, the node's whole
 * text goes to the resolver instead.
 */
using System;
using System.Reflection;

namespace Editor.Parser.IronPythonParser {
    enum ExpressionType {
        Empty,
        /// <summary>A name, number or string, or a parenthesised, list or dict form.</summary>
        Atom,
        /// <summary>target.name</summary>
        Member,
        /// <summary>target(...)</summary>
        Call,
        /// <summary>target[...]</summary>
        Subscription
    }

    /// <summary>
    /// An atom followed by trailers, each trailer holding the expression before it.
    /// </summary>
    class PyExpression : IPyExpression {
        readonly ExpressionType _type;
        /// <summary>
        /// Starts as "" so that the Empty constructor still leaves ToOriginalText a non-null text.
        /// </summary>
        readonly string _text = "";
        readonly PyExpression _target;
        readonly string _name;

        internal PyExpression(ExpressionType type) {
            _type = type;
        }

        internal PyExpression(ExpressionType type, string text, PyExpression target, string name) {
            _type = type;
            _text = text;
            _target = target;
            _name = name;
        }

        public string ToOriginalText() {
            return _text;
        }

        /// <summary>
        /// Walks the chain from the left: a trailer on a .NET type is found by reflection; the
        /// atom, and any trailer that reflection cannot follow, are resolved by their text.
        /// </summary>
        public PyTypeInfo GetTypeInfo(INameResolve resolve) {
            if (_type == ExpressionType.Empty) {
                return new PyTypeInfo(null, "", KindOfType.Unknown);
            }
            if (_type != ExpressionType.Atom) {
                PyTypeInfo target = _target.GetTypeInfo(resolve);
                // Reflection needs a .NET type on the target; a target without one goes straight
                // to name resolution.
                PyTypeInfo info = target.DotNetType == null ? null : GetDotNetTypeInfo(target);
                if (info != null) {
                    return info;
                }
            }
            // For an atom, or a trailer that reflection could not follow, the whole text, for
            // example "a.b(1)", is resolved by name.
            return resolve.GetIdentifier(_text);
        }

        PyTypeInfo GetDotNetTypeInfo(PyTypeInfo target) {
            Type type = target.DotNetType;
            // A class target is searched for static members; any other target is searched for
            // instance members.
            BindingFlags flags = BindingFlags.Public | (target.KindOfType == KindOfType.DotNetClass ? BindingFlags.Static : BindingFlags.Instance);
            if (_type == ExpressionType.Call) {
                if (target.KindOfType == KindOfType.DotNetMethod || target.KindOfType == KindOfType.DotNetClass) {
                    // Calling a method keeps its DotNetType, which is already its return type;
                    // calling a class keeps the class itself, so a constructor call yields an
                    // instance of it.
                    return new PyTypeInfo(type, _text, KindOfType.DotNetVariable);
                }
                return null;
            }
            if (_type == ExpressionType.Subscription) {
                // Arrays index to their element type. Other types use the first public indexed
                // property found with these flags, so List<Int32> gives Int32 through its Item
                // property.
                if (type.IsArray) {
                    return new PyTypeInfo(type.GetElementType(), _text, KindOfType.DotNetVariable);
                }
                foreach (PropertyInfo property in type.GetProperties(flags)) {
                    if (property.GetIndexParameters().Length != 0) {
                        return new PyTypeInfo(property.PropertyType, _text, KindOfType.DotNetVariable);
                    }
                }
                return null;
            }
            // GetMember may list several overloads, and the first member of a handled kind decides
            // the result, so an overloaded method takes the return type of whichever overload is
            // listed first.
            foreach (MemberInfo member in type.GetMember(_name, flags)) {
                if (member is MethodInfo) {
                    return new PyTypeInfo(((MethodInfo)member).ReturnType, _text, KindOfType.DotNetMethod) { MemberInfo = member };
                }
                if (member is PropertyInfo) {
                    return new PyTypeInfo(((PropertyInfo)member).PropertyType, _text, KindOfType.DotNetVariable) { MemberInfo = member };
                }
                if (member is FieldInfo) {
                    return new PyTypeInfo(((FieldInfo)member).FieldType, _text, KindOfType.DotNetVariable) { MemberInfo = member };
                }
                if (member is EventInfo) {
                    return new PyTypeInfo(((EventInfo)member).EventHandlerType, _text, KindOfType.DotNetEvent) { MemberInfo = member };
                }
                // A nested type yields a class, whose members are then looked up as static.
                if (member is Type) {
                    return new PyTypeInfo((Type)member, _text, KindOfType.DotNetClass) { MemberInfo = member };
                }
            }
            return null;
        }
    }
}
