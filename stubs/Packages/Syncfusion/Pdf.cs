// Stand-in for the Syncfusion PDF library (Syncfusion.Pdf), which no package registry here serves.
// It hands every call on to PDFsharp 6.2.4 and was written from its callers (src/ShareContent.cs and
// src/ConsClienteVis.cs): only the types and members they use, with the argument types they pass.

using Syncfusion.Pdf.Graphics;
using XPdfDocument = PdfSharp.Pdf.PdfDocument;
using XPdfPage = PdfSharp.Pdf.PdfPage;

namespace Syncfusion.Pdf
{
    /// <summary>A PDF document; a PDFsharp document underneath.</summary>
    public class PdfDocument
    {
        private readonly XPdfDocument _pdf = new XPdfDocument();
        private bool _descartado;

        public PdfDocument()
        {
            Pages = new PdfPageCollection(this);
        }

        /// <summary>Size, orientation and margins that each page takes when it is added.</summary>
        public PdfPageSettings PageSettings { get; } = new PdfPageSettings();

        public PdfPageCollection Pages { get; }

        public int PageCount => _pdf.PageCount;

        internal XPdfDocument Documento => _pdf;

        /// <summary>Writes the document to the stream; the stream stays open.</summary>
        public void Save(Stream stream)
        {
            Pages.FecharGraficos();
            _pdf.Save(stream, false);
        }

        public void Close() => Close(false);

        /// <summary>Ends the drawing on every page; completely = true also frees the PDFsharp document.
        /// The callers close after saving and may close twice (ShareContent: Close() then Close(true)).</summary>
        public void Close(bool completely)
        {
            Pages.FecharGraficos();
            if (completely && !_descartado)
            {
                _pdf.Dispose();
                _descartado = true;
            }
        }
    }

    public class PdfPageCollection
    {
        private readonly PdfDocument _doc;
        private readonly List<PdfPage> _paginas = new List<PdfPage>();

        internal PdfPageCollection(PdfDocument doc) { _doc = doc; }

        /// <summary>Adds a page with the document's current page settings.</summary>
        public PdfPage Add()
        {
            XPdfPage pagina = _doc.Documento.AddPage();
            PdfPageSettings cfg = _doc.PageSettings;
            pagina.Size = cfg.Size switch
            {
                PdfPageSize.A4 => PdfSharp.PageSize.A4,
                _ => throw new PdfException("Tamanho de página não suportado: " + cfg.Size),
            };
            pagina.Orientation = cfg.Orientation switch
            {
                PdfPageOrientation.Portrait => PdfSharp.PageOrientation.Portrait,
                _ => throw new PdfException("Orientação de página não suportada: " + cfg.Orientation),
            };
            var pdfPage = new PdfPage(pagina, cfg.Margins.All);
            _paginas.Add(pdfPage);
            return pdfPage;
        }

        internal void FecharGraficos()
        {
            foreach (PdfPage p in _paginas) p.Graphics.Fechar();
        }
    }

    public class PdfPage
    {
        private readonly XPdfPage _pagina;
        private readonly float _margem;

        internal PdfPage(XPdfPage pagina, float margem)
        {
            _pagina = pagina;
            _margem = margem;
            Graphics = new PdfGraphics(pagina, margem);
        }

        /// <summary>The drawing area inside the margins, in points.</summary>
        public Syncfusion.Drawing.SizeF GetClientSize() =>
            new Syncfusion.Drawing.SizeF((float)_pagina.Width.Point - 2 * _margem, (float)_pagina.Height.Point - 2 * _margem);

        /// <summary>The page's drawing surface. Its origin is the top-left corner inside the margins.</summary>
        public PdfGraphics Graphics { get; }
    }

    public class PdfPageSettings
    {
        public PdfPageSize Size { get; set; } = PdfPageSize.A4;
        public PdfPageOrientation Orientation { get; set; } = PdfPageOrientation.Portrait;
        public PdfMargins Margins { get; } = new PdfMargins();
    }

    public class PdfMargins
    {
        /// <summary>The same margin, in points, on all four sides (the callers set only this).</summary>
        public float All { get; set; }
    }

    public enum PdfPageSize { A4 }

    public enum PdfPageOrientation { Portrait }

    /// <summary>Thrown for what cannot go into the PDF, such as image bytes that are no image.</summary>
    public class PdfException : Exception
    {
        public PdfException(string message) : base(message) { }
        public PdfException(string message, Exception inner) : base(message, inner) { }
    }
}

namespace Syncfusion.Pdf.Interactive
{
    /// <summary>Text drawn on the page that is also a link to a web address.</summary>
    public class PdfTextWebLink
    {
        public string Url { get; set; }
        public string Text { get; set; }
        public PdfFont Font { get; set; }

        /// <summary>Draws Text with Font in black at the point (its top-left) and puts a link to Url over it.</summary>
        public void DrawTextWebLink(PdfGraphics graphics, Syncfusion.Drawing.PointF location)
        {
            graphics.DrawWebLink(Text, Font, location, Url);
        }
    }
}
