/*
 * Holds one touch contact's id and last known point; ManipulationItem overwrites the point after
 * each handled move, so the next move is measured from it.
 */
using System.Windows;

namespace Zalverex.JalteVio.Controls
{
    internal class ManipulationInfo
    {
        private Point currentPt;
        private int id;

        public ManipulationInfo(int id, Point curPoint)
        {
            this.id = id;
            currentPt = curPoint;
        }

        public Point CurrentPoint
        {
            get { return currentPt; }
            set { currentPt = value; }
        }

        public int Id
        {
            get { return id; }
            set { id = value; }
        }
    }
}
