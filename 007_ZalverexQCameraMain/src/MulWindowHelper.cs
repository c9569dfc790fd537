/*
 * Arranges up to four UserControl tiles in a Grid. One tile sits in column 0 spanning rows 0 to 2,
 * and up to three are stacked in column 1. ANewUserControl places and sizes a new tile according
 * to how many are already present, then adds it. Remove takes a tile out and moves or grows the
 * others to close the gap, and DragDrop swaps two tiles' positions and sizes. All three read
 * ActualWidth and ActualHeight, so results depend on the grid having been laid out. They also give
 * tiles explicit Width and Height values.
 */
using System.Windows.Controls;

namespace Zalverex.QCamera.Main
{
    public class MulWindowHelper
    {
        public static void ANewUserControl(UserControl uc, Grid maingrid)
        {
            // When the grid already holds four tiles, the new control is not added.
            if (maingrid.Children.Count == 4)
            {
                return;
            }
            uc.Focus();
            // These values come from the last layout pass and are 0 on a grid that has not yet
            // been laid out.
            double gridWidth = maingrid.ActualWidth;
            double gridHeight = maingrid.ActualHeight;

            // The count checks run before the Add at the end, so they see only the tiles already
            // present. With no tiles, the control is added at the default row 0 and column 0 with
            // no explicit size. Example for one tile: a 900 by 600 grid gives the new tile 300 by
            // 600, and the existing tile becomes 600 wide. The existing tile keeps its column.
            if (maingrid.Children.Count == 1)
            {
                //当grid中只有一个UserControl的时候，新拖拽控件放置在右侧，原有控件占左侧2/3，新拖拽的控件占1/3
                //设置新拖拽控件的宽高
                uc.Width = gridWidth / 3;
                (maingrid.Children[0] as UserControl).Width = gridWidth - uc.Width;
                uc.Height = gridHeight;
                //设置新拖拽控件所在Row，以及它所占的Row数
                uc.SetValue(Grid.RowProperty, 0);
                // A RowSpan of 3 covers all three rows of the right column.
                uc.SetValue(Grid.RowSpanProperty, 3);
                uc.SetValue(Grid.ColumnProperty, 1);
            }
            else if (maingrid.Children.Count >= 2)
            {
                if (maingrid.Children.Count == 2)
                {
                    //grid中有两个UserControl的时候，也就是在左侧有1个控件，右侧有1个控件的时候
                    //当右侧控件占2行时候（右侧划分1行，则rowspan=2），新拖拽的控件进来会将右侧控件设置占1行
                    //右侧控件占1行了之后（右侧划分两行，则rowspan=1），新拖拽的控件进来设置在右侧第二行

                    //此处就是找出右侧控件
                    foreach (UserControl item in maingrid.Children)
                    {
                        // With two tiles, the only one outside column 0 is the right tile; it
                        // shrinks to row 0 at half the grid height.
                        if ((int)item.GetValue(Grid.ColumnProperty) != 0)
                        {
                            item.SetValue(Grid.RowProperty, 0);
                            item.SetValue(Grid.RowSpanProperty, 1);
                            item.SetValue(Grid.ColumnProperty, 1);
                            item.Height = gridHeight / 2;
                        }
                    }

                    // The width follows column 1's laid-out width, so the grid must define at
                    // least two columns. With a grid 600 high, both right tiles end up 300 high.
                    uc.Width = maingrid.ColumnDefinitions[1].ActualWidth;
                    uc.SetValue(Grid.RowProperty, 1);
                    uc.SetValue(Grid.RowSpanProperty, 2);
                    uc.SetValue(Grid.ColumnProperty, 1);
                    uc.Height = gridHeight / 2;
                }
                else if (maingrid.Children.Count == 3)
                {
                    //开始三个控件，1个在左侧，两个在右侧上下两个
                    //右侧第一个占两行时，第二个控件占一行，占row=1
                    //右侧第一个占1行时，第二个控件占一行，占row=0
                    //第三个控件都占row=2
                    foreach (UserControl item in maingrid.Children)
                    {
                        if ((int)item.GetValue(Grid.ColumnProperty) != 0)
                        {
                            // After a two-tile layout, the lower right tile sits at row 1 with
                            // span 2. It is cut to span 1 so the new tile can take row 2.
                            if ((int)item.GetValue(Grid.RowSpanProperty) == 2
                                &&
                                (int)item.GetValue(Grid.ColumnProperty) == 1)
                            {
                                item.SetValue(Grid.RowSpanProperty, 1);
                                item.Height = gridHeight / 3;
                            }
                            else
                            {
                                // Every right tile becomes a third of the grid height, e.g. 200
                                // each in a 600-high grid.
                                item.Height = gridHeight / 3;
                            }
                        }
                    }

                    uc.Width = maingrid.ColumnDefinitions[1].ActualWidth;
                    uc.SetValue(Grid.RowProperty, 2);
                    uc.SetValue(Grid.RowSpanProperty, 1);
                    uc.SetValue(Grid.ColumnProperty, 1);
                    // The new tile takes the bottom row, so column 1 ends up with three equal
                    // rows.
                    uc.Height = gridHeight / 3;
                }
            }
            maingrid.Children.Add(uc);
        }

        public static void Remove(Grid maingrid, UserControl uc)
        {
            // Position and size are read before removal so the remaining tiles can take over the
            // removed tile's slot.
            double gridWidth = maingrid.ActualWidth;
            double gridHeight = maingrid.ActualHeight;

            int column = (int)uc.GetValue(Grid.ColumnProperty);
            int row = (int)uc.GetValue(Grid.RowProperty);
            double width = uc.ActualWidth;
            double height = uc.ActualHeight;

            // Only counts of two to four are handled. With one or no children, the method changes
            // nothing and the tile stays in the grid.
            if (maingrid.Children.Count == 2)
            {
                maingrid.Children.Remove(uc);
                //如果删除的控件是在左侧,则把右侧的占满整个Grid
                if (column == 0)
                {
                    (maingrid.Children[0] as UserControl).SetValue(Grid.RowProperty, 0);
                    (maingrid.Children[0] as UserControl).SetValue(Grid.ColumnProperty, 0);
                    (maingrid.Children[0] as UserControl).SetValue(Grid.RowSpanProperty, 3);
                }
                (maingrid.Children[0] as UserControl).Width = gridWidth;
                (maingrid.Children[0] as UserControl).Height = gridHeight;
            }
            else if (maingrid.Children.Count == 3)
            {
                maingrid.Children.Remove(uc);
                if (column == 0)
                {
                    //说明删除的是左侧控件，则其中一个右侧控件填充至左侧，column=0,row=0,rowSpan=3
                    foreach (UserControl item in maingrid.Children)
                    {

                        // A surviving DiagramPanel moves to the left slot with the removed tile's
                        // width and height. Every other survivor fills the whole right column at
                        // that height.
                        if (item is DiagramPanel)
                        {
                            item.SetValue(Grid.RowProperty, 0);
                            item.SetValue(Grid.RowSpanProperty, 3);
                            item.SetValue(Grid.ColumnProperty, 0);
                            item.Width = width;
                            item.Height = height;
                        }
                        else
                        {
                            item.SetValue(Grid.RowProperty, 0);
                            item.SetValue(Grid.ColumnProperty, 1);
                            item.SetValue(Grid.RowSpanProperty, 3);
                            item.Height = height;
                        }
                    }
                }
                else
                {
                    //开始删除的是右侧顶上的控件，则第二个控件填充，占rowspan=3,row=0
                    foreach (UserControl item in maingrid.Children)
                    {
                        // The one remaining right tile grows to full grid height and spans all
                        // three rows.
                        if ((int)item.GetValue(Grid.ColumnProperty) == 1)
                        {
                            item.Height = gridHeight;
                            item.SetValue(Grid.RowProperty, 0);
                            item.SetValue(Grid.RowSpanProperty, 3);
                        }
                    }
                }
            }
            else if (maingrid.Children.Count == 4)
            {
                maingrid.Children.Remove(uc);
                if (column == 0)
                {
                    //删除的是左侧的控件
                    int leftrow = -1;
                    // leftrow stays -1 when no DiagramPanel survives. In that case no right tile
                    // changes row, and each one only takes half the removed tile's height.
                    foreach (UserControl item in maingrid.Children)
                    {
                        if (item is DiagramPanel)
                        {
                            leftrow = (int)item.GetValue(Grid.RowProperty);
                        }
                    }
                    foreach (UserControl item in maingrid.Children)
                    {
                        // leftrow is read from the DiagramPanel before this loop, so the order in
                        // which the panels are enumerated does not matter.
                        if (item is DiagramPanel)
                        {
                            item.SetValue(Grid.RowProperty, 0);
                            item.SetValue(Grid.RowSpanProperty, 3);
                            item.SetValue(Grid.ColumnProperty, 0);
                            item.Width = width;
                            item.Height = height;
                        }
                        else
                        {
                            // The DiagramPanel's old row in column 1 is left empty, so the tiles
                            // below it move up. Example: with the panel at row 0 and the others at
                            // rows 1 and 2, they become row 0 span 1 and row 1 span 2.
                            if (leftrow == 0)
                            {
                                //说明左侧的控件是在row=0中
                                if ((int)item.GetValue(Grid.RowProperty) == 1)
                                {
                                    item.SetValue(Grid.RowProperty, 0);
                                    item.SetValue(Grid.RowSpanProperty, 1);
                                }
                                else if ((int)item.GetValue(Grid.RowProperty) == 2)
                                {
                                    item.SetValue(Grid.RowProperty, 1);
                                    item.SetValue(Grid.RowSpanProperty, 2);
                                }
                            }
                            else if (leftrow == 1)
                            {
                                if ((int)item.GetValue(Grid.RowProperty) == 2)
                                {
                                    item.SetValue(Grid.RowProperty, 1);
                                    item.SetValue(Grid.RowSpanProperty, 2);
                                }
                            }
                            else if (leftrow == 2)
                            {
                                // A panel leaving row 2 lets the tile at row 1 stretch over rows 1
                                // and 2.
                                if ((int)item.GetValue(Grid.RowProperty) == 1)
                                {
                                    item.SetValue(Grid.RowSpanProperty, 2);
                                }
                            }


                            // Both right tiles share the removed left tile's height, e.g. 300 each
                            // when it was 600 high.
                            item.Height = height / 2;
                        }
                    }
                }
                else
                {
                    //删除的是右侧的控件
                    if (row == 2)
                    {
                        //删除的是最下方的控件,右侧第一个控件变为rowspan=2
                        foreach (UserControl item in maingrid.Children)
                        {
                            if ((int)item.GetValue(Grid.ColumnProperty) != 0)
                            {

                                // Removing the bottom tile lets the row 1 tile span rows 1 and 2.
                                if ((int)item.GetValue(Grid.RowProperty) == 1)
                                {
                                    item.SetValue(Grid.RowSpanProperty, 2);
                                }

                                // Each remaining right tile grows by half the removed height. For
                                // example, with three tiles 200 high, removing one makes the other
                                // two 300 each.
                                item.Height += height / 2;
                            }
                        }
                    }
                    else if (row == 1)
                    {
                        //那么删除的是上下的其一，下方的变为右方上下的上半部分，其余高度+本身高度的一半
                        foreach (UserControl item in maingrid.Children)
                        {
                            if ((int)item.GetValue(Grid.ColumnProperty) != 0)
                            {
                                // The row 2 tile moves up to row 1 and spans the last two rows.
                                if ((int)item.GetValue(Grid.RowProperty) == 2)
                                {
                                    item.SetValue(Grid.RowProperty, 1);
                                    item.SetValue(Grid.RowSpanProperty, 2);
                                }
                                item.Height += height / 2;
                            }
                        }
                    }
                    else
                    {
                        // This branch runs when the removed tile was in any row other than 1 or 2,
                        // normally row 0. Both other right tiles shift up one slot.
                        foreach (UserControl item in maingrid.Children)
                        {
                            if ((int)item.GetValue(Grid.ColumnProperty) != 0)
                            {

                                if ((int)item.GetValue(Grid.RowProperty) == 1)
                                {
                                    item.SetValue(Grid.RowProperty, 0);
                                    item.SetValue(Grid.RowSpanProperty, 1);
                                }
                                else if ((int)item.GetValue(Grid.RowProperty) == 2)
                                {
                                    item.SetValue(Grid.RowProperty, 1);
                                    item.SetValue(Grid.RowSpanProperty, 2);
                                }
                                item.Height += height / 2;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Swaps the row, row span, column and size of two tiles. The source's values are saved
        /// first because they are overwritten before the target receives them.
        /// </summary>
        public static void DragDrop(UserControl sourceUc, UserControl targetUc)
        {
            //所谓的拖拽，就是把源控件移动到当前控件的位置，目的控件移动到源控件的位置
            //交换row，rowspan,column,以及width和height
            int row = (int)sourceUc.GetValue(Grid.RowProperty);
            int column = (int)sourceUc.GetValue(Grid.ColumnProperty);
            int rowspan = (int)sourceUc.GetValue(Grid.RowSpanProperty);
            double width = sourceUc.ActualWidth;
            double height = sourceUc.ActualHeight;

            //交换前，源所在的位置需要预先保存，否则交换后会出现错误

            //交换数据
            sourceUc.SetValue(Grid.RowSpanProperty, (int)targetUc.GetValue(Grid.RowSpanProperty));
            sourceUc.SetValue(Grid.RowProperty, (int)targetUc.GetValue(Grid.RowProperty));
            sourceUc.SetValue(Grid.ColumnProperty, (int)targetUc.GetValue(Grid.ColumnProperty));
            // The target's ActualHeight and ActualWidth still hold their old values here, because
            // they only change at the next layout pass.
            sourceUc.Height = targetUc.ActualHeight;
            sourceUc.Width = targetUc.ActualWidth;
            targetUc.SetValue(Grid.RowProperty, row);
            targetUc.SetValue(Grid.RowSpanProperty, rowspan);
            targetUc.SetValue(Grid.ColumnProperty, column);
            targetUc.Width = width;
            targetUc.Height = height;
            // Focus goes to targetUc, which in MediaUserControl's drop handler is the tile that
            // was dragged.
            targetUc.Focus();
        }
    }
}
