/*
 * Holds a title plus window size, slide size and a starting point as doubles. Each value sits in a
 * public field and is also exposed by a property that reads and writes that same field, so setting
 * either one changes both.
 */
namespace Zalverex.JalteVio.Common
{
    public class pptData
    {
        public string _Title;

        //窗口宽
        public double _Width;

        //窗口高
        public double _Height;

        //PPT 宽
        public double _PPTWidth;

        //PPT 高
        public double _PPTHeight;

        //左起X
        public double _PointX;

        //左起Y
        public double _PointY;
        /// <summary>
        /// The properties add no checks and raise no change notifications, so WPF bindings are not
        /// told when a value changes.
        /// </summary>
        public string Title
        {
            get { return _Title; }
            set { _Title = value; }
        }
        public double Width
        {
            get { return _Width; }
            set { _Width = value; }
        }
        public double Height
        {
            get { return _Height; }
            set { _Height = value; }
        }
        public double PPTWidth
        {
            get { return _PPTWidth; }
            set { _PPTWidth = value; }
        }
        public double PPTHeight
        {
            get { return _PPTHeight; }
            set { _PPTHeight = value; }
        }
        public double PointX
        {
            get { return _PointX; }
            set { _PointX = value; }
        }
        public double PointY
        {
            get { return _PointY; }
            set { _PointY = value; }
        }
    }
}
