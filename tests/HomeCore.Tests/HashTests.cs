/*
 * Hashes the same text from a read-only temporary file and from a string, and checks that the text
 * form and UInt16CRC agree. It also checks that different text gives a different CRC.
 */
using System.IO;
using NUnit.Framework;

namespace Home.Core.Tests
{
    [TestFixture]
    public class HashTests
    {
        [Test]
        public void FileAndStringOfTheSameTextHashAlike()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "level one");
            File.SetAttributes(file, FileAttributes.ReadOnly);
            Hash.Hash fromFile = Hash.Hash.FromFile(file);
            // Hashing a read-only file leaves it read-only.
            Assert.IsTrue(PathUtils.IsReadOnly(file));
            // The read-only flag is cleared so the temporary file can be deleted.
            File.SetAttributes(file, FileAttributes.Normal);
            File.Delete(file);

            Hash.Hash fromString = Hash.Hash.FromString("level one");
            Assert.AreEqual(fromString.ToString(), fromFile.ToString());
            Assert.AreEqual(fromString.UInt16CRC, fromFile.UInt16CRC);
            // Only these two strings are checked; "level two" gives a different 16-bit CRC from
            // "level one".
            Assert.AreNotEqual(fromString.UInt16CRC, Hash.Hash.FromString("level two").UInt16CRC);
        }

    }
}
