/*
 * Checks that FileSizeFormat moves to the next unit exactly at 1024, 1024² and 1024³ bytes, with
 * 1023 staying in B. The expected "1.00" assumes a culture whose decimal separator is a dot.
 */
namespace UserTools.Tests
{
    using Xunit;

    public class FileToolsTests
    {
        [Theory]
        [InlineData(1023, "1023 B")]
        [InlineData(1024, "1.00 KB")]
        [InlineData(1024L * 1024, "1.00 MB")]
        [InlineData(1024L * 1024 * 1024, "1.00 GB")]
        public void FileSizeFormatChangesUnitAtEachBoundary(long size, string expected)
        {
            Assert.Equal(expected, FileTools.FileSizeFormat(size));
        }
    }
}
