/*
 * Shows text regions on a WPF canvas over a captured image and lets the user select them by
 * dragging a rectangle. Each region arrives as corner points plus its text. AddTextBoxList, or
 * BeginAddTextRect followed by AddTextBox calls and then EndAddTextRect, fills the selection list
 * and a list of padded outlines. EndAddTextRect then lays a grey mask over the canvas, with holes
 * at the padded outlines. The three mouse handlers, which the owner attaches to the canvas, draw a
 * dashed drag rectangle and add or remove a translucent blue polygon for each region the rectangle
 * touches. A region counts as selected while its TextElement holds that polygon, which is the
 * state that GetSelectionText, HasSelectionText, IsAllSelected, SelectAll and Reset read or
 * change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;

namespace Zalverex.QCamera.Main.Controls
{
    // PPT/Document截图时的TextRect
    public class CanvasTextSelectionHelper
    {
        /// <summary>
        /// One text region: its string, its closed outline used for hit testing and overlap tests,
        /// and the highlight polygon that exists only while the region is selected (null
        /// otherwise).
        /// </summary>
        public class TextSelection
        {
            public string Text { get; set; } = "";
            public PathGeometry TextPath { get; set; }
            public Polygon TextElement { get; set; }
        }

        /// <summary>
        /// This list, _textBlockList and _textBlockBoundingList each get exactly one entry per
        /// accepted AddTextBox call, so the same index refers to the same region in all three.
        /// </summary>
        public List<TextSelection> _textSelectionList = new List<TextSelection>();
        /// <summary>
        /// Each region's first four corners pushed 5 units outward; these padded outlines become
        /// the holes cut into the grey mask by EndAddTextRect.
        /// </summary>
        public List<PointCollection> _textBlockBoundingList = new List<PointCollection>();
        /// <summary>
        /// The corner collections exactly as passed to AddTextBox.
        /// </summary>
        public List<PointCollection> _textBlockList = new List<PointCollection>();
        /// <summary>
        /// Mask paths created by AddHollowPolygon, remembered so Reset can take them off the
        /// canvas.
        /// </summary>
        List<Path> _allPaths = new List<Path>();
        /// <summary>
        /// Lower bound for drag width and height; at 0.0 a click without movement gives a zero-size
        /// rectangle, which the mouse handlers treat as clearing the selection.
        /// </summary>
        const double MIN_SIZE = 0.0;

        private Window owner;
        private Viewbox viewbox;
        private Canvas canvas;
        private Point _startPoint;
        /// <summary>
        /// The dashed drag rectangle, created on mouse down and removed and set to null on mouse
        /// up.
        /// </summary>
        private Rectangle _currentElement;

        public CanvasTextSelectionHelper(Window anOwner, Viewbox aViewbox, Canvas aCanvas)
        {
            owner = anOwner;
            viewbox = aViewbox;
            canvas = aCanvas;
        }

        /// <summary>
        /// Removes every highlight polygon and every recorded mask path from the canvas and empties
        /// the selection list; the padded and raw point lists are emptied by BeginAddTextRect
        /// instead.
        /// </summary>
        public void Reset()
        {
            foreach (TextSelection textSelection in _textSelectionList)
            {
                if (textSelection.TextElement != null && canvas.Children.Contains(textSelection.TextElement))
                {
                    canvas.Children.Remove(textSelection.TextElement);
                }
            }
            _textSelectionList.Clear();

            foreach (Path path in _allPaths)
            {
                if (canvas.Children.Contains(path))
                {
                    canvas.Children.Remove(path);
                }
            }
        }

        /// <summary>
        /// Joins the text of selected regions in the order they were added, each followed by CRLF,
        /// so a non-empty result always ends with a line break; with nothing selected the result is
        /// "".
        /// </summary>
        public string GetSelectionText()
        {
            string strTextRet = "";
            foreach (var textSelection in _textSelectionList)
            {
                if (textSelection != null && textSelection.TextElement != null)
                {
                    strTextRet += textSelection.Text + "\r\n";
                }
            }
            return strTextRet;
        }

        /// <summary>
        /// Stops at the first region that has a highlight polygon; an empty list gives false.
        /// </summary>
        public bool HasSelectionText()
        {
            bool bHasSelection = false;
            foreach (var textSelection in _textSelectionList)
            {
                if (textSelection.TextElement != null)
                {
                    bHasSelection = true;
                    break;
                }
            }
            return bHasSelection;
        }

        /// <summary>
        /// True only if every region has a highlight that is still a child of the canvas; an
        /// unselected region or a polygon removed elsewhere gives false, while an empty list gives
        /// true because the loop never runs.
        /// </summary>
        public bool IsAllSelected()
        {
            bool bAllSelected = true;
            foreach (var textSelection in _textSelectionList)
            {
                if (textSelection.TextElement != null)
                {
                    if (!canvas.Children.Contains(textSelection.TextElement))
                    {
                        bAllSelected = false;
                        break;
                    }
                }
                else
                {
                    bAllSelected = false;
                    break;
                }
            }
            return bAllSelected;
        }

        /// <summary>
        /// Creates highlights only for regions that have none, so calling it twice adds no
        /// duplicate polygons; the colour matches the one used while dragging (alpha 100 of 255).
        /// </summary>
        public void SelectAll()
        {
            foreach (var textSelection in _textSelectionList)
            {
                if (textSelection.TextElement == null)
                {
                    Polygon polygon = new Polygon
                    {
                        Points = GetVerticesFromPathGeometry(textSelection.TextPath),
                        Stroke = new SolidColorBrush(Color.FromArgb(100, 178, 214, 242)),
                        StrokeThickness = 1,
                        Fill = new SolidColorBrush(Color.FromArgb(100, 178, 214, 242))
                    };
                    canvas.Children.Add(polygon);
                    textSelection.TextElement = polygon;
                }
            }
        }

        /// <summary>
        /// Pairs boxes with strings by index: boxes past the end of strTextList get empty text and
        /// surplus strings are ignored, e.g. 3 boxes and 2 strings give the third box "".
        /// EndAddTextRect runs at the end and uses the canvas's laid-out size, so the canvas should
        /// be measured before this is called.
        /// </summary>
        public void AddTextBoxList(List<PointCollection> textBoxList, List<string> strTextList)
        {
            BeginAddTextRect();
            int nIndex = 0;
            foreach (PointCollection item in textBoxList)
            {
                if (nIndex < strTextList.Count)
                {
                    AddTextBox(item, strTextList[nIndex]);
                }
                else
                {
                    AddTextBox(item, "");
                }
                nIndex++;
            }
            EndAddTextRect();
        }

        /// <summary>
        /// Begins a new batch and must come before the AddTextBox calls so indices stay aligned;
        /// canvas elements from an earlier batch remain until Reset is called.
        /// </summary>
        public void BeginAddTextRect()
        {
            _textSelectionList.Clear();
            _textBlockBoundingList.Clear();
            _textBlockList.Clear();
        }

        /// <summary>
        /// Copies System.Drawing points into WPF points one by one, then hands them to the
        /// PointCollection overload.
        /// </summary>
        public void AddTextBox(List<System.Drawing.PointF> textPointList, string strText)
        {
            PointCollection pointCollection = new PointCollection();
            foreach (System.Drawing.PointF point in textPointList)
            {
                pointCollection.Add(new System.Windows.Point
                {
                    X = point.X,
                    Y = point.Y
                });
            }
            AddTextBox(pointCollection, strText);
        }

        public void AddTextBox(PointCollection textPointColl, string strText)
        {
            // A region with fewer than four corners is dropped completely: none of the three lists
            // gets an entry, which keeps their indices aligned.
            if (textPointColl.Count < 4)
            {
                return;
            }

            TextSelection txtSelection = new TextSelection();
            PathGeometry textGeometry = new PathGeometry();
            // Closed outline through all points in the order given; GetVerticesFromPathGeometry
            // later reads these same points back to build the highlight.
            PathFigure figure = new PathFigure() { StartPoint = textPointColl[0], IsClosed = true };
            for (int i = 1; i < textPointColl.Count; i++)
            {
                figure.Segments.Add(new LineSegment(textPointColl[i], true));
            }
            textGeometry.Figures.Add(figure);

            txtSelection.TextPath = textGeometry;
            txtSelection.TextElement = null;
            txtSelection.Text = strText;
            _textSelectionList.Add(txtSelection);
            _textBlockList.Add(textPointColl);

            // Moves corner 0 up-left, 1 up-right, 2 down-right and 3 down-left by 5 units, which
            // enlarges the box when corners run clockwise from top-left. Example:
            // (10,20),(50,20),(50,30),(10,30) becomes (5,15),(55,15),(55,35),(5,35). Points after
            // index 3 are not copied, so only the first four shape the padded outline.
            PointCollection pointCollection = new PointCollection();
            for (int i = 0; i < textPointColl.Count; i++)
            {
                if (i == 0)
                {
                    pointCollection.Add(new Point
                    {
                        X = textPointColl[0].X - 5,
                        Y = textPointColl[0].Y - 5
                    });
                }
                else if (i == 1)
                {
                    pointCollection.Add(new Point
                    {
                        X = textPointColl[1].X + 5,
                        Y = textPointColl[1].Y - 5,
                    });
                }
                else if (i == 2)
                {
                    pointCollection.Add(new Point
                    {
                        X = textPointColl[2].X + 5,
                        Y = textPointColl[2].Y + 5,
                    });
                }
                else if (i == 3)
                {
                    pointCollection.Add(new Point
                    {
                        X = textPointColl[3].X - 5,
                        Y = textPointColl[3].Y + 5
                    });
                }
            }
            _textBlockBoundingList.Add(pointCollection);
        }

        public void EndAddTextRect()
        {
            // The mask rectangle is placed at the canvas origin as seen in viewbox coordinates and
            // sized to the canvas's ActualWidth and ActualHeight.
            Point point = canvas.TransformToAncestor(viewbox).Transform(new Point(0, 0));
            // Grey at alpha 100 of 255 dims everything except the padded regions; zero corner
            // radii keep the mask and the holes sharp-cornered.
            AddHollowPolygon(canvas, new Rect(point.X, point.Y, canvas.ActualWidth, canvas.ActualHeight),
                _textBlockBoundingList, Color.FromArgb(100, 128, 128, 128), new Size(MIN_SIZE, MIN_SIZE), new Size(MIN_SIZE, MIN_SIZE));
        }

        /// <summary>
        /// Stores the drag anchor that the move and up handlers measure from, and shows an I-beam
        /// if the press lands inside a region. Capturing the mouse keeps move and up events coming
        /// to the canvas even when the pointer leaves it.
        /// </summary>
        public void CanvasMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _startPoint = e.GetPosition(canvas);
            if (HitTest(_startPoint))
            {
                this.owner.Cursor = Cursors.IBeam;
            }

            StartNewRectangle();
            // Mark this event as handled, so the ink control doesn't try to capture the touch/stylus
            e.Handled = true;
            canvas.CaptureMouse();
        }

        public void CanvasMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (canvas.IsMouseCaptured)
            {
                canvas.ReleaseMouseCapture();
            }

            // The cursor goes back to an arrow wherever the button is released; the next move
            // without a pressed button sets the hover cursor again.
            this.owner.Cursor = Cursors.Arrow;
            var currentPoint = e.GetPosition(canvas);

            // Removes the dashed rectangle so it is shown only during a drag.
            if (_currentElement != null)
            {
                canvas.Children.Remove(_currentElement);
                _currentElement = null;
            }

            // Same normalised rectangle as in CanvasMouseMove, computed from the final pointer
            // position.
            double x = Math.Min(_startPoint.X, currentPoint.X);
            double y = Math.Min(_startPoint.Y, currentPoint.Y);
            double w = Math.Max(Math.Abs(currentPoint.X - _startPoint.X), MIN_SIZE);
            double h = Math.Max(Math.Abs(currentPoint.Y - _startPoint.Y), MIN_SIZE);
            Rect rcRect = new Rect(x, y, w, h);
            // Zero width or height, e.g. press and release at (40,40) or a purely horizontal drag,
            // deselects every region. Otherwise the highlights built during the moves stay as the
            // selection.
            if (rcRect.Width <= 0 || rcRect.Height <= 0)
            {
                foreach (TextSelection textSelection in _textSelectionList)
                {
                    if (textSelection != null)
                    {
                        canvas.Children.Remove(textSelection.TextElement);
                        textSelection.TextElement = null;
                    }
                }
                return;
            }
            
            e.Handled = true;
        }
        
        public void CanvasMouseMove(object sender, MouseEventArgs e)
        {
            var currentPoint = e.GetPosition(canvas);

            // Mouse Not Down
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                if (HitTest(currentPoint))
                {
                    this.owner.Cursor = Cursors.IBeam;
                }
                else
                {
                    this.owner.Cursor = Cursors.Arrow;
                }
                return;
            }

            // The top-left corner takes the smaller coordinate, so drags in any direction work.
            // Example: start (100,80), current (60,120) gives x=60, y=80, w=40, h=40.
            double x = Math.Min(_startPoint.X, currentPoint.X);
            double y = Math.Min(_startPoint.Y, currentPoint.Y);
            double w = Math.Max(Math.Abs(currentPoint.X - _startPoint.X), MIN_SIZE);
            double h = Math.Max(Math.Abs(currentPoint.Y - _startPoint.Y), MIN_SIZE);
            Rect rcRect = new Rect(x, y, w, h);
            // A degenerate rectangle clears all highlights, so dragging back onto the start row or
            // column deselects everything.
            if (rcRect.Width <= 0 || rcRect.Height <= 0)
            {
                foreach (TextSelection textSelection in _textSelectionList)
                {
                    if (textSelection.TextElement != null)
                    {
                        canvas.Children.Remove(textSelection.TextElement);
                        textSelection.TextElement = null;
                    }
                }
                return;
            }
           
            // Hit Text
            foreach (TextSelection textSelection in _textSelectionList)
            {
                var area = new RectangleGeometry(rcRect);
                // FillContainsWithDetail returns Empty only when the region and the drag rectangle
                // do not overlap at all, so touching a region is enough to select it. Because this
                // runs on every move, shrinking the drag deselects regions it no longer touches.
                if (textSelection.TextPath.FillContainsWithDetail(area) == IntersectionDetail.Empty)
                {
                    if (textSelection.TextElement != null)
                    {
                        canvas.Children.Remove(textSelection.TextElement);
                        textSelection.TextElement = null;
                    }
                }
                else
                {
                    if (textSelection.TextElement == null)
                    {
                        Polygon polygon = new Polygon
                        {
                            Points = GetVerticesFromPathGeometry(textSelection.TextPath),
                            Stroke = new SolidColorBrush(Color.FromArgb(100, 178, 214, 242)),
                            StrokeThickness = 1,
                            Fill = new SolidColorBrush(Color.FromArgb(100, 178, 214, 242))
                        };
                        canvas.Children.Add(polygon);
                        textSelection.TextElement = polygon;
                    }
                }
            }
           
            // Resizes the dashed rectangle after the selection update; UpdateRectangle does
            // nothing when there is no rectangle.
            UpdateRectangle(_currentElement, _startPoint, currentPoint);
            e.Handled = true;
        }

        /// <summary>
        /// Black outline dashed 1 on 1 off with a transparent fill; it gets its position and size
        /// only when UpdateRectangle runs on a move.
        /// </summary>
        private void StartNewRectangle()
        {
            _currentElement = new Rectangle
            {
                Stroke = System.Windows.Media.Brushes.Black,
                StrokeThickness = 1,
                Fill = Brushes.Transparent,
                StrokeDashArray = { 1, 1 }
            };
            canvas.Children.Add(_currentElement);
        }

        /// <summary>
        /// Places the rectangle at the normalised top-left corner with the absolute width and
        /// height, using the same arithmetic as the mouse handlers.
        /// </summary>
        private void UpdateRectangle(Rectangle rect, Point start, Point current)
        {
            if (rect == null)
            {
                return;
            }
                
            double x = Math.Min(start.X, current.X);
            double y = Math.Min(start.Y, current.Y);
            double w = Math.Max(Math.Abs(current.X - start.X), MIN_SIZE);
            double h = Math.Max(Math.Abs(current.Y - start.Y), MIN_SIZE);

            Canvas.SetLeft(rect, x);
            Canvas.SetTop(rect, y);
            rect.Width = w;
            rect.Height = h;
        }

        /// <summary>
        /// Builds a filled rectangle over rcMask with rectangular holes (Exclude removes the union
        /// of the group) and adds it to the canvas with a dark blue outline.
        /// </summary>
        private void AddHollowRect(Canvas canvas, Rect rcMask, List<Rect> rcTextRectList, System.Windows.Media.Color backColor, Size radiusMask, Size radiusRcList)
        {
            var rectMask = new RectangleGeometry(rcMask, radiusMask.Width, radiusMask.Height); // fromRect, Width, Height

            GeometryGroup group = new GeometryGroup();

            foreach (var rcTextRect in rcTextRectList)
            {
                group.Children.Add(new RectangleGeometry(rcTextRect, radiusRcList.Width, radiusRcList.Height));
            }

            var rectOuter = new CombinedGeometry(GeometryCombineMode.Exclude, rectMask, group);
            Path path = new Path()
            {
                Data = rectOuter,
                Fill = new SolidColorBrush(backColor),
                Stroke = Brushes.DarkBlue,
                StrokeThickness = 1
            };
            canvas.Children.Add(path);
        }

        private void AddHollowPolygon(Canvas canvas, Rect rcMask, List<PointCollection> textPointCollList, System.Windows.Media.Color backColor, Size radiusMask, Size radiusRcList)
        {
            // With no regions nothing is drawn, so no grey mask appears and _allPaths gets
            // nothing.
            if (textPointCollList.Count <= 0)
            {
                return;
            }

            var rectMask = new RectangleGeometry(rcMask, radiusMask.Width, radiusMask.Height); // fromRect, Width, Height

            GeometryGroup group = new GeometryGroup();

            // Entries with fewer than four points are skipped; the rest become closed outlines
            // through all their points.
            foreach (var textPointCollList2 in textPointCollList)
            {
                if (textPointCollList2.Count >= 4)
                {
                    PathGeometry pathGeometry = new PathGeometry();
                    PathFigure figure = new PathFigure() { StartPoint = textPointCollList2[0], IsClosed = true };
                    for (int i = 1; i < textPointCollList2.Count; i++)
                    {
                        figure.Segments.Add(new LineSegment(textPointCollList2[i], true));
                    }
                    pathGeometry.Figures.Add(figure);
                    group.Children.Add(pathGeometry);
                }
            }
            // Exclude subtracts the union of all outlines from the mask rectangle, which leaves
            // the grey only outside the padded regions.
            var rectOuter = new CombinedGeometry(GeometryCombineMode.Exclude, rectMask, group);

            Path path = new Path()
            {
                Data = rectOuter,
                Fill = new SolidColorBrush(backColor),
                Stroke = new SolidColorBrush(backColor),
                StrokeThickness = 1
            };

            // A transparent brush still takes hit tests in WPF, so this full-size path receives
            // pointer input over the whole mask area, including the holes where the grey path has
            // no fill.
            Path pathMask = new Path()
            {
                Data = rectMask,
                Fill = Brushes.Transparent
            };

            // Added first so the grey path is drawn above it.
            canvas.Children.Add(pathMask);
            canvas.Children.Add(path);

            // Both paths are recorded so Reset can remove them from the canvas.
            _allPaths.Add(pathMask);
            _allPaths.Add(path);
        }

        /// <summary>
        /// Uses a fill test, so any point inside a region's outline counts, not only points on its
        /// border; an empty list gives false.
        /// </summary>
        private bool HitTest(Point pos)
        {
            bool bHitTestRet = false;
            foreach (TextSelection textSelection in _textSelectionList)
            {
                if (textSelection.TextPath.FillContains(pos))
                {
                    bHitTestRet = true;
                    break;
                }
            }

            return bHitTestRet;
        }

        /// <summary>
        /// 从Graphics.PathGeometry取出Vertex(patch generated from lines).
        /// </summary>
        /// <param name="pathGeometry">Graphics.PathGeometry, patch generated from lines</param>
        /// <returns>vertexs</returns>
        public PointCollection GetVerticesFromPathGeometry(PathGeometry pathGeometry)
        {
            // Reads the corners back: the first figure's start point, then the end point of each
            // LineSegment, skipping other segment types and ignoring later figures. For an outline
            // built by AddTextBox this returns the original corners in order; an empty geometry
            // gives an empty collection.
            PointCollection resullt = new PointCollection();

            //Only have one figure, which is four vertex.
            if (pathGeometry.Figures.Count == 0)
            {
                return resullt;
            }

            PathFigure figure = pathGeometry.Figures[0];

            //First vertex.
            resullt.Add(figure.StartPoint);

            //Other vertexes.
            foreach (var segment in figure.Segments)
            {
                LineSegment line = segment as LineSegment;
                if (line == null)
                {
                    continue;
                }
                resullt.Add(line.Point);
            }

            return resullt;
        }
    }
}
