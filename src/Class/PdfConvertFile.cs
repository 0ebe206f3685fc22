/*
 * Converts one file's chosen page range on a background thread that the constructor starts itself.
 * The output is either one PNG per page or a single .pptx-named document, and each step is
 * reported to MainWindow by the file's seq from that worker thread. The start callback is followed
 * by the failed callback if anything in the conversion throws, otherwise by the finished one.
 */
namespace ObnoDor.Class
{
    using Aspose.Pdf;
    using Aspose.Pdf.Devices;
    using ObnoDor.DataModel;
    using System;
    using System.IO;
    using System.Threading;

    /// 在自己的线程中转换一个文件的页码范围，并回调主窗口更新状态
    public class PdfConvertFile
    {
        private MainWindow window;
        private UserFileInfo info;
        private string dstDir;
        private string docFormat;

        public PdfConvertFile(MainWindow window, UserFileInfo info, string dstDir, string docFormat)
        {
            this.window = window;
            this.info = info;
            this.dstDir = dstDir;
            this.docFormat = docFormat;
            Thread thread = new Thread(new ThreadStart(ConvertThread));
            // As a background thread it does not keep the process alive, so a conversion still
            // running when the last foreground thread ends is stopped.
            thread.IsBackground = true;
            thread.Start();
        }

        private void ConvertThread()
        {
            window.CallBackUIConvertStart(info.seq);
            try
            {
                using (Document src = new Document(Path.Combine(info.filePath, info.fileName)))
                {
                    string name = Path.GetFileNameWithoutExtension(info.fileName);
                    // Any docFormat other than "img" takes the document path below.
                    if (docFormat == "img")
                    {
                        PngDevice device = new PngDevice(new Resolution(150));
                        // Pages are numbered from 1 and the range is inclusive. For example,
                        // nPageStart 2 and nPageEnd 4 write name_2.png, name_3.png and name_4.png
                        // at 150 dpi, replacing files of those names.
                        for (int i = info.nPageStart; i <= info.nPageEnd; i++)
                        {
                            using (FileStream stream = new FileStream(Path.Combine(dstDir, name + "_" + i + ".png"), FileMode.Create))
                            {
                                device.Process(src.Pages[i], stream);
                            }
                        }
                    }
                    else
                    {
                        Document dst = new Document();
                        for (int i = info.nPageStart; i <= info.nPageEnd; i++)
                        {
                            dst.Pages.Add(src.Pages[i]);
                        }
                        // The save runs inside the using block, while src is still open.
                        dst.Save(Path.Combine(dstDir, name + ".pptx"), SaveFormat.Pptx);
                    }
                }
            }
            catch (Exception ex)
            {
                // The error text goes only to the console; the window learns of the failure
                // through the failed callback alone.
                Console.WriteLine(ex.Message);
                window.CallBackUIConvertFailed(info.seq);
                return;
            }
            window.CallBackUIConvertFinsh(info.seq);
        }
    }
}
