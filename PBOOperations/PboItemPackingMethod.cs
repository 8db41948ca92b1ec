/*
 * Packing-method codes from entry headers, and selectors naming which header field ChangeProperty
 * edits.
 */
namespace PBOOperations
{
    public enum PboItemPackingMethod
    {
        Uncompressed = 0x0,
        Encrypted = 0x43707273,
        /// <summary>
        /// On the first entry, Product means a block of name/value property strings follows.
        /// </summary>
        Product = 0x56657273
    }

    internal enum PboEntryProperty
    {
        FileName = 0,
        PackingMethod = 1,
        OriginalSize = 2,
        Reserved = 3,
        Timestamp = 4,
        DataSize = 5,
        DataOffset = 6
    }
}
