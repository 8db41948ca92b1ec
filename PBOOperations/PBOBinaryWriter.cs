/*
 * Writes strings as their Encoding.Default bytes plus a single zero byte, instead of
 * BinaryWriter's length prefix.
 */
using System.IO;
using System.Text;

namespace PBOOperations
{
    internal class PBOBinaryWriter : BinaryWriter
    {
        public PBOBinaryWriter()
        {
        }
        public PBOBinaryWriter(Stream output) : base(output)
        {
        }
        public PBOBinaryWriter(Stream output, System.Text.Encoding encoding) : base(output, encoding)
        {
        }
        public override void Write(string value)
        {
            byte[] StrBytes = Encoding.Default.GetBytes(value);
            Write(StrBytes);

            // The reader stops at this zero; without it, the bytes that follow would be read as
            // part of the string.
            Write((byte)0);
        }
    }
}
