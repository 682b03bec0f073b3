/*
 * A completion window whose status and list changes are all ignored.
 */
namespace Editor.DefaultWindow {
    class NullIntelisence:IIntelisenceWindow {
        public void ChangeStatus(IntelisenceStatus status) {
        }

        public void ChangeList(string[] list) {
        }
    }
}
