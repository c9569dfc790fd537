/*
 * Where a resize handle sits around a box: eight edge and corner positions, with None as zero.
 */
using Zalverex.JalteVio.Common;
using System.Windows;
using System.Windows.Controls;

namespace Zalverex.JalteVio.UI
{
    public enum ResizeThumbPlacement
    {
        None = 0, LeftTop, TopCenter, RightTop
        , RightCenter, RightBottom, BottomCenter, LeftBottom, LeftCenter
    }
}
