/*
 * Gives a type's name without its namespace. Arrays, by-ref and pointer types recurse on their
 * element type and keep their suffix. Generic types drop the arity marker and list their
 * arguments.
 */
using System;
using System.Linq;

namespace Editor.Parser.IronPythonParser {
    static class TypeNameService {
        /// <summary>
        /// The type's name without its namespace, for example "List&lt;String&gt;", "Int32[]" or
        /// "Int32&amp;".
        /// </summary>
        internal static string ToSimpleTypeName(Type type) {
            if (type.HasElementType) {
                Type element = type.GetElementType();
                // The suffix is whatever the name has beyond the element's name: "Int32[,]" minus
                // "Int32" leaves "[,]".
                return ToSimpleTypeName(element) + type.Name.Substring(element.Name.Length);
            }
            if (!type.IsGenericType) {
                return type.Name;
            }
            string name = type.Name;
            if (name.IndexOf('`') >= 0) {
                // "List`1" becomes "List" before the arguments are added.
                name = name.Substring(0, name.IndexOf('`'));
            }
            return name + "<" + string.Join(",", type.GetGenericArguments().Select(ToSimpleTypeName)) + ">";
        }
    }
}
