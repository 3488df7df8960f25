/*
 * Tests FileDir in a temp folder unique to each test instance: creating nested directories,
 * reading sizes, size-limited reads with their error texts, deleting a tree that holds a read-only
 * file, human-readable sizes, and reading a file version.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace SyveZo.Tests
{
    public class FileDirTests
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so every test gets its own GUID-named
        /// folder.
        /// </summary>
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), "syvezo_" + Guid.NewGuid().ToString("N"));

        [Fact]
        public void CreateMeasureReadAndDelete()
        {
            string sub = Path.Combine(m_dir, "a", "b");
            Assert.True(FileDir.CreateDirectoryIfNotExist(sub));
            Assert.False(FileDir.CreateDirectoryIfNotExist(sub));
            string file = Path.Combine(sub, "data.bin");
            File.WriteAllBytes(file, new byte[] { 1, 2, 3 });
            // The file is made read-only so the test shows that DeleteDirectory still removes a
            // tree containing one.
            File.SetAttributes(file, FileAttributes.ReadOnly);

            Assert.Equal(3, FileDir.GetFileSize(file));
            Assert.Equal(-1, FileDir.GetFileSize(file + ".none"));
            // The third argument is the size limit in bytes: the 3-byte file reads with limit 3
            // and is refused with limit 2.
            Assert.Equal(new byte[] { 1, 2, 3 }, FileDir.ReadFileAllBytes(file, out string err, 3));
            Assert.Equal("", err);

            Assert.Null(FileDir.ReadFileAllBytes(file + ".none", out err));
            Assert.StartsWith("파일을 찾을 수 없습니다.", err);
            Assert.Null(FileDir.ReadFileAllBytes(file, out err, 2));
            Assert.StartsWith("파일 용량이 너무 큽니다.\n최대 2 Bytes 까지", err);

            FileDir.DeleteDirectory(m_dir);
            Assert.False(Directory.Exists(m_dir));
        }

        [Fact]
        public void FileSizeHumanAtEachUnit()
        {
            // Units step at 1024. For example, 1536 gives 1.5 KB, while 1048575, just under 1 MB,
            // rounds to "1024 KB" rather than moving to MB.
            long[] sizes = { 0, 1023, 1024, 1536, 1048575, 1048576, 1073741823, 1073741824, 5L << 30 };
            Assert.Equal(new[] { "0 Bytes", "1023 Bytes", "1 KB", "1.5 KB", "1024 KB", "1 MB", "1024 MB", "1 GB", "5 GB" },
                sizes.Select(FileDir.GetFileSizeHuman));
        }

        [Fact]
        public void FileVersionOfTheLibrary()
        {
            Assert.Equal("1.0.0.0", FileDir.GetFileVersion(typeof(FileDir).Assembly.Location));

            string version = null;
            // A path that does not exist gives an empty version and shows one message box.
            var shown = Dialogs.Answer(() => version = FileDir.GetFileVersion(m_dir + ".dll"));
            Assert.Equal("", version);
            Assert.Single(shown);
        }
    }
}
