using System;

namespace PBOOperations
{
    /// <summary>
    /// Names the entry being packed or unpacked.
    /// </summary>
    public class PBOEventArgs : EventArgs
    {
        public PBOEventArgs(string EntryName)
        {
            this.EntryName = EntryName;
        }

        public string EntryName { get; private set; }
    }
}
