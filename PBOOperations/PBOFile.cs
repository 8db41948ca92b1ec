using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;

namespace PBOOperations
{
    /// <summary>
    /// Packs a folder into an archive and unpacks an archive into a folder. Entries are stored and
    /// extracted as they lie; no compressor is used.
    /// </summary>
    public class PBOFile : IDisposable
    {
        public delegate void PBOEventHandler(object sender, PBOEventArgs e);

        /// <summary>
        /// Raised once for each entry packed or unpacked.
        /// </summary>
        public event PBOEventHandler OnOperationProgress;

        private FileStream _PBOStream;
        private PBOContents _Contents;
        private PboOpenMode _OpenMode = PboOpenMode.None;

        /// <summary>
        /// Writes a signature entry with an empty properties block, one entry per file under the
        /// folder, then each file's bytes in header order. The archive stays open for writing, so
        /// that the key can be added after.
        /// </summary>
        public void PackDirectory(string DirectoryPath, string FileName)
        {
            _Contents = new PBOContents();
            _Contents.SignatureEntry = new PBOHeaderEntry(string.Empty, PboItemPackingMethod.Product, 0, 0, 0, 0, 0);
            _Contents.HeaderProperties = new List<PBOFileProperty>();
            _Contents.HeaderEntries = new List<PBOHeaderEntry>();

            string RootPath = Path.GetFullPath(DirectoryPath).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            List<string> EntryFiles = new List<string>();
            foreach (string EntryFile in Directory.GetFiles(DirectoryPath, "*", SearchOption.AllDirectories))
            {
                FileInfo EntryInfo = new FileInfo(EntryFile);
                // The format's separator is '\' whatever the platform's is.
                string EntryName = EntryInfo.FullName.Substring(RootPath.Length).Replace(Path.DirectorySeparatorChar, '\\');
                int Timestamp = (int)(EntryInfo.LastWriteTimeUtc - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
                PBOHeaderEntry PboEntry = new PBOHeaderEntry(EntryName, PboItemPackingMethod.Uncompressed, (int)EntryInfo.Length, 0,
                                                             Timestamp, (int)EntryInfo.Length, 0);
                // The new entry's data follows the current data, behind a header grown by its size.
                PboEntry.ChangeProperty(PboEntryProperty.DataOffset, _Contents.DataBlockEnd + PboEntry.Size);
                _Contents.AddPboEntry(PboEntry);
                EntryFiles.Add(EntryInfo.FullName);
            }

            _PBOStream = new FileStream(FileName, FileMode.Create, FileAccess.ReadWrite);
            _OpenMode = PboOpenMode.Write;
            PBOBinaryWriter PBOWriter = new PBOBinaryWriter(_PBOStream);
            _Contents.Serialize(PBOWriter);
            for (int EntryIndex = 0; EntryIndex < EntryFiles.Count; EntryIndex++)
            {
                OnOperationProgress?.Invoke(this, new PBOEventArgs(_Contents.HeaderEntries[EntryIndex].FileName));
                using (FileStream EntryStream = File.OpenRead(EntryFiles[EntryIndex]))
                {
                    EntryStream.CopyTo(_PBOStream);
                }
            }
            PBOWriter.Flush();
        }

        /// <summary>
        /// SHA-1 of the open archive from its first byte to the end of the data block.
        /// </summary>
        public byte[] GenerateShaKey()
        {
            if (_OpenMode == PboOpenMode.None)
                throw new InvalidOperationException("No archive is open");

            using (SHA1 Sha = SHA1.Create())
            {
                ReadArchive(0, _Contents.DataBlockEnd, (Buffer, BytesRead) => Sha.TransformBlock(Buffer, 0, BytesRead, null, 0));
                Sha.TransformFinalBlock(new byte[0], 0, 0);
                return Sha.Hash;
            }
        }

        /// <summary>
        /// Writes a zero byte and the key after the data; together they are the archive's checksum.
        /// </summary>
        public void AssignShaKey(byte[] KeyValue)
        {
            if (_OpenMode != PboOpenMode.Write)
                throw new InvalidOperationException("The archive is not open for writing");

            byte[] Checksum = new byte[KeyValue.Length + 1];
            Array.Copy(KeyValue, 0, Checksum, 1, KeyValue.Length);
            _PBOStream.Seek(_Contents.DataBlockEnd, SeekOrigin.Begin);
            _PBOStream.Write(Checksum, 0, Checksum.Length);
            _PBOStream.SetLength(_PBOStream.Position);
            _PBOStream.Flush();
            _Contents.Checksum = Checksum;
        }

        /// <summary>
        /// Writes each entry's data to the folder, making the subfolders its name holds.
        /// </summary>
        public void UnPackToDirectory(string FileName, string DirectoryPath)
        {
            _PBOStream = new FileStream(FileName, FileMode.Open, FileAccess.Read);
            _OpenMode = PboOpenMode.Read;
            PBOBinaryReader PBOReader = new PBOBinaryReader(_PBOStream);
            _Contents = new PBOContents();
            _Contents.Deserialize(PBOReader);

            foreach (PBOHeaderEntry PboEntry in _Contents.HeaderEntries)
            {
                OnOperationProgress?.Invoke(this, new PBOEventArgs(PboEntry.FileName));
                string EntryPath = Path.Combine(DirectoryPath, PboEntry.FileName.Replace('\\', Path.DirectorySeparatorChar));
                Directory.CreateDirectory(Path.GetDirectoryName(EntryPath));

                using (FileStream EntryStream = new FileStream(EntryPath, FileMode.Create, FileAccess.Write))
                {
                    ReadArchive(PboEntry.DataOffset, PboEntry.DataSize, (Buffer, BytesRead) => EntryStream.Write(Buffer, 0, BytesRead));
                }
            }
        }

        /// <summary>
        /// Hands Count bytes of the archive from Offset on to Consume, a block at a time.
        /// </summary>
        private void ReadArchive(long Offset, long Count, Action<byte[], int> Consume)
        {
            byte[] Buffer = new byte[81920];
            _PBOStream.Seek(Offset, SeekOrigin.Begin);
            while (Count > 0)
            {
                int BytesRead = _PBOStream.Read(Buffer, 0, (int)Math.Min(Buffer.Length, Count));
                if (BytesRead == 0)
                    throw new EndOfStreamException();
                Consume(Buffer, BytesRead);
                Count -= BytesRead;
            }
        }

        public void Dispose()
        {
            _PBOStream?.Dispose();
            _PBOStream = null;
            _OpenMode = PboOpenMode.None;
        }
    }
}
