using MindFusion.Diagramming.Wpf;
using MindFusion.Diagramming.Wpf.Layout;
using System;
using System.Windows;
using System.Windows.Controls;
using Zalverex.JalteVio.Common;
using MindFusion.Diagramming;
using System.Windows.Media.Animation;

namespace Zalverex.JalteVio.Controls
{
    /// <summary>
    /// Responsible for accepting a drop by the mouse at the end of a drag/drop operation
    /// </summary>
    /// <remarks>
    /// DropTargetBase is the base class of all Drop Targets. Derived classes implement logic for
    /// accepting drag and drop operations and displaying visual cues as element is being dragged around
    /// </remarks>
    public class ResourceDropTarget : DropTargetBase
    {
        /// <summary>
        /// Constructor for ResourceDropTarget
        /// </summary>
        public ResourceDropTarget()
        {

        }

        public override void OnDropCompleted(IDataObject obj, Point dropPoint)
        {
            // The check compares the runtime type name, so only an exact QCanvas passes and
            // subclasses are rejected. diagram is used below without a null check, and the as cast
            // yields null when the target is not a Diagram.
            if (!TargetUI.GetType().Name.Equals("QCanvas")) return;
            var diagram = TargetUI as Diagram;
            //Extract the element encapsulated by the object 
            UIElement element = ExtractElement(obj);

            if (element is ResourceNode && element is ResourceNode)
            {
                if ((element as ResourceNode).RelResourceType == ResourceType.Image)
                {
                    QImageNode node = new QImageNode((element as ResourceNode).ResourceFile);
                    double newWidth, newHeight;
                    // SetRect derives the node size from the source's own width and height. The
                    // node's top-left corner lands on the drop point.
                    Common.SetRect((element as ResourceNode).Source.Width, (element as ResourceNode).Source.Height, out newWidth, out newHeight);
                    node.SetBounds(new Rect(dropPoint.X, dropPoint.Y, newWidth, newHeight), false, false);
                    node.HandlesStyle = HandlesStyle.SolidHandles;
                    diagram.Nodes.Add(node);
                }
                else if ((element as ResourceNode).RelResourceType == ResourceType.Video || (element as ResourceNode).RelResourceType == ResourceType.Audio)
                {
                    QVideoNode node = new QVideoNode((element as ResourceNode).ResourceFile);
                    // Video and audio both get a fixed 415 x 300 box, whatever the media's real
                    // size.
                    node.SetBounds(new Rect(dropPoint.X, dropPoint.Y, 415, 300), false, false);
                    node.HandlesStyle = HandlesStyle.SolidHandles;
                    diagram.Nodes.Add(node);
                }
            }
            else if (element is Image)
            {
                Image img = element as Image;
                QImageNode node = new QImageNode(img.Source.ToString().Replace("file:///", "").Replace(System.IO.Path.AltDirectorySeparatorChar, System.IO.Path.DirectorySeparatorChar));
                double newWidth, newHeight;
                Common.SetRect(img.Source.Width, img.Source.Height, out newWidth, out newHeight);
                node.SetBounds(new Rect(dropPoint.X, dropPoint.Y, newWidth, newHeight), false, false);
                node.HandlesStyle = HandlesStyle.SolidHandles;
                diagram.Nodes.Add(node);
            }
        }

        /// <summary>
        /// Provides visual feedback as part of drag drop operation
        /// as when something is dragged around visually increase or 
        /// decrease its size
        /// </summary>
        public override UIElement GetVisualFeedback(IDataObject obj)
        {
            //--- resize the image
            double newWidth, newHeight;
            // The dragged element must be an Image with a non-null Source, or img or img.Source is
            // null here.
            Image img = ExtractElement(obj) as Image;
            Common.SetRect(img.Source.Width, img.Source.Height, out newWidth, out newHeight);
            img.Width = newWidth;
            img.Height = newHeight;
            img.Opacity = 0.5;

            //--- what ever additional tasks must be performed as part or drag
            img.IsHitTestVisible = false;
            // Opacity pulses from 0.25 to 0.75 in 500 ms and back, forever. While the animation
            // runs it overrides the 0.5 set above.
            DoubleAnimation anim = new DoubleAnimation(0.75, new System.Windows.Duration(TimeSpan.FromMilliseconds(500)));
            anim.From = 0.25;
            anim.AutoReverse = true;
            anim.RepeatBehavior = RepeatBehavior.Forever;
            img.BeginAnimation(Image.OpacityProperty, anim);

            return img;

        }

    }
}
