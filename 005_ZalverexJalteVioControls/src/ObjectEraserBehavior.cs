/*
 * Deletes whole diagram nodes under the pointer on each mouse move and groups the deletions of one
 * press-to-release gesture in an undo composite that is executed on release. Nodes named DocCamera
 * or WifiQPC25Camera are kept.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using MindFusion.Diagramming.Wpf;
using System.Windows.Controls;

namespace Zalverex.JalteVio.Controls
{
    public class ObjectEraserBehavior : MindFusion.Diagramming.Wpf.Behaviors.DrawNodesBehavior
    {
        private MindFusion.Diagramming.Wpf.Commands.CompositeCmd composite = null;

        public ObjectEraserBehavior(QCanvas diagram)
            : base(diagram)
        {
        }

        protected override void OnMouseDown(Point mousePosition, MindFusion.Diagramming.Wpf.MouseButton mouseButton)
        {
            composite = Diagram.UndoManager.StartComposite("Erase Object");
        }

        protected override void OnMouseMove(Point mousePosition)
        {
            EraserObject(mousePosition);
        }

        protected override void OnMouseUp(Point mousePosition, MindFusion.Diagramming.Wpf.MouseButton mouseButton)
        {
            composite.Execute();
        }

        private void EraserObject(Point p)
        {
            DiagramNodeCollection diagramNodeCollection = Diagram.GetNodesAt(p);

            DiagramNodeCollection diagramNodeCollection2 = new DiagramNodeCollection();

            foreach (DiagramNode node in diagramNodeCollection)
            {
                // Nodes are collected first and removed only after the scan. A QDoWebCameraNode
                // under the pointer is stopped whether or not its name keeps it on the diagram.
                if (node.Name != "DocCamera" && node.Name != "WifiQPC25Camera")
                {
                    diagramNodeCollection2.Add(node); 
                }
                if (node is QDoWebCameraNode)
                {
                    (node as QDoWebCameraNode).Stop(); 
                }
            }
            foreach (DiagramNode node in diagramNodeCollection2)
            {
                Diagram.Nodes.Remove(node);  
            }
        }
    }
}
