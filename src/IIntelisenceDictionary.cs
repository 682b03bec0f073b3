namespace Editor {
    /// <summary>
    /// Gives the completion list and the method help for a parse result.
    /// </summary>
    public interface IIntelisenceDictionary {
        string[] GetChild(IParseResult result);
        HelpContentCollection GetHelp(IParseResult result);
    }
}
