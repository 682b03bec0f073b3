/*
 * Represents one plain name segment of a dotted expression. Length and Text both come from Name,
 * which Parse sets to the raw text.
 */
using System;

namespace Editor.DefaultParser
{
    public class Class : ILexical
    {
        public String Name { get; set; }

        internal static Class Parse(string text)
        {
            return new Class() { Name = text };
        }

        #region ILexical メンバ

        public int Length
        {
            get { return Name.Length; }
        }

        public string Text
        {
            get { return Name; }
        }
        #endregion
    }
}
