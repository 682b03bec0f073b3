namespace Editor {
    /// <summary>
    /// Runs the lines typed into the box and writes what they print to the output.
    /// </summary>
    public interface IEngine {
        void Execute(string input);
        void SetTextOutput(ITextOutout textOutput);
    }
}
