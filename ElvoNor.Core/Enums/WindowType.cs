/*
 * Window kinds: a custom profile window or the workspace manager.
 */
namespace ElvoNor.Core.Enums
{
    public enum WindowType
    {
        CustomProfile,
        WorkspaceManager
    }
}
