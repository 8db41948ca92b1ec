/*
 * Reads strings as zero-terminated byte runs rather than in BinaryReader's length-prefixed form.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace PBOOperations
{
    internal class PBOBinaryReader : BinaryReader
    {
        public PBOBinaryReader(Stream input) : base(input)
        {
        }
        public PBOBinaryReader(Stream input, System.Text.Encoding encoding) : base(input, encoding)
        {
        }
        public override string ReadString()
        {
            List<byte> StrBytes = new List<byte>();

            // The terminating zero is consumed but not kept, so a lone zero byte reads as an empty
            // string.
            for(byte StrByte = ReadByte(); StrByte != 0; StrByte = ReadByte())
            {
                StrBytes.Add(StrByte);
            }
            return Encoding.Default.GetString(StrBytes.ToArray());
        }
    }
}
