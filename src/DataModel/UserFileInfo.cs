/*
 * Holds one listed PDF. seq identifies it in conversion callbacks, and filePath is the folder that
 * PdfConvertFile joins with fileName to open the file. fileSize is display text. nPageStart and
 * nPageEnd form the inclusive 1-based range to convert.
 */
namespace ObnoDor.DataModel
{
    /// 列表中的一个PDF文件，属性名即列表绑定的名称
    public class UserFileInfo
    {
        public int seq { get; set; }
        public string fileName { get; set; }
        public string filePath { get; set; }
        public string fileSize { get; set; }
        public int pageCount { get; set; }
        public int nPageStart { get; set; }
        public int nPageEnd { get; set; }

        public UserFileInfo(int seq, string fileName, string filePath, string fileSize, int pageCount, int nPageStart, int nPageEnd)
        {
            this.seq = seq;
            this.fileName = fileName;
            this.filePath = filePath;
            this.fileSize = fileSize;
            this.pageCount = pageCount;
            this.nPageStart = nPageStart;
            this.nPageEnd = nPageEnd;
        }
    }
}
