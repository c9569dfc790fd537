/*
 * Splits freehand PenNode strokes under the pointer as it moves, using a square eraser whose side
 * follows the canvas PenWidth. A mouse press opens an undo composite and the mouse release
 * executes it. On each move the behavior scans a copy of the node list and converts the pointer
 * into each stroke's own coordinates. Each PenNode whose stroke is hit is removed and replaced by
 * one new PenNode per piece of its stroke left outside the square. Those pieces are then shifted
 * back into diagram space.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using MindFusion.Diagramming.Wpf;
using System.Windows.Controls;

namespace Zalverex.JalteVio.Controls
{
    public class EraserBehavior : MindFusion.Diagramming.Wpf.Behaviors.DrawNodesBehavior
    {
        private MindFusion.Diagramming.Wpf.Commands.CompositeCmd composite = null;

        /// <summary>
        /// Side length of the eraser square in diagram units; 40 until the constructor copies the
        /// canvas PenWidth, then refreshed from the canvas on each of its property changes.
        /// </summary>
        private double eraserWidth = 40;


        public EraserBehavior(QCanvas diagram)
            : base(diagram)
        {
            
            diagram.PropertyChangedEvent += new RoutedEventHandler(diagram_PropertyChangedEvent);
            eraserWidth = diagram.PenWidth;
        }

        private void diagram_PropertyChangedEvent(object sender, RoutedEventArgs e)
        {
            QCanvas canvas = sender as QCanvas;
            eraserWidth = canvas.PenWidth;
        }

        protected override void OnMouseDown(Point mousePosition, MindFusion.Diagramming.Wpf.MouseButton mouseButton)
        {
            // Kept in a field so OnMouseUp can execute it when the button is released.
            composite = Diagram.UndoManager.StartComposite("Erase Stroke");
        }

        protected override void OnMouseMove(Point mousePosition)
        {
            EraserStroke(mousePosition, eraserWidth); 
        }

        protected override void OnMouseUp(Point mousePosition, MindFusion.Diagramming.Wpf.MouseButton mouseButton)
        {
            composite.Execute();
        }

        private void EraserStroke(Point p, double eWidth)
        {
            Rect rect;
            double left;
            double top;
            double leftStroke;
            double topStroke;
            Point newpoint;
            double rectW;
            double scale = 1;
            double eh;
            
            Rect bounds;
            double lt; 
            // The loop walks a copy, as it removes nodes and adds pieces: no node is skipped and
            // new pieces wait for the next move.
            DiagramNodeCollection nodes = Diagram.Nodes.Clone();
            for (int p1 = 0; p1 < nodes.Count; p1++)
            {
                PenNode pen = nodes[p1] as PenNode;
                if (pen != null && pen.Visible)
                {
                    left = pen.GetBounds().Left;
                    top = pen.GetBounds().Top;
                    leftStroke = pen.PenStrokeOrigin.GetBounds().Left;
                    topStroke = pen.PenStrokeOrigin.GetBounds().Top;
                    // Maps the pointer from diagram space into the coordinates of PenStrokeOrigin:
                    // a node at (100,50) whose stroke bounds start at (10,20), with the pointer at
                    // (110,60), gives (20,30).
                    newpoint = new Point(p.X - left + leftStroke, p.Y - top + topStroke);

                    rectW = eWidth / 2;
                    scale = 1;
                    // Square of side eWidth centred on the mapped point; width 40 around (20,30)
                    // spans (0,10) to (40,50).
                    rect = new Rect(newpoint.X - rectW, newpoint.Y - rectW, eWidth, eWidth);
                    // With scale fixed at 1, this branch runs only for an eraser width below 1.
                    if (scale > eWidth)
                    {
                        eh = scale * 1.5;
                        rectW = eh / 2;
                        rect = new Rect(newpoint.X - left - rectW, newpoint.Y - top - rectW, eh, eh);
                    }

                    // Point hit test in stroke coordinates with eWidth as the test size; strokes
                    // the eraser misses are left as they are.
                    if (pen.HitTest(newpoint, eWidth))
                    {
                        StrokeCollection strokeCollection = pen.GetEraseResult(rect);

                        // The hit node is removed before its pieces are added; an empty erase
                        // result removes the stroke entirely.
                        Diagram.Items.Remove(pen);
                        foreach (Stroke s in strokeCollection)
                        {
                            PenNode stroke = new PenNode(s);
                            stroke.PenColor = pen.PenColor;
                            stroke.PenWidth = pen.PenWidth; 
                            bounds = s.GetBounds(); 
                            lt = left - leftStroke;
                            // Shifts the piece by the same offset used for the pointer, (90,30) in
                            // the example above, so it stays where it was drawn on the diagram.
                            bounds.Offset(lt, top - topStroke);
                            stroke.SetBounds(bounds, false, false);
       
                            // Copies opacity and z-order so the pieces look and layer like the
                            // erased node; ZIndex is assigned after the piece is added.
                            stroke.Opacity = pen.Opacity;
                            stroke.HandlesStyle = HandlesStyle.Invisible;
                            Diagram.Items.Add(stroke); 
                            stroke.ZIndex = pen.ZIndex; 
                        }
                    }
                }
            }
        }
    }
}
