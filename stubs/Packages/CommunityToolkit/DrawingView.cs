// Stand-in for CommunityToolkit.Maui's DrawingView (signature pad), written from its caller (Foto.xaml.cs).
// There is no touch screen here: the host stand-in draws a line with AddLine. GetImageStream draws the lines
// into a real PNG of the size asked for (lines scaled to fit), on the view's background colour.
using System.Collections.ObjectModel;
using System.IO.Compression;
using Microsoft.Maui.Graphics;

namespace CommunityToolkit.Maui.Core
{
    /// <summary>
    /// This interface carries only points, width and colour; the toolkit's IDrawingLine also has
    /// members such as Granularity and ShouldSmoothPathWhenDrawn, which this stub leaves out.
    /// </summary>
    public interface IDrawingLine
    {
        ObservableCollection<PointF> Points { get; }
        float LineWidth { get; set; }
        Color LineColor { get; set; }
    }

    public class DrawingLineCompletedEventArgs : EventArgs
    {
        public DrawingLineCompletedEventArgs(IDrawingLine line) => LastDrawingLine = line;
        public IDrawingLine LastDrawingLine { get; }
    }
}

namespace CommunityToolkit.Maui.Views
{
    using CommunityToolkit.Maui.Core;

    public class DrawingLine : IDrawingLine
    {
        public ObservableCollection<PointF> Points { get; } = new();
        public float LineWidth { get; set; } = 5;
        public Color LineColor { get; set; } = Colors.Black;
    }

    public class DrawingView : View
    {
        public ObservableCollection<IDrawingLine> Lines { get; } = new();
        public bool IsMultiLineModeEnabled { get; set; }
        public float LineWidth { get; set; } = 5;
        public Color LineColor { get; set; } = Colors.Black;

        public event EventHandler<DrawingLineCompletedEventArgs> DrawingLineCompleted;

        /// <summary>What a finger would do: ends a stroke through the given points.</summary>
        public void AddLine(params PointF[] points)
        {
            var line = new DrawingLine { LineWidth = LineWidth, LineColor = LineColor };
            foreach (var p in points) line.Points.Add(p);
            if (!IsMultiLineModeEnabled) Lines.Clear();
            Lines.Add(line);
            DrawingLineCompleted?.Invoke(this, new DrawingLineCompletedEventArgs(line));
        }

        public Task<Stream> GetImageStream(double desiredWidth, double desiredHeight)
        {
            int w = Math.Max(1, (int)desiredWidth), h = Math.Max(1, (int)desiredHeight);
            var bg = BackgroundColor ?? Colors.White;
            var px = new byte[w * h * 3];
            for (int i = 0; i < w * h; i++) SetPixel(px, i, bg);

            var pts = Lines.SelectMany(l => l.Points).ToList();
            if (pts.Count > 0)
            {
                float minX = pts.Min(p => p.X), minY = pts.Min(p => p.Y);
                float spanX = Math.Max(1, pts.Max(p => p.X) - minX), spanY = Math.Max(1, pts.Max(p => p.Y) - minY);
                float scale = Math.Min((w - 10) / spanX, (h - 10) / spanY);
                foreach (var line in Lines)
                {
                    var lp = line.Points.Select(p => new PointF(5 + (p.X - minX) * scale, 5 + (p.Y - minY) * scale)).ToList();
                    if (lp.Count == 1) lp.Add(lp[0]);
                    // Each line is drawn as straight segments stamped with round dots, with no
                    // smoothing or anti-aliasing, unlike the toolkit, which can smooth a line's
                    // path when it is drawn.
                    for (int i = 1; i < lp.Count; i++) DrawSegment(px, w, h, lp[i - 1], lp[i], Math.Max(1, line.LineWidth), line.LineColor);
                }
            }
            return Task.FromResult<Stream>(new MemoryStream(EncodePng(px, w, h)));
        }

        static void SetPixel(byte[] px, int i, Color c)
        {
            // Only red, green and blue are stored, so a colour's alpha is dropped: a
            // half-transparent line or background comes out opaque here, whereas the toolkit draws
            // with the colour's transparency.
            px[i * 3] = (byte)(c.Red * 255); px[i * 3 + 1] = (byte)(c.Green * 255); px[i * 3 + 2] = (byte)(c.Blue * 255);
        }

        static void DrawSegment(byte[] px, int w, int h, PointF a, PointF b, float width, Color c)
        {
            int steps = (int)Math.Max(1, Math.Ceiling(Math.Max(Math.Abs(b.X - a.X), Math.Abs(b.Y - a.Y))));
            int r = (int)Math.Ceiling(width / 2);
            for (int s = 0; s <= steps; s++)
            {
                float x = a.X + (b.X - a.X) * s / steps, y = a.Y + (b.Y - a.Y) * s / steps;
                for (int dy = -r; dy <= r; dy++)
                    for (int dx = -r; dx <= r; dx++)
                    {
                        int xx = (int)x + dx, yy = (int)y + dy;
                        if (xx >= 0 && yy >= 0 && xx < w && yy < h && dx * dx + dy * dy <= r * r) SetPixel(px, yy * w + xx, c);
                    }
            }
        }

        static byte[] EncodePng(byte[] rgb, int w, int h)
        {
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
                for (int y = 0; y < h; y++) { z.WriteByte(0); z.Write(rgb, y * w * 3, w * 3); }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var ihdr = new byte[13];
            BigEndian(ihdr, 0, (uint)w); BigEndian(ihdr, 4, (uint)h);
            ihdr[8] = 8; ihdr[9] = 2; // 8 bits, RGB
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[4];
            BigEndian(head, 0, (uint)data.Length); s.Write(head);
            var body = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            s.Write(body);
            BigEndian(head, 0, Crc32(body)); s.Write(head);
        }

        static void BigEndian(byte[] b, int o, uint v)
        {
            b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v;
        }

        static uint Crc32(byte[] data)
        {
            uint crc = 0xFFFFFFFF;
            foreach (var d in data)
            {
                crc ^= d;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            return ~crc;
        }
    }
}
