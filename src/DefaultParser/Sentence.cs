namespace Editor.DefaultParser
{
    /// <summary>
    /// The text, the dotted expression typed before the caret, and the callee of the innermost
    /// call still open before the caret.
    /// </summary>
    class Sentence
    {
        internal static Sentence Parse(string text, int index)
        {
            var before = text.Substring(0, index);
            var sentence = new Sentence() { Text = text, Index = index, Expression = Expression.Parse(before) };
            int level = 0;
            for (int i = before.Length - 1; 0 <= i; i--)
            {
                if (before[i] == ')')
                {
                    level++;
                }
                else if (before[i] == '(' && level-- == 0)
                {
                    sentence.Callee = Expression.Parse(before.Substring(0, i));
                    break;
                }
            }
            return sentence;
        }

        internal string Text { get; set; }

        /// <summary>
        /// The caret index.
        /// </summary>
        internal int Index { get; private set; }

        internal Expression Expression { get; private set; }

        /// <summary>
        /// Null outside a call.
        /// </summary>
        internal Expression Callee { get; private set; }
    }
}
