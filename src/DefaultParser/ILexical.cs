namespace Editor.DefaultParser
{
    /// <summary>
    /// An element of a dotted expression, as it stands in the text.
    /// </summary>
    public interface ILexical
    {
        int Length { get; }
        string Text { get; }
    }
}
