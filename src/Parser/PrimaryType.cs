namespace Editor.Parser {
    /// <summary>
    /// The kind of a Primary.
    /// </summary>
    enum PrimaryType {
        identifier,
        Method,
        ParenExpression,
        Subscription,
        Terminal,
        Dictionary,
        Text
    }
}
