// Stand-in for the PaddleOCRSharp result types: a recognition result is a list of text blocks,
// each with its text and the corner points of its box in image pixels.
using System.Collections.Generic;
using System.Drawing;

namespace PaddleOCRSharp
{
    public class OcrResultParam
    {
        public List<OcrBlockParam> TextBlocks { get; set; } = new List<OcrBlockParam>();
    }

    public class OcrBlockParam
    {
        public string Text { get; set; }

        public List<PointF> BoxPoints { get; set; } = new List<PointF>();
    }
}
