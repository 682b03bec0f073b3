namespace Editor {
    /// <summary>
    /// Window that shows the completion list.
    /// </summary>
    public interface IIntelisenceWindow {
        void ChangeStatus(IntelisenceStatus status);
        void ChangeList(string[] list);
    }
}
