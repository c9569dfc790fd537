/*
 * Applies touch gestures to one diagram node. Each contact is kept with its last point. With one
 * contact, Update drags the node by the finger's offset. With more, it takes another contact as a
 * fixed pivot, derives a scale and a rotation from how the moving contact changed around that
 * pivot, and rebuilds the node's bounds and rotation angle from them. Each handled move replaces
 * the contact's stored point, so every update is relative to the previous one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MindFusion.Diagramming.Wpf;
using System.Windows;
using System.Windows.Media;
using Convert = MindFusion.Geometry2D.Convert;

namespace Zalverex.JalteVio.Controls
{
    internal class ManipulationItem
    {
        private List<ManipulationInfo> infos;
        private DiagramNode node;

        public ManipulationItem(int id, DiagramNode node)
        {
            this.node = node;
            infos = new List<ManipulationInfo>();
        }

        public void AddManipulation(int id, Point pt)
        {
            infos.Add(new ManipulationInfo(id, pt));
        }

        public void RemoveManipulation(int id)
        {
            var info=infos.FirstOrDefault(x => x.Id == id);
            if (info != null)
            {
                infos.Remove(info);
            }
        }

        /// <summary>
        /// Unknown ids are ignored. Bounds and RotationAngle are adjusted from their current
        /// values, never recomputed from where the gesture started.
        /// </summary>
        public void Update(int id, Point pt, System.Drawing.Rectangle rectScreen)
        {
            var info = infos.FirstOrDefault(x => x.Id == id);
            if (info == null)
                return;
            // A plain drag: moving from (10,10) to (25,5) shifts the bounds by (+15, −5).
            if (infos.Count == 1)
            {
                var p1 = info.CurrentPoint;
                var p4=pt;//第二个点触控点位置
                InverseMatrix();
                var w=p4-p1;
                var rect = node.Bounds;
                rect.X+=w.X;
                rect.Y+=w.Y;
                node.Bounds=rect;
                info.CurrentPoint = p4;
            }
            else
            {
                // The pivot is the first other contact in the list; only the contact whose id was
                // passed in is treated as moving.
                var info2 = infos.FirstOrDefault(gg => gg.Id != id);//另外一个触控点的信息
                if (info2 == null)
                    return;
                var p1 = info2.CurrentPoint;//不动的一个点
                var p2 = info.CurrentPoint;//上一次移动的位置
                var p4 = pt;//本次移动的位置
                // With no movement there is nothing to scale or rotate, so the node is left
                // unchanged.
                if (p2 == p4)
                    return;
                InverseMatrix();

                double r1 = 0, theta1 = 0, r2 = 0, theta2 = 0;
                Convert.CartesianToPolar(p1, p2, ref theta1, ref r1);//上一次操作产生的半径和角度相对于p1
                Convert.CartesianToPolar(p1, p4, ref theta2, ref r2);//这一次操作产生的半径和角度相对于p1
                // For example, if the moving point was 100 from the pivot and is now 150,
                // scaleValue is 1.5; angle is the change in its polar angle around the pivot.
                double scaleValue = r2 / r1;
                double angle = theta2 - theta1;
                Point pt1;
                var rx = node.Bounds;
                var p3 =new Point( rx.X+rx.Width/2,rx.Y+rx.Height/2);//图片中心点
                pt1 = new System.Windows.Point();
                double r3 = 0, theta3 = 0;
                Convert.CartesianToPolar(p1, p3, ref theta3, ref r3);//图片中心点到p1
                // The node's centre is rotated by the same angle around the pivot and its distance
                // to the pivot is scaled, so the node follows the fingers.
                pt1 = Convert.PolarToCartesian(p1, (theta3 + angle), (r3 * (scaleValue))); //图片中心点转动后新位置

                double newWidth = rx.Width * scaleValue;
                double newHeight = rx.Height * scaleValue;
                double scaleXY = rx.Width / rx.Height;

                // The node may be at most 2.5 times the primary screen in each direction, and its
                // shorter side is kept at 30 or more, with the other side following the aspect
                // ratio.
                double maxWidth = 2.5 * rectScreen.Width;
                double maxHeight = 2.5 * rectScreen.Height;
                double MinWidth = 30;
                //限制图片宽高在最大值内
                if (maxWidth / maxHeight > rx.Width / rx.Height)
                {
                    // The limit box is proportionally wider than the node, so height hits its
                    // limit first: on a 1920×1080 screen the box is 4800×2700, and a 400×300 node
                    // has maxScale 9 and stops at 3600×2700.
                    double maxScale = maxHeight / rx.Height;
                    if (scaleValue > maxScale)
                    {
                        newWidth = rx.Width * maxScale;
                        newHeight = maxHeight;
                    }
                    else
                    {
                        newWidth = rx.Width * scaleValue;
                        newHeight = rx.Height * scaleValue;
                        if (scaleXY > 1)
                        {
                            if (newHeight < MinWidth)
                            {
                                // For example, a 200×100 node shrunk by 0.2 would be 40×20; height
                                // 20 is under 30, so it becomes 60×30.
                                newHeight = MinWidth;
                                newWidth = MinWidth * rx.Width / rx.Height;
                            }
                        }
                        else
                        {
                            if (newWidth < MinWidth)
                            {
                                newWidth = MinWidth;
                                newHeight = MinWidth * rx.Height / rx.Width;
                            }
                        }
                    }
                }
                else
                {
                    // Here the node is proportionally wider than the box, so width is the binding
                    // limit.
                    double maxScale = maxWidth / rx.Width;
                    if (scaleValue > maxScale)
                    {
                        newHeight = rx.Height * maxScale;
                        newWidth = maxWidth;
                    }
                    else
                    {
                        newWidth = rx.Width * scaleValue;
                        newHeight = rx.Height * scaleValue;
                        if (scaleXY > 1)
                        {
                            if (newHeight < MinWidth)
                            {
                                newHeight = MinWidth;
                                newWidth = MinWidth * rx.Width / rx.Height;
                            }
                        }
                        else
                        {
                            if (newWidth < MinWidth)
                            {
                                newWidth = MinWidth;
                                newHeight = MinWidth * rx.Height / rx.Width;
                            }
                        }
                    }
                }

                // The new bounds are centred on the moved centre point.
                var left = pt1.X - newWidth / 2;
                var top = pt1.Y - newHeight / 2;
                var rota = node.RotationAngle - angle;

                var rxx = new Rect(left, top, newWidth, newHeight);
                node.Bounds = rxx;
                node.RotationAngle = rota;
                // Stored so that the next update measures from this point and not from where the
                // gesture began.
                info.CurrentPoint = pt;
            }
        }

        /// <summary>
        /// Euclidean distance; (0,0) to (3,4) gives 5.
        /// </summary>
        public static double Distance(System.Windows.Point pt1, System.Windows.Point pt2)
        {
            return Math.Sqrt((pt1.X - pt2.X) * (pt1.X - pt2.X) + (pt1.Y - pt2.Y) * (pt1.Y - pt2.Y));
        }

        private System.Windows.Media.Matrix Matrix()
        {
            Matrix m = new Matrix();
            m.RotateAt(node.RotationAngle, node.Bounds.X + node.Bounds.Width / 2, node.Bounds.Y + node.Bounds.Height / 2);
            return m;
        }
        /// <summary>
        /// Builds the rotation by RotationAngle about the centre of the bounds and returns its
        /// inverse; if Invert throws because the matrix cannot be inverted, the exception is
        /// swallowed and the matrix is returned uninverted.
        /// </summary>
        private System.Windows.Media.Matrix InverseMatrix()
        {
            var m=Matrix();
            try
            {
                m.Invert();
                return m;
            }
            catch
            {

            }
            return m;
        }

        public DiagramNode Node
        {
            get { return node; }
        }

        /// <summary>
        /// A deferred query, so each enumeration reflects the contacts present at that moment.
        /// </summary>
        public IEnumerable<int> Ids
        {
            get { return infos.Select(x => x.Id); }
        }
    }
}
