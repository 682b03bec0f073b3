/*
 * Holds a dotted-expression segment that contains a parenthesised call. The raw text is kept in
 * Text, and Length is derived from it.
 */
using System;

namespace Editor.DefaultParser
{
    public class Method : ILexical
    {
        public String Name { get; set; }

        internal static Method Parse(string text)
        {
            return new Method() { Text = text };
        }

        #region ILexical メンバ

        public int Length
        {
            get { return Text.Length; }
        }

        public string Text { get; set; }
        #endregion
    }
}
