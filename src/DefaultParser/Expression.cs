/*
 * Splits the expression that ends at the cursor into its dot-separated segments. Parse masks
 * string literals and bracketed groups with same-length marker characters so that dots and
 * delimiters inside them are ignored. It then cuts the original text back from the last delimiter
 * and classifies each segment as a Class, ClassArray, Method or TextToken. Length and Text rebuild
 * the dotted form from the stored segments, and ReplaceLastToken swaps the final segment in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Editor.DefaultParser
{
    public class Expression : ILexical
    {
        internal static Expression Parse(string text)
        {
            // Every replacement below keeps the string length unchanged. Because of that, an index
            // into str is also a valid index into text.
            var str = text;
            var r = new Regex("\"[^\"\\r\\n]*\"");
            // A closed string such as "ab" becomes ★TT★. Single-quoted strings become ★tt★. An
            // unclosed quote masks the rest of the line as ★ followed by t characters.
            str = r.Replace(str, match => String.Format("★{0}★", new string('T', match.Length - 2)));
            var r2 = new Regex("'[^'\\r\\n]*'");
            str = r2.Replace(str, match => String.Format("★{0}★", new string('t', match.Length - 2)));
            var r3 = new Regex("[\"'].*$");
            str = r3.Replace(str, match => String.Format("★{0}", new string('t', match.Length - 1)));

            var r4 = new Regex(@"\([^\(\)]*\)");
            // The pattern only matches innermost parentheses, so the loop repeats until nested
            // groups are consumed. For example, f(g(x)) becomes f(g《p》) and then f《ppppp》.
            while (r4.IsMatch(str)) { str = r4.Replace(str, match => String.Format("{0}{1}{2}", "《", new string('p', match.Length - 2), "》")); }

            // This pattern needs at least one character between the brackets, so an empty [] is
            // not masked and keeps its symbols.
            var r5 = new Regex(@"\[[^\[\]]+\]");
            while (r5.IsMatch(str)) { str = r5.Replace(str, match => String.Format("{0}{1}{2}", "【", new string('P', match.Length - 2), "】")); }

            int startIndex = 0;
            // The scan runs backward to find the start of the trailing expression. It stops at the
            // last operator or whitespace, ignoring dots and marker characters. If none is found,
            // startIndex stays 0 and the whole text is used. For example, "x = foo.bar(1).baz"
            // gives startIndex 4.
            for (int i = str.Length - 1; 0 <= i; i--)
            {
                if (IsSymbol(str[i]) || Char.IsWhiteSpace(str[i]))
                {
                    if (str[i] != '.' && str[i] != '★' && str[i] != '《' && str[i] != '》' && str[i] != '【' && str[i] != '】')
                    {
                        startIndex = i + 1;
                        break;
                    }
                }
            }
            var expression = new Expression();
            string exp = str.Substring(startIndex);
            // The split is safe because dots inside strings and brackets were masked above. For
            // example, "foo.bar《p》.baz" splits into "foo", "bar《p》" and "baz".
            var strs = exp.Split('.');
            int s = startIndex;
            foreach (var t in strs)
            {
                ILexical iexp;
                // The checks run in a fixed order: brackets win over parentheses, and parentheses
                // win over strings. The original, unmasked slice of text is what gets stored.
                if (t.IndexOf("【") >= 0)
                {
                    iexp = ClassArray.Parse(text.Substring(s, t.Length));
                }
                else if (t.IndexOf("《") >= 0)
                {
                    iexp = Method.Parse(text.Substring(s, t.Length));
                }
                else if (t.IndexOf("★") >= 0)
                {
                    iexp = TextToken.Parse(text.Substring(s, t.Length));
                }
                else
                {
                    iexp = Class.Parse(text.Substring(s, t.Length));
                }
                expression._list.Add(iexp);
                // The +1 steps over the dot that separated this segment from the next one.
                s = s + iexp.Length + 1;
            }
            return expression;
        }

        private static bool IsSymbol(char p)
        {
            return Array.IndexOf(_operatorList, p) >= 0;
        }

        internal int Count
        {
            get { return _list.Count; }
        }

        internal ILexical this[int index]
        {
            get
            {
                return _list[index];
            }
        }

        List<ILexical> _list = new List<ILexical>();

        /// <summary>
        /// Quote characters are included here, but masking already replaced closed quotes with ★.
        /// </summary>
        private static int[] _operatorList = new int[] { '(', ')', '[', ']', '{', '}', '@', ',', ':', '.', '`', '=', ';', '+', '-', '*', '/', '%', '&', '|', '^', '>', '<', '\'', '"', '#', '\\', '$', '?' };

        #region ILexical メンバ

        public int Length
        {
            get
            {
                int total = 0;
                foreach (var exp in _list)
                {
                    total += exp.Length;
                }
                // The count minus one adds one character for each separating dot. For example,
                // segments of length 3, 6 and 3 give 14. An empty list gives -1.
                return total + _list.Count - 1;
            }
        }

        public String Text
        {
            get
            {
                var sb = new StringBuilder();
                for (int i = 0; i < _list.Count; i++)
                {
                    var exp = _list[i];
                    sb.Append(exp.Text);
                    if (i != _list.Count - 1)
                    {
                        sb.Append(".");
                    }
                }
                return sb.ToString();
            }
        }
        internal string TextWithoutSpace
        {
            get
            {
                return Text.Trim();
            }
        }
        #endregion

        /// <summary>
        /// Returns the Text of count consecutive segments, starting at index.
        /// </summary>
        internal string[] ToStringArray(int index, int count)
        {
            List<string> strList = new List<string>();
            for (int i = 0; i < count; i++)
            {
                var exp = _list[i + index];
                strList.Add(exp.Text);
            }
            return strList.ToArray();
        }

        /// <summary>
        /// 最後の要素を、前後の空白を残したまま置き換える。
        /// </summary>
        /// <param name="replaceText"></param>
        internal void ReplaceLastToken(string replaceText)
        {
            // 先頭のスペース数を数える
            int frontSpaceCount = 0;
            // Example: a last segment "  ba " gives a front count of 2 and a back count of 1, so
            // "bar" is stored as "  bar ". A last segment made only of whitespace counts its full
            // length on both sides.
            int backSpaceCount = 0;
            if (_list.Count != 0)
            {
                var lastText = _list[_list.Count - 1].Text;
                _list.RemoveAt(_list.Count - 1);
                for (int i = 0; i < lastText.Length; i++)
                {
                    if (!Char.IsWhiteSpace(lastText[i]))
                    {
                        break;
                    }
                    frontSpaceCount++;
                }
                for (int i = 0; i < lastText.Length; i++)
                {
                    if (!Char.IsWhiteSpace(lastText[lastText.Length - 1 - i]))
                    {
                        break;
                    }
                    backSpaceCount++;
                }
            }
            // The replacement is always stored as a Class. When the list was empty, it is added
            // with no padding.
            _list.Add(Class.Parse(new String(' ', frontSpaceCount) + replaceText + new String(' ', backSpaceCount)));
        }
    }
}
