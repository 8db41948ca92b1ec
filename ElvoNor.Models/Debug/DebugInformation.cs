namespace ElvoNor.Models.Debug
{
    /// <summary>
    /// Tells whether this is a Debug build, which shortens the game extraction.
    /// </summary>
    public class DebugInformation
    {
#if DEBUG
        public bool Debug { get; } = true;
#else
        public bool Debug { get; } = false;
#endif
    }
}
