/*
 * Tracks which diagram nodes are being touched and routes each touch event to that node's
 * ManipulationItem. The item is found by node when a touch is registered and by contact id on
 * update and removal. RegisterTouch must come before Update for an id, because updates for
 * unregistered ids are dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MindFusion.Diagramming.Wpf;
using System.Windows;

namespace Zalverex.JalteVio.Controls
{
    internal class ManipulationProcessor
    {
        private List<ManipulationItem> items;
        private System.Drawing.Rectangle rectScreen;

        public ManipulationProcessor()
        {
            items = new List<ManipulationItem>();
        }

        public ManipulationItem GetManipulationItem(DiagramNode node)
        {
            return items.FirstOrDefault(x => x.Node == node);
        }

        internal void RegisterTouch(int id, DiagramNode node, Point pt)
        {
            // The primary screen bounds are refreshed on every new contact and passed to each
            // Update as the size limit.
            rectScreen = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
            var its=items.Where(x => x.Node == node);
            if(its.Count()>=2)
                return;
            ManipulationItem it = null;
            if (its.Count() == 1)
            {
                it = its.First();
            }
            else
            {
                it = new ManipulationItem(id, node);
                items.Add(it);
            }
            it.AddManipulation(id, pt);
            
        }

        public void RemoveTouch(int id)
        {
            var it=items.FirstOrDefault(x => x.Ids.Contains(id));
            if (it != null)
            {
                it.RemoveManipulation(id);
                // An item with no contacts left is removed, so IsManipulated then reports false
                // for its node.
                if (!it.Ids.Any())
                    items.Remove(it);
            }
        }

        public void Update(int id, Point pt)
        {
            var it = items.FirstOrDefault(x => x.Ids.Contains(id));
            if (it == null)
                return;
            it.Update(id, pt, rectScreen);
        }

        public bool IsManipulated(DiagramNode node)
        {
            return items.FirstOrDefault(x => x.Node == node) != null;
        }
    }
}
