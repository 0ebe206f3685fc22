// Stand-in for Aspose.PDF (not served here), with only the members ObnoDor calls.
// Pages are read and copied with PdfPig and rendered with PDFtoImage. No served package writes
// PowerPoint files, so Save writes the pages the document holds as PDF under the name it is given.
namespace Aspose.Pdf
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using UglyToad.PdfPig;
    using UglyToad.PdfPig.Writer;

    /// <summary>
    /// This stub declares only Pptx; Aspose's SaveFormat has many more members.
    /// </summary>
    public enum SaveFormat
    {
        Pptx
    }

    public class Document : IDisposable
    {
        internal byte[] data;
        internal PdfDocument pdf;

        public PageCollection Pages { get; } = new PageCollection();

        public Document()
        {
        }

        public Document(string filename)
        {
            data = File.ReadAllBytes(filename);
            pdf = PdfDocument.Open(data);
            for (int i = 1; i <= pdf.NumberOfPages; i++)
            {
                Pages.Add(new Page(this, i));
            }
        }

        public void Save(string outputFileName, SaveFormat format)
        {
            PdfDocumentBuilder builder = new PdfDocumentBuilder();
            foreach (Page page in Pages)
            {
                builder.AddPage(page.owner.pdf, page.number);
            }
            File.WriteAllBytes(outputFileName, builder.Build());
        }

        public void Dispose()
        {
            pdf?.Dispose();
        }
    }

    public class Page
    {
        internal Document owner;
        internal int number;

        internal Page(Document owner, int number)
        {
            this.owner = owner;
            this.number = number;
        }
    }

    /// Pages are numbered from 1.
    public class PageCollection : IEnumerable<Page>
    {
        private List<Page> pages = new List<Page>();

        public Page this[int index] => pages[index - 1];

        public void Add(Page page)
        {
            pages.Add(page);
        }

        public IEnumerator<Page> GetEnumerator() => pages.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => pages.GetEnumerator();
    }
}

namespace Aspose.Pdf.Devices
{
    using PDFtoImage;
    using System.IO;

    public class Resolution
    {
        internal int dpi;

        public Resolution(int value)
        {
            dpi = value;
        }
    }

    public class PngDevice
    {
        private Resolution resolution;

        public PngDevice(Resolution resolution)
        {
            this.resolution = resolution;
        }

        public void Process(Page page, Stream output)
        {
            Conversion.SavePng(output, page.owner.data, page.number - 1, null, new RenderOptions(Dpi: resolution.dpi));
        }
    }
}
