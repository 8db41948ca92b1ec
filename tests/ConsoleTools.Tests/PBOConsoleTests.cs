using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Xunit;

namespace ConsoleTools.Tests
{
    public class PBOConsoleTests
    {
        private const string Program = "PBOConsole.exe";

        private static string PackSample(string root, out string folder)
        {
            folder = Path.Combine(root, "mod");
            Directory.CreateDirectory(Path.Combine(folder, "data"));
            File.WriteAllText(Path.Combine(folder, "config.cpp"), "class CfgPatches {};");
            File.WriteAllBytes(Path.Combine(folder, "data", "texture.paa"), Enumerable.Range(0, 3000).Select(i => (byte)i).ToArray());
            string archive = Path.Combine(root, "mod.pbo");
            var pack = MonoProgram.Run(Program, null, "-pack", folder, archive);
            Assert.Contains("config.cpp", pack.Output);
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
            Assert.Equal(2, Directory.GetFiles(target, "*", SearchOption.AllDirectories).Length);
        }

        [Fact]
        public void PackedArchiveEndsWithZeroAndShaKeyOfAllBefore()
        {
            byte[] archive = File.ReadAllBytes(PackSample(MonoProgram.NewFolder(), out _));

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
        public void BadInputIsReported()
        {
            string root = MonoProgram.NewFolder();
            string notAnArchive = Path.Combine(root, "readme.txt");
            File.WriteAllText(notAnArchive, "not an archive");

            var unpack = MonoProgram.Run(Program, null, "-unpack", notAnArchive, Path.Combine(root, "out"));
            var pack = MonoProgram.Run(Program, null, "-pack", Path.Combine(root, "missing"), Path.Combine(root, "x.pbo"));
            var usage = MonoProgram.Run(Program, null, "-pack", root);

            Assert.StartsWith("***", unpack.Output);
            Assert.Contains("The file is corrypted or has unsupported format", unpack.Output);
            Assert.Contains("Couldn't find directory", pack.Output);
            Assert.Contains("usage:", usage.Output);
        }
    }
}
