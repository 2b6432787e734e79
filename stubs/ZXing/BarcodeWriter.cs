// Stand-in for ZXing.Net's Unity binding: a BarcodeWriter whose Write gives Color32[] pixels,
// on top of ZXing.Net's BarcodeWriter<T> (served by NuGet) that does the encoding.
using UnityEngine;
using ZXing.Common;
using ZXing.Rendering;

namespace ZXing
{
    public class BarcodeWriter : BarcodeWriter<Color32[]>
    {
        public BarcodeWriter() { Renderer = new Color32Renderer(); }
    }

    /// <summary>Black modules and white space, row by row from the bottom as Unity's textures lie.</summary>
    public class Color32Renderer : IBarcodeRenderer<Color32[]>
    {
        public Color32[] Render(BitMatrix matrix, BarcodeFormat format, string content) => Render(matrix, format, content, null);

        public Color32[] Render(BitMatrix matrix, BarcodeFormat format, string content, EncodingOptions options)
        {
            var pixels = new Color32[matrix.Width * matrix.Height];
            Color32 black = new Color32(0, 0, 0, 255), white = new Color32(255, 255, 255, 255);
            for (int y = 0; y < matrix.Height; y++)
                for (int x = 0; x < matrix.Width; x++)
                    pixels[(matrix.Height - 1 - y) * matrix.Width + x] = matrix[x, y] ? black : white;
            return pixels;
        }
    }
}
