// Stand-in for SignaturePad.Forms (a touch control): the view keeps the strokes drawn on it (the
// phone's `sign` command draws one) and renders them as a real PNG, black on white.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SignaturePad.Forms
{
    public enum SignatureImageFormat { Png }

    public class SignaturePadView : View
    {
        public List<Point[]> Trazos { get; } = new List<Point[]>();

        public void Clear() => Trazos.Clear();

        public Task<Stream> GetImageStreamAsync(SignatureImageFormat format)
        {
            if (Trazos.Count == 0) return Task.FromResult<Stream>(null);
            var puntos = Trazos.SelectMany(t => t).ToList();
            // The image always starts at (0,0), with empty margin up to the strokes, and strokes
            // are one pixel wide. The real view crops the image to the signature by default and
            // draws with its stroke width.
            int ancho = (int)puntos.Max(p => p.X) + 2, alto = (int)puntos.Max(p => p.Y) + 2;
            var pixeles = new byte[alto, ancho];
            for (int y = 0; y < alto; y++) for (int x = 0; x < ancho; x++) pixeles[y, x] = 255;
            foreach (var trazo in Trazos)
                for (int i = 0; i < trazo.Length; i++)
                    Linea(pixeles, trazo[Math.Max(i - 1, 0)], trazo[i]);
            return Task.FromResult<Stream>(new MemoryStream(Png(pixeles, ancho, alto)));
        }

        static void Linea(byte[,] pixeles, Point a, Point b)
        {
            int pasos = (int)Math.Max(Math.Abs(b.X - a.X), Math.Abs(b.Y - a.Y));
            for (int i = 0; i <= pasos; i++)
            {
                double t = pasos == 0 ? 0 : (double)i / pasos;
                pixeles[(int)Math.Round(a.Y + (b.Y - a.Y) * t), (int)Math.Round(a.X + (b.X - a.X) * t)] = 0;
            }
        }

        static byte[] Png(byte[,] pixeles, int ancho, int alto)
        {
            var datos = new MemoryStream();
            using (var z = new ZLibStream(datos, CompressionLevel.Optimal, true))
                for (int y = 0; y < alto; y++)
                {
                    z.WriteByte(0);
                    for (int x = 0; x < ancho; x++) z.WriteByte(pixeles[y, x]);
                }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var cabecera = new List<byte>();
            cabecera.AddRange(BigEndian(ancho)); cabecera.AddRange(BigEndian(alto));
            cabecera.AddRange(new byte[] { 8, 0, 0, 0, 0 }); // 8-bit grayscale
            Bloque(png, "IHDR", cabecera.ToArray());
            Bloque(png, "IDAT", datos.ToArray());
            Bloque(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static byte[] BigEndian(int n) => new[] { (byte)(n >> 24), (byte)(n >> 16), (byte)(n >> 8), (byte)n };

        static void Bloque(Stream png, string tipo, byte[] datos)
        {
            var cuerpo = System.Text.Encoding.ASCII.GetBytes(tipo).Concat(datos).ToArray();
            png.Write(BigEndian(datos.Length));
            png.Write(cuerpo);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in cuerpo)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            png.Write(BigEndian((int)~crc));
        }
    }
}
