/*
 * Checks the hashing helpers, the PE machine check in PeInfo and the many-argument Min and Max of
 * MathExtensions, feeding each small hand-made inputs and comparing the results against fixed
 * values.
 */
using System.IO;
using System.Linq;
using System.Text;
using BrasaTec.Common.Crypto.Hash;
using BrasaTec.Common.Extension;
using BrasaTec.Common.FileIO;
using Xunit;

namespace BrasaTecDotNetCheck.Tests
{
    public class CommonTests
    {
        [Fact]
        public void ChecksumsAreLowercaseHexAndEmptyOnError()
        {
            // The same three ASCII bytes are hashed once from a file and once from an array, so
            // the file and byte overloads of each hash are held to the same lowercase hex result.
            string file = Path.Combine(TestHelpers.NewDir(), "abc.txt");
            File.WriteAllText(file, "abc");
            byte[] abc = Encoding.ASCII.GetBytes("abc");
            const string sha256 = "ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad";
#pragma warning disable CS0618
            Assert.Equal("a9993e364706816aba3e25717850c26c9cd0d89d", HashUtil.DoSHA1(file));
            Assert.Equal("a9993e364706816aba3e25717850c26c9cd0d89d", HashUtil.DoSHA1(abc));
#pragma warning restore CS0618
            Assert.Equal(sha256, HashUtil.DoSHA256(file));
            Assert.Equal(sha256, HashUtil.DoSHA256(abc));
            Assert.Equal(HashUtil.DoSHA512(abc), HashUtil.DoSHA512(file));
            Assert.StartsWith("ddaf35a193617abacc417349ae204131", HashUtil.DoSHA512(abc));
            // Failure does not throw: a missing file and a null array both give an empty string.
            Assert.Equal("", HashUtil.DoSHA256(file + ".missing"));
            Assert.Equal("", HashUtil.DoSHA256((byte[])null!));
        }

        [Fact]
        public void PeMachineTellsA64BitImageAndATruncatedFileThrows()
        {
            string file = Path.Combine(TestHelpers.NewDir(), "pe.bin");
            // An 88-byte image: "MZ" at the start, header offset 64 stored at byte 60, "PE" at 64,
            // and the machine field at 68, little-endian, so 0x64, 0x86 reads as 0x8664, the x64
            // machine value.
            byte[] pe = new byte[88];
            pe[0] = (byte)'M'; pe[1] = (byte)'Z'; pe[60] = 64;
            pe[64] = (byte)'P'; pe[65] = (byte)'E'; pe[68] = 0x64; pe[69] = 0x86;
            File.WriteAllBytes(file, pe);
            Assert.True(new PeInfo(file).GetArchitectureIs64Bit());

            // 0x014c is the 32-bit x86 machine value, so the same image must now read as not
            // 64-bit.
            pe[68] = 0x4c; pe[69] = 0x01;
            File.WriteAllBytes(file, pe);
            Assert.False(new PeInfo(file).GetArchitectureIs64Bit());

            // A copy cut to 80 bytes must be refused by the constructor.
            File.WriteAllBytes(file, pe.Take(80).ToArray());
            Assert.Throws<InvalidDataException>(() => new PeInfo(file));

            // With the offset at 10, the bytes there hold no "PE" signature, which must also
            // throw.
            pe[60] = 10;
            File.WriteAllBytes(file, pe);
            Assert.Throws<InvalidDataException>(() => new PeInfo(file));
        }

        [Fact]
        public void MinAndMaxOfTwoToManyValues()
        {
            // Small traced cases, such as Max(3, 9, 1, 2, 8) giving 9 and Min(3, 9, -1, 2, 8)
            // giving -1, show that negatives and a winner in any position are handled.
            Assert.Equal(new[] { 2, 5, 4, 9 }, new[] { MathExtensions.Max(1, 2), MathExtensions.Max(1, 5, 3), MathExtensions.Max(4, 1, 2, 3), MathExtensions.Max(3, 9, 1, 2, 8) });
            Assert.Equal(new[] { 1, 1, 1, -1 }, new[] { MathExtensions.Min(1, 2), MathExtensions.Min(5, 1, 3), MathExtensions.Min(4, 1, 2, 3), MathExtensions.Min(3, 9, -1, 2, 8) });
        }
    }
}
