// Stand-in for the PaddleOCR runner that 007's PaddleOCRRunHelper starts as
// PaddleOCRRunner.exe "image" "language" "output picture". It recognises the image with RapidOcrNet
// (PaddleOCR PP-OCRv5 models as ONNX, the package's Latin-script set, whatever language is asked),
// prints {"TextBlocks":[{"Text":...,"BoxPoints":[{"X":..,"Y":..} x4]}]} as UTF-8, and writes the
// image with the boxes drawn in red to the output picture. An image it cannot read prints nothing
// and ends with exit code 1.
using RapidOcrNet;
using SkiaSharp;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace StandIns
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            using SKBitmap bitmap = args.Length > 0 && File.Exists(args[0]) ? SKBitmap.Decode(args[0]) : null;
            if (bitmap == null)
            {
                Console.Error.WriteLine("Usage: PaddleOCRRunner \"image\" \"language\" \"output picture\"; no image read.");
                return 1;
            }
            string picture = args.Length > 2 ? Path.GetFullPath(args[2]) : null;
            // The package's models are read from models/v5 under the current folder: the program's own.
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            using var ocr = new RapidOcr();
            ocr.InitModels();
            OcrResult result = ocr.Detect(bitmap, RapidOcrOptions.Default);
            var output = new
            {
                TextBlocks = result.TextBlocks.Select(b => new { b.Text, BoxPoints = b.BoxPoints.Select(p => new { p.X, p.Y }) })
            };
            Console.OutputEncoding = new UTF8Encoding(false);
            Console.WriteLine(JsonSerializer.Serialize(output));
            if (picture != null)
            {
                using (var canvas = new SKCanvas(bitmap))
                using (var paint = new SKPaint { Color = SKColors.Red, IsStroke = true, StrokeWidth = 2 })
                {
                    foreach (TextBlock block in result.TextBlocks)
                    {
                        SKPointI[] p = block.BoxPoints;
                        for (int i = 0; i < p.Length; i++)
                        {
                            canvas.DrawLine(p[i], p[(i + 1) % p.Length], paint);
                        }
                    }
                }
                using FileStream file = File.Create(picture);
                bitmap.Encode(file, SKEncodedImageFormat.Png, 100);
            }
            return 0;
        }
    }
}
