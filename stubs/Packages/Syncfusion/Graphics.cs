// Stand-in for the Syncfusion PDF library (Syncfusion.Pdf.Graphics and Syncfusion.Drawing), which no
// package registry here serves. It hands every call on to PDFsharp 6.2.4 (XGraphics, XFont, XBrush,
// XPen, XImage) and was written from its callers (src/ShareContent.cs and src/ConsClienteVis.cs):
// only the types and members they use, with the argument types they pass.

using PdfSharp.Drawing;
using PdfSharp.Fonts;
using Syncfusion.Pdf;
using PointF = Syncfusion.Drawing.PointF;
using XPdfPage = PdfSharp.Pdf.PdfPage;

namespace Syncfusion.Drawing
{
    /// <summary>A point in page units (points, 1/72 inch).</summary>
    public struct PointF
    {
        public PointF(float x, float y) { X = x; Y = y; }

        public float X { get; set; }
        public float Y { get; set; }
    }

    /// <summary>A width and height in page units (points).</summary>
    public struct SizeF
    {
        public SizeF(float width, float height) { Width = width; Height = height; }

        public float Width { get; set; }
        public float Height { get; set; }
    }
}

namespace Syncfusion.Pdf.Graphics
{
    /// <summary>Draws on one page through a PDFsharp XGraphics. Coordinates are in points from the
    /// top-left corner inside the page margins; a text point is the top-left of its first line. A page made
    /// while the library is unlicensed (always, here) carries the licence stand-in's notice in its bottom margin.</summary>
    public class PdfGraphics
    {
        private readonly XPdfPage _pagina;
        private XGraphics _gfx;

        internal PdfGraphics(XPdfPage pagina, float margem)
        {
            _pagina = pagina;
            _gfx = XGraphics.FromPdfPage(pagina);
            if (!Syncfusion.Licensing.SyncfusionLicenseProvider.Licenciado)   // the notice, in the page's bottom margin
                _gfx.DrawString(Syncfusion.Licensing.SyncfusionLicenseProvider.Aviso, new PdfStandardFont(PdfFontFamily.Helvetica, 6).XFont, XBrushes.Black,
                    new XRect(0, pagina.Height.Point - 14, pagina.Width.Point, 14), XStringFormats.Center);
            _gfx.TranslateTransform(margem, margem);
        }

        private XGraphics Gfx => _gfx ?? throw new PdfException("A página já foi gravada ou fechada.");

        public void DrawString(string s, PdfFont font, PdfBrush brush, PointF point)
        {
            DrawString(s, font, brush, point, null);
        }

        /// <summary>Left: the text starts at the point; Center: it is centred on it; Right: it ends at it.
        /// Each line break starts a new line one font height lower.</summary>
        public void DrawString(string s, PdfFont font, PdfBrush brush, PointF point, PdfStringFormat format)
        {
            if (string.IsNullOrEmpty(s)) return;
            var fmt = new XStringFormat
            {
                Alignment = (format?.Alignment ?? PdfTextAlignment.Left) switch
                {
                    PdfTextAlignment.Center => XStringAlignment.Center,
                    PdfTextAlignment.Right => XStringAlignment.Far,
                    _ => XStringAlignment.Near,
                },
                LineAlignment = XLineAlignment.Near,
            };
            double y = point.Y;
            double altura = font.XFont.GetHeight();
            foreach (string linha in s.Replace("\r\n", "\n").Split('\n'))
            {
                if (linha.Length > 0)
                    Gfx.DrawString(linha, font.XFont, brush.XBrush, new XRect(point.X, y, 0, 0), fmt);
                y += altura;
            }
        }

        public void DrawImage(PdfBitmap image, float x, float y, float width, float height)
        {
            try
            {
                Gfx.DrawImage(image.XImage, x, y, width, height);
            }
            catch (Exception ex) when (ex is not PdfException)
            {
                throw new PdfException("Imagem inválida para o PDF: " + ex.Message, ex);
            }
        }

        public void DrawLine(PdfPen pen, PointF point1, PointF point2)
        {
            Gfx.DrawLine(pen.XPen, point1.X, point1.Y, point2.X, point2.Y);
        }

        public void DrawRectangle(PdfBrush brush, float x, float y, float width, float height)
        {
            Gfx.DrawRectangle(brush.XBrush, x, y, width, height);
        }

        /// <summary>For PdfTextWebLink: the text in black and a link annotation over the box it fills.</summary>
        internal void DrawWebLink(string texto, PdfFont font, PointF point, string url)
        {
            DrawString(texto, font, PdfBrushes.Black, point);
            if (string.IsNullOrEmpty(texto) || string.IsNullOrEmpty(url)) return;
            XSize tamanho = Gfx.MeasureString(texto, font.XFont);
            XRect caixa = Gfx.Transformer.WorldToDefaultPage(new XRect(point.X, point.Y, tamanho.Width, font.XFont.GetHeight()));
            _pagina.AddWebLink(new PdfSharp.Pdf.PdfRectangle(caixa), url);
        }

        /// <summary>Ends the drawing so PDFsharp writes the page's content; called before Save and Close.</summary>
        internal void Fechar()
        {
            _gfx?.Dispose();
            _gfx = null;
        }
    }

    public class PdfStringFormat
    {
        public PdfTextAlignment Alignment { get; set; }
    }

    public enum PdfTextAlignment { Left, Center, Right }

    public enum PdfFontFamily { Helvetica }

    public enum PdfFontStyle { Regular, Bold }

    public abstract class PdfFont
    {
        static PdfFont()
        {
            // PDFsharp 6 finds no fonts on Linux by itself: it needs a resolver, set once before any font.
            GlobalFontSettings.FontResolver ??= new FontesDoSistema();
        }

        internal XFont XFont { get; private protected set; }
    }

    public class PdfStandardFont : PdfFont
    {
        public PdfStandardFont(PdfFontFamily fontFamily, float size) : this(fontFamily, size, PdfFontStyle.Regular) { }

        public PdfStandardFont(PdfFontFamily fontFamily, float size, PdfFontStyle style)
        {
            XFont = new XFont(fontFamily.ToString(), size, style == PdfFontStyle.Bold ? XFontStyleEx.Bold : XFontStyleEx.Regular);
        }
    }

    /// <summary>Gives PDFsharp the font files for the standard fonts the callers name (Helvetica,
    /// regular and bold) from the machine: DejaVu Sans (Debian package fonts-dejavu-core).</summary>
    internal class FontesDoSistema : IFontResolver
    {
        private static readonly Dictionary<string, string> Arquivos = new Dictionary<string, string>
        {
            ["Helvetica"] = "DejaVuSans.ttf",
            ["Helvetica-Bold"] = "DejaVuSans-Bold.ttf",
        };

        public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
        {
            if (!string.Equals(familyName, "Helvetica", StringComparison.OrdinalIgnoreCase)) return null;
            return new FontResolverInfo(bold ? "Helvetica-Bold" : "Helvetica");
        }

        public byte[] GetFont(string faceName)
        {
            string arquivo = Arquivos[faceName];
            string caminho = Directory.Exists("/usr/share/fonts")
                ? Directory.EnumerateFiles("/usr/share/fonts", arquivo, SearchOption.AllDirectories).FirstOrDefault()
                : null;
            if (caminho == null)
                throw new PdfException($"Fonte {arquivo} não encontrada em /usr/share/fonts (pacote fonts-dejavu-core).");
            return File.ReadAllBytes(caminho);
        }
    }

    public abstract class PdfBrush
    {
        internal abstract XBrush XBrush { get; }
    }

    public class PdfSolidBrush : PdfBrush
    {
        public PdfSolidBrush(PdfColor color) : this(color.Cor) { }

        internal PdfSolidBrush(XColor cor) { Cor = cor; }

        internal XColor Cor { get; }

        internal override XBrush XBrush => new XSolidBrush(Cor);
    }

    public static class PdfBrushes
    {
        public static PdfBrush Black { get; } = new PdfSolidBrush(XColors.Black);
        public static PdfBrush DarkRed { get; } = new PdfSolidBrush(XColors.DarkRed);
        public static PdfBrush LightYellow { get; } = new PdfSolidBrush(XColors.LightYellow);
        public static PdfBrush Red { get; } = new PdfSolidBrush(XColors.Red);
    }

    public struct PdfColor
    {
        public PdfColor(int red, int green, int blue) { Cor = XColor.FromArgb(red, green, blue); }

        internal XColor Cor { get; }
    }

    /// <summary>A line one point wide in the brush's colour.</summary>
    public class PdfPen
    {
        public PdfPen(PdfSolidBrush brush) { XPen = new XPen(brush.Cor, 1); }

        internal XPen XPen { get; }
    }

    /// <summary>An image (JPEG, PNG, BMP: what PDFsharp reads) from a stream. The whole stream is read
    /// from its start: the callers write the bytes into a MemoryStream and pass it without rewinding.</summary>
    public class PdfBitmap
    {
        public PdfBitmap(Stream stream)
        {
            try
            {
                var copia = new MemoryStream();
                if (stream.CanSeek) stream.Position = 0;
                stream.CopyTo(copia);
                copia.Position = 0;
                XImage = XImage.FromStream(copia);
            }
            catch (Exception ex)
            {
                throw new PdfException("Imagem inválida para o PDF: " + ex.Message, ex);
            }
        }

        internal XImage XImage { get; }
    }
}
