using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace PBOOperations
{
    /// <summary>
    /// Holds a parsed archive header: an optional signature entry with properties, file entries in
    /// data order, and trailing checksum bytes.
    /// </summary>
    public class PBOContents : IDisposable
    {
        private PBOHeaderEntry _SignatureEntry;
        private List<PBOFileProperty> _HeaderProperties;
        private List<PBOHeaderEntry> _HeaderEntries;
        private byte[] _Checksum;
        public void Dispose() { }

        internal void Deserialize(PBOBinaryReader PBOReader)
        {
            try
            {
                _SignatureEntry = new PBOHeaderEntry();
                _SignatureEntry.Deserialize(PBOReader);

                _HeaderProperties = new List<PBOFileProperty>();
                _HeaderEntries  = new List<PBOHeaderEntry>();

                string PropName;
                // Only a first entry with the Product method carries a properties block. Otherwise
                // that entry is an ordinary file entry.
                if(_SignatureEntry.PackingMethod == PboItemPackingMethod.Product)
                {
                    do
                    {
                        PropName = PBOReader.ReadString();
                        // An empty name marks the end of the properties block, so it is not stored
                        // and no value is read after it.
                        if(PropName != string.Empty)
                            _HeaderProperties.Add(new PBOFileProperty(PropName, PBOReader.ReadString()));
                    } while(PropName != string.Empty);
                }
                else
                {
                    _HeaderEntries.Add(_SignatureEntry);
                    // A null signature tells Serialize to write no signature or properties block.
                    _SignatureEntry = null;
                }

                PBOHeaderEntry PboEntry;
                do
                {
                    PboEntry = new PBOHeaderEntry();
                    PboEntry.Deserialize(PBOReader);

                    // An empty entry ends the entry list. It is read but never kept.
                    if (!PboEntry.IsEmpty)
                        _HeaderEntries.Add(PboEntry);
                } while (!PboEntry.IsEmpty);

                //updating each header entry's DataOffset property
                long Offset;
                // Data begins right after the empty entry that ends the header, so the reader's
                // position here is the first entry's data offset.
                Offset = PBOReader.BaseStream.Position;
                foreach(PBOHeaderEntry HdrEntry in _HeaderEntries)
                {
                    HdrEntry.ChangeProperty(PboEntryProperty.DataOffset, Offset);
                    // Entries' data is stored back to back in header order, so each offset is the
                    // previous one plus its size. For example, a start of 300 with sizes 40 and 10
                    // gives offsets 300 and 340.
                    Offset = Offset + HdrEntry.DataSize;
                }

                // Needs the offsets set above, because it reads the last entry's offset plus size.
                long BlockStart = DataBlockEnd;

                //reading checksum
                int ChecksumSize = (int)(PBOReader.BaseStream.Length - BlockStart);
                // Whatever follows the last entry's data is kept as the checksum. With nothing
                // left, _Checksum stays null.
                if(ChecksumSize > 0)
                {
                    PBOReader.BaseStream.Seek(BlockStart, SeekOrigin.Begin);
                    _Checksum = PBOReader.ReadBytes(ChecksumSize);
                }
            }
            catch
            {
                // Any failure while reading, including running past the end of the stream, ends up
                // as this one exception.
                throw new Exception("The file is corrypted or has unsupported format");
            }
        }

        /// <summary>
        /// Writes the header only. Entry data and checksum are not written here. The output ends
        /// with an empty entry as its terminator.
        /// </summary>
        internal void Serialize(PBOBinaryWriter PBOWriter)
        {
            if (_SignatureEntry != null)
            {
                _SignatureEntry.Serialize(PBOWriter);

                foreach(PBOFileProperty PboProperty in _HeaderProperties)
                {
                    // Empty properties are skipped, so they never write an early terminator.
                    if(!PboProperty.IsEmpty)
                    {
                        PBOWriter.Write(PboProperty.PropertyName);
                        PBOWriter.Write(PboProperty.PropertyValue);
                    }
                }

                //End of properties' block has single null-char in place of first string char
                PBOWriter.Write((byte)0);
            }

            foreach(PBOHeaderEntry PboEntry in _HeaderEntries)
            {
                PboEntry.Serialize(PBOWriter);
            }

            PBOHeaderEntry EmptyPboEntry = new PBOHeaderEntry();
            EmptyPboEntry.Serialize(PBOWriter);
        }

        /// <summary>
        /// Every data offset moves by the change in the name's byte count, because the header grows
        /// or shrinks by that many bytes ahead of all data. Returns that difference, which may be
        /// negative.
        /// </summary>
        internal int ChangeEntryFileName(int EntryIndex, string NewFileName)
        {
            int FileNameLengthDiff;
            // The names are counted in the bytes the header writes, not in characters.
            FileNameLengthDiff = Encoding.Default.GetByteCount(NewFileName) - Encoding.Default.GetByteCount(_HeaderEntries[EntryIndex].FileName);

            _HeaderEntries[EntryIndex].ChangeProperty(PboEntryProperty.FileName, NewFileName);

            for (int EntryIter = 0; EntryIter < HeaderEntries.Count; EntryIter++)
            {
                if (!_HeaderEntries[EntryIter].IsEmpty)
                    _HeaderEntries[EntryIter].ChangeProperty(PboEntryProperty.DataOffset, _HeaderEntries[EntryIter].DataOffset + FileNameLengthDiff);
            }

            return FileNameLengthDiff;
        }

        internal void ChangePboEntryPackingMethod(int EntryIndex, PboItemPackingMethod NewPackingMethod)
        {
            _HeaderEntries[EntryIndex].ChangeProperty(PboEntryProperty.PackingMethod, NewPackingMethod);
        }

        internal void ChangePboEntryTimestamp(int EntryIndex, int NewTimestamp)
        {
            _HeaderEntries[EntryIndex].ChangeProperty(PboEntryProperty.Timestamp, NewTimestamp);
        }

        /// <summary>
        /// The header shrinks by this entry's size for every entry. Entries stored after it also
        /// lose its data bytes.
        /// </summary>
        internal void RemovePboEntry(int EntryIndex)
        {
            //saving size of the removed PBO entry's header
            int EntrySize = _HeaderEntries[EntryIndex].Size;
            //saving size of the removed data
            int EntryDataSize = _HeaderEntries[EntryIndex].DataSize;

            //Logic: data offset of Pbo entries after removed one should be decreased by the sum of entry size + size of data, 
            //data offsets of pbo entries before removed one should be decreased only by the lenth of the removed pbo entry

            for (int EntryIter = 0; EntryIter < _HeaderEntries.Count; EntryIter++)
            {
                // Entries up to EntryIndex move only by the header size. The removed entry itself
                // is updated as well, just before it is removed.
                if (EntryIter > EntryIndex)
                    _HeaderEntries[EntryIter].ChangeProperty(PboEntryProperty.DataOffset, _HeaderEntries[EntryIter].DataOffset - EntrySize - EntryDataSize);
                else
                    _HeaderEntries[EntryIter].ChangeProperty(PboEntryProperty.DataOffset, _HeaderEntries[EntryIter].DataOffset - EntrySize);
            }

            _HeaderEntries.RemoveAt(EntryIndex);
        }

        /// <summary>
        /// The new entry's header pushes all existing data back by its size. The new entry is
        /// appended last, with the DataOffset given by the caller used as is.
        /// </summary>
        internal void AddPboEntry(string EntryName, PboItemPackingMethod PackingMethod, int DataSize, long DataOffset, 
                                                    int EntryDate)
        {
            PBOHeaderEntry PboEntry;
            PboEntry = new PBOHeaderEntry(EntryName, PackingMethod, DataSize, 0, EntryDate, DataSize, DataOffset);

            //size of the entry header
            int EntrySize = PboEntry.Size;

            //move data offset of each entry under size of the new header
            foreach(PBOHeaderEntry CurrPboEntry in _HeaderEntries)
            {
                CurrPboEntry.ChangeProperty(PboEntryProperty.DataOffset, CurrPboEntry.DataOffset + EntrySize);
            }
       
            _HeaderEntries.Add(PboEntry);
        }

        /// <summary>
        /// Same offset shift as the other overload, for an entry that is already built.
        /// </summary>
        internal void AddPboEntry(PBOHeaderEntry PboEntry)
        {
            //size of the entry header
            int EntrySize = PboEntry.Size;

            //move data offset of each entry under size of the new header
            foreach (PBOHeaderEntry CurrPboEntry in _HeaderEntries)
            {
                CurrPboEntry.ChangeProperty(PboEntryProperty.DataOffset, CurrPboEntry.DataOffset + EntrySize);
            }

            _HeaderEntries.Add(PboEntry);
        }

        public PBOHeaderEntry SignatureEntry
        {
            get { return _SignatureEntry; }
            set { _SignatureEntry = value; }
        }
        public List<PBOHeaderEntry> HeaderEntries
        {
            get { return _HeaderEntries; }
            set { _HeaderEntries = value; }
        }
        public List<PBOFileProperty> HeaderProperties
        {
            get { return _HeaderProperties; }
            // Assigning a list moves every data offset by the change in total property size. No
            // shift happens when the old list is null.
            set
            {
                int PropsSize;
                int OrigPropsSize;
                PropsSize = 0;
                OrigPropsSize = 0;

                if(_HeaderProperties != null)
                {
                    foreach (PBOFileProperty Property in _HeaderProperties)
                    {
                        PropsSize += Property.GetSize();
                    }
                }
                

                if(value != null)
                {
                    foreach (PBOFileProperty Property in value)
                    {
                        OrigPropsSize += Property.GetSize();
                    }
                }

                //if size of the properties' block has been changed, data offsets of all entries should be changed
                if(_HeaderProperties != null && PropsSize != OrigPropsSize)
                {
                    int OffsetDiff;
                    OffsetDiff = OrigPropsSize - PropsSize;
                    foreach(PBOHeaderEntry Entry in _HeaderEntries)
                        Entry.ChangeProperty(PboEntryProperty.DataOffset, Entry.DataOffset + OffsetDiff);
                }

                // Stored by reference, so later edits to the list do not adjust offsets.
                _HeaderProperties = value;
            }
        }
        /// <summary>
        /// With entries, this is the first entry's offset. Without entries, it is 21 + the property
        /// sizes + 1 + 21. For example, properties of total size 30 give 73.
        /// </summary>
        public long DataBlockStart
        {
            get
            {
                //If there are entries in the file we should take Data Offset property of the 1st entry
                if (_HeaderEntries.Count > 0)
                    return _HeaderEntries[0].DataOffset;
                //If there are no entries, eg. new file, calculated data start offset
                else
                {
                    //header start
                    long DataStart = 21;
                    //all header properties
                    foreach (PBOFileProperty HeaderProp in _HeaderProperties)
                    {
                        DataStart += HeaderProp.GetSize();
                    }
                    //add end block of header properties
                    DataStart = DataStart + 1;
                    //add end block of entries
                    DataStart = DataStart + 21;

                    return DataStart;
                }
            }
        }
        /// <summary>
        /// With entries, this is the last entry's offset plus its size. Without entries, it is the
        /// same value as DataBlockStart.
        /// </summary>
        public long DataBlockEnd
        {
            get
            {
                int LastEntryIndex;
                //If there are entries in the file we should calculate data end position
                //From data offset of the last entry with its data size to sum up
                if (_HeaderEntries.Count > 0)
                {
                    LastEntryIndex = _HeaderEntries.Count - 1;
                    return _HeaderEntries[LastEntryIndex].DataOffset + _HeaderEntries[LastEntryIndex].DataSize;
                }
                //If there are no entries, eg. new file, calculated data end offset
                else
                {
                    //header start
                    long DataStart = 21;
                    //all header properties
                    foreach (PBOFileProperty HeaderProp in _HeaderProperties)
                    {
                        DataStart += HeaderProp.GetSize();
                    }
                    //add end block of header properties
                    DataStart = DataStart + 1;
                    //add end block of entries
                    DataStart = DataStart + 21;

                    return DataStart;
                }
            }
        }

        public byte[] Checksum
        {
            get { return _Checksum; }
            set { _Checksum = value; }
        }
    }
}
