/*
 * Reads a file's byte length and turns byte counts into text with 1024-based units and two
 * decimals.
 */
namespace UserTools
{
    using System.IO;

    public class FileTools
    {
        public static long GetFileSize(string path)
        {
            return new FileInfo(path).Length;
        }

        /// 字节数转为易读的大小，如 "1.50 MB"
        public static string FileSizeFormat(long size)
        {
            if (size < 1024)
            {
                return size + " B";
            }
            if (size < 1024 * 1024)
            {
                // For example, 1536 is below 1024*1024, so 1536/1024.0 = 1.5 gives "1.50 KB". The
                // decimal separator follows the current culture. Sizes of 1024³ bytes and above
                // all print as GB.
                return (size / 1024.0).ToString("0.00") + " KB";
            }
            if (size < 1024 * 1024 * 1024)
            {
                return (size / (1024.0 * 1024)).ToString("0.00") + " MB";
            }
            return (size / (1024.0 * 1024 * 1024)).ToString("0.00") + " GB";
        }
    }
}
