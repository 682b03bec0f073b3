/*
 * Holds a dotted-expression segment that contains square brackets. Parse stores the raw text in
 * Text, and Length is taken from that text.
 */
using System;

namespace Editor.DefaultParser
{
    internal class ClassArray : ILexical
    {
        public String Name { get; set; }

        internal static ClassArray Parse(string text)
        {
            return new ClassArray() { Text = text };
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
