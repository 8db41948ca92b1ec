using System;
using System.Text;

namespace PBOOperations
{
    /// <summary>
    /// One header entry as the archive stores it: a zero-terminated name, then five 32-bit
    /// values. DataOffset is worked out by PBOContents and never stored.
    /// </summary>
    public class PBOHeaderEntry
    {
        private string _FileName;
        private PboItemPackingMethod _PackingMethod;
        private int _OriginalSize;
        private int _Reserved;
        private int _Timestamp;
        private int _DataSize;
        private long _DataOffset;

        /// <summary>
        /// The name starts empty rather than null, because Size and IsEmpty read it and
        /// GetByteCount throws on null.
        /// </summary>
        public PBOHeaderEntry()
        {
            _FileName = string.Empty;
        }

        public PBOHeaderEntry(string FileName, PboItemPackingMethod PackingMethod, int OriginalSize, int Reserved,
                                                int Timestamp, int DataSize, long DataOffset)
        {
            _FileName = FileName;
            _PackingMethod = PackingMethod;
            _OriginalSize = OriginalSize;
            _Reserved = Reserved;
            _Timestamp = Timestamp;
            _DataSize = DataSize;
            _DataOffset = DataOffset;
        }

        /// <summary>
        /// Reads the fields in stored order. DataOffset keeps its value for PBOContents to set.
        /// </summary>
        internal void Deserialize(PBOBinaryReader PBOReader)
        {
            _FileName = PBOReader.ReadString();
            // The enum cast does no check, so an unknown method passes through as its number.
            _PackingMethod = (PboItemPackingMethod)PBOReader.ReadInt32();
            _OriginalSize = PBOReader.ReadInt32();
            _Reserved = PBOReader.ReadInt32();
            _Timestamp = PBOReader.ReadInt32();
            _DataSize = PBOReader.ReadInt32();
        }

        /// <summary>
        /// Writes the same fields in the same order that Deserialize reads them.
        /// </summary>
        internal void Serialize(PBOBinaryWriter PBOWriter)
        {
            PBOWriter.Write(_FileName);
            PBOWriter.Write((int)_PackingMethod);
            PBOWriter.Write(_OriginalSize);
            PBOWriter.Write(_Reserved);
            PBOWriter.Write(_Timestamp);
            PBOWriter.Write(_DataSize);
        }

        /// <summary>
        /// Numeric values go through Convert, so a long or a digit string works too, and
        /// OverflowException is thrown outside the target range. An unknown property changes
        /// nothing.
        /// </summary>
        internal void ChangeProperty(PboEntryProperty Property, object Value)
        {
            switch (Property)
            {
                case PboEntryProperty.FileName: _FileName = (string)Value; break;
                case PboEntryProperty.PackingMethod: _PackingMethod = (PboItemPackingMethod)Value; break;
                case PboEntryProperty.OriginalSize: _OriginalSize = Convert.ToInt32(Value); break;
                case PboEntryProperty.Reserved: _Reserved = Convert.ToInt32(Value); break;
                case PboEntryProperty.Timestamp: _Timestamp = Convert.ToInt32(Value); break;
                case PboEntryProperty.DataSize: _DataSize = Convert.ToInt32(Value); break;
                case PboEntryProperty.DataOffset: _DataOffset = Convert.ToInt64(Value); break;
            }
        }

        /// <summary>
        /// The terminator entry: an empty name and every value zero.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                // DataOffset is left out because it is never stored.
                return _FileName == string.Empty && _PackingMethod == PboItemPackingMethod.Uncompressed && _OriginalSize == 0
                    && _Reserved == 0 && _Timestamp == 0 && _DataSize == 0;
            }
        }

        /// <summary>
        /// Bytes the entry takes in the header: the name, its terminator and five 32-bit values.
        /// </summary>
        public int Size
        {
            // Counts the name's bytes in Encoding.Default. For example, "a\b.sqf" takes 7 bytes,
            // plus 1 for the terminator and 20 for the values, giving 28.
            get { return Encoding.Default.GetByteCount(_FileName) + 1 + 20; }
        }

        public string FileName { get { return _FileName; } }
        public PboItemPackingMethod PackingMethod { get { return _PackingMethod; } }
        public int OriginalSize { get { return _OriginalSize; } }
        public int Reserved { get { return _Reserved; } }
        public int Timestamp { get { return _Timestamp; } }
        public int DataSize { get { return _DataSize; } }
        public long DataOffset { get { return _DataOffset; } }
    }
}
