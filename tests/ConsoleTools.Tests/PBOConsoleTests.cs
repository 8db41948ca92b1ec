/*
 * Checks the PBOConsole packer end to end under Mono. A sample folder is packed and unpacked
 * again, the result is compared byte for byte, and the archive's last and first bytes are checked.
 * A hand-built archive checks that a layout this packer did not write can be unpacked. The last
 * test checks the messages printed for bad input and missing arguments.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Xunit;

namespace ConsoleTools.Tests
{
    public class PBOConsoleTests
    {
        private const string Program = "PBOConsole.exe";

        /// <summary>
        /// Builds a folder holding a text config and a 3000-byte file under data, packs it to
        /// mod.pbo beside it, and checks that the listing names both files; the folder path comes
        /// back through out.
        /// </summary>
        private static string PackSample(string root, out string folder)
        {
            folder = Path.Combine(root, "mod");
            Directory.CreateDirectory(Path.Combine(folder, "data"));
            File.WriteAllText(Path.Combine(folder, "config.cpp"), "class CfgPatches {};");
            // The bytes count 0 to 255 and wrap around, so the 3000 bytes repeat that run about
            // 11.7 times.
            File.WriteAllBytes(Path.Combine(folder, "data", "texture.paa"), Enumerable.Range(0, 3000).Select(i => (byte)i).ToArray());
            string archive = Path.Combine(root, "mod.pbo");
            var pack = MonoProgram.Run(Program, null, "-pack", folder, archive);
            Assert.Contains("config.cpp", pack.Output);
            // The listing uses backslash separators even when the program runs under Mono.
            Assert.Contains("data\\texture.paa", pack.Output);
            return archive;
        }

        [Fact]
        public void PackThenUnpackGivesBackTheFolder()
        {
            string root = MonoProgram.NewFolder();
            string archive = PackSample(root, out string folder);
            string target = Path.Combine(root, "out");

            var unpack = MonoProgram.Run(Program, null, "-unpack", archive, target);

            Assert.Contains("data\\texture.paa", unpack.Output);
            Assert.Equal(File.ReadAllBytes(Path.Combine(folder, "config.cpp")), File.ReadAllBytes(Path.Combine(target, "config.cpp")));
            Assert.Equal(File.ReadAllBytes(Path.Combine(folder, "data", "texture.paa")), File.ReadAllBytes(Path.Combine(target, "data", "texture.paa")));
            // Exactly two files means unpacking writes nothing beyond the packed entries.
            Assert.Equal(2, Directory.GetFiles(target, "*", SearchOption.AllDirectories).Length);
        }

        [Fact]
        public void PackedArchiveEndsWithZeroAndShaKeyOfAllBefore()
        {
            byte[] archive = File.ReadAllBytes(PackSample(MonoProgram.NewFolder(), out _));

            // The last 21 bytes are one zero byte followed by a 20-byte SHA-1 hash. For a
            // 5,000-byte archive, bytes 0 to 4,978 are hashed, byte 4,979 must be 0, and bytes
            // 4,980 to 4,999 must equal the hash.
            int dataEnd = archive.Length - 21;
            byte[] key;
            using (var sha = SHA1.Create())
            {
                key = sha.ComputeHash(archive, 0, dataEnd);
            }

            Assert.Equal(0, archive[dataEnd]);
            Assert.Equal(key, archive.Skip(dataEnd + 1).ToArray());
        }

        [Fact]
        public void ArchiveInCommonLayoutUnpacksAndPackedOnesStartWithProductEntry()
        {
            string root = MonoProgram.NewFolder();
            byte[] config = Encoding.ASCII.GetBytes("class CfgPatches {};");
            byte[] readme = Encoding.ASCII.GetBytes("read me");
            var bytes = new List<byte>();
            // Entry writes a zero-terminated name and then five 32-bit values: method, size, two
            // zeros and size again, in the host's byte order.
            void Entry(string name, int method, int size)
            {
                bytes.AddRange(Encoding.ASCII.GetBytes(name + "\0"));
                foreach (int value in new[] { method, size, 0, 0, size })
                {
                    bytes.AddRange(BitConverter.GetBytes(value));
                }
            }
            Entry("", 0x56657273, 0);
            // Zero-terminated strings follow directly after the first entry and end with an extra
            // zero; unpacking must skip them rather than make a file from them.
            bytes.AddRange(Encoding.ASCII.GetBytes("prefix\0mymod\0\0"));
            Entry("config.cpp", 0, config.Length);
            Entry("data\\readme.txt", 0, readme.Length);
            // An entry with an empty name and all fields zero ends the list, and the file contents
            // follow in entry order.
            Entry("", 0, 0);
            bytes.AddRange(config);
            bytes.AddRange(readme);
            bytes.Add(0);
            using (var sha = SHA1.Create())
            {
                // The hash covers everything before the zero byte just added, which gives the same
                // tail the packer writes.
                bytes.AddRange(sha.ComputeHash(bytes.Take(bytes.Count - 1).ToArray()));
            }
            string archive = Path.Combine(root, "known.pbo");
            File.WriteAllBytes(archive, bytes.ToArray());
            string target = Path.Combine(root, "out");

            MonoProgram.Run(Program, null, "-unpack", archive, target);

            Assert.Equal(config, File.ReadAllBytes(Path.Combine(target, "config.cpp")));
            Assert.Equal(readme, File.ReadAllBytes(Path.Combine(target, "data", "readme.txt")));
            Assert.Equal(2, Directory.GetFiles(target, "*", SearchOption.AllDirectories).Length);
            byte[] packed = File.ReadAllBytes(PackSample(root, out _));
            // A packed archive starts with the same five bytes as the hand-built first entry: the
            // empty name's zero, then the method value from above in low-byte-first order.
            Assert.Equal(new byte[] { 0x00, 0x73, 0x72, 0x65, 0x56 }, packed.Take(5).ToArray());
        }

        [Fact]
        public void BadInputIsReported()
        {
            string root = MonoProgram.NewFolder();
            string notAnArchive = Path.Combine(root, "readme.txt");
            File.WriteAllText(notAnArchive, "not an archive");

            var unpack = MonoProgram.Run(Program, null, "-unpack", notAnArchive, Path.Combine(root, "out"));
            var pack = MonoProgram.Run(Program, null, "-pack", Path.Combine(root, "missing"), Path.Combine(root, "x.pbo"));
            // Giving -pack only a folder leaves out the archive path, so the program prints its
            // usage.
            var usage = MonoProgram.Run(Program, null, "-pack", root);

            Assert.StartsWith("***", unpack.Output);
            // The check matches the message exactly as the program prints it.
            Assert.Contains("The file is corrypted or has unsupported format", unpack.Output);
            Assert.Contains("Couldn't find directory", pack.Output);
            Assert.Contains("usage:", usage.Output);
        }
    }
}
