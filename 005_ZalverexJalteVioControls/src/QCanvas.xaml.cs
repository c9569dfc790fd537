/*
 * QCanvas extends the diagramming library's Diagram into a drawing board. Static routed commands
 * are bound in the constructor to handlers that switch drawing modes, reorder, group, lock or
 * delete nodes, insert media, and save or load files. The PenType setter is the central switch. It
 * installs the custom behavior, node type, cursor and handle mode that the mouse, touch, click and
 * hit-test handlers then consult. Text boxes start as a floating editor adorner and become
 * QRichTextBox nodes when the editor loses focus. The custom handle hit test records a pending
 * mirror or close click, which OnMouseUp then carries out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using MindFusion.Diagramming.Wpf;
using MindFusion.Diagramming.Wpf.Behaviors;
using Zalverex.JalteVio.Common;

namespace Zalverex.JalteVio.Controls
{
    public partial class QCanvas : Diagram, IEnumerable
    {
        #region Multi_Touch
        /// <summary>
        /// Creates the manipulation processor and subscribes the touch and node-activation
        /// handlers. The constructor calls this once; a second call would subscribe every handler
        /// again and fire each one twice.
        /// </summary>
        protected void IniManipulationProcessor()
        {
            // The processor has to exist before the first touch arrives, because Diagram_TouchMove
            // calls Update on it without checking it.
            processor = new ManipulationProcessor();
            //注意：WPF框架的根元素的Diagram事件不会穿透到子元素，需要明确为Diagram挂载触摸事件
            TouchDown += Diagram_TouchDown;
            TouchMove += Diagram_TouchMove;
            TouchUp += Diagram_TouchUp;
            // Starts empty. It collects the ids of touches that landed on a node in Operator mode,
            // and its count decides when hasTouchDevice goes back to false.
            TouchDevice = new List<int>();
            // These activation handlers show and hide delete buttons on media nodes. The
            // NodeSelected and NodeDeselected handlers subscribed in InitCanvas repeat the same
            // logic for selection.
            NodeActivated += Diagram_NodeActivated;
            NodeDeactivated += Diagram_NodeDeactivated;
        }
        /// <summary>
        /// Shared by the three touch handlers. RegisterTouch ties a touch id to a node and a start
        /// point, Update feeds later positions for that id, and RemoveTouch ends it.
        /// </summary>
        private ManipulationProcessor processor;
        /// <summary>
        /// Holds the ids registered in Diagram_TouchDown, one entry per registration, and loses one
        /// entry per lift in Diagram_TouchUp.
        /// </summary>
        List<int> TouchDevice;
        /// <summary>
        /// True while at least one registered touch is down. Both hit-test routines skip the
        /// inside-of-node move result (8) while it is set, so mouse-style moving does not compete
        /// with a touch manipulation.
        /// </summary>
        bool hasTouchDevice = false;
        /// <summary>
        /// Acts only in Operator mode. It finds the node under the finger, makes that node active,
        /// and hands the touch to the processor. A touch that lands on empty canvas changes
        /// nothing, and later moves and lifts of that touch are forwarded anyway.
        /// </summary>
        void Diagram_TouchDown(object sender, TouchEventArgs e)
        {
            if (PenType == PenType.Operator)
            {
                // The touch point is taken relative to this canvas. Its Position feeds both the
                // node lookup and the processor's start point.
                TouchPoint point = e.GetTouchPoint(this);
                DiagramNode touchNode = this.GetNodeAt(point.Position);
                if (touchNode == null)
                {
                    // An early return here leaves Behavior, the id list and hasTouchDevice
                    // untouched.
                    return;
                }
                // Behavior stays Custom until a lift in Operator mode restores ModifyAll.
                Behavior = Behavior.Custom;
                this.ActiveItem = touchNode;
                // The same id is stored in TouchDevice so that the lift can be matched against it.
                processor.RegisterTouch(point.TouchDevice.Id, touchNode, point.Position);
                TouchDevice.Add(point.TouchDevice.Id);
                hasTouchDevice = true;
            }
        }
        /// <summary>
        /// Forwards every touch move to the processor. It does this in any PenType and whether or
        /// not the id was registered on touch down.
        /// </summary>
        void Diagram_TouchMove(object sender, TouchEventArgs e)
        {
            TouchPoint point = e.GetTouchPoint(this);
            processor.Update(point.TouchDevice.Id, point.Position);
        }
        /// <summary>
        /// In Operator mode this unregisters the lifted touch. hasTouchDevice clears only when the
        /// list is empty. For example, with two fingers on nodes the count is 2; lifting one leaves
        /// 1, so the flag stays true, yet Behavior is already reset to ModifyAll on that first
        /// lift.
        /// </summary>
        void Diagram_TouchUp(object sender, TouchEventArgs e)
        {
            if (PenType == PenType.Operator)
            {
                processor.RemoveTouch(e.TouchDevice.Id);
                // List.Remove drops a single matching entry. It does nothing when the id was never
                // added, for example when the touch began on empty space.
                TouchDevice.Remove(e.TouchDevice.Id);
                if (TouchDevice.Count == 0)
                {
                    hasTouchDevice = false;
                }
                Behavior = Behavior.ModifyAll;
            }
        }

        /// <summary>
        /// Outside Operator mode this shows the delete button on the five media node types. The
        /// branches are tested in order, so a node is handled by the first type test it passes. A
        /// camera node whose Name is "DocCamera" gets no button.
        /// </summary>
        void Diagram_NodeActivated(object sender, NodeEventArgs e)
        {
            DiagramNode node = e.Node;
            if (node is QDoCameraNode)
            {
                QDoCameraNode qPhotoNode = node as QDoCameraNode;
                if (this.PenType != PenType.Operator)
                {
                    // The camera node named "DocCamera" is kept without a delete button. Other
                    // camera nodes, including the one named "webCamera" by InsertCamara_Excuted,
                    // still get one.
                    if (qPhotoNode.Name != "DocCamera")
                        qPhotoNode.ShowDeleteButton();
                }
            }
            else if (node is QVideoNode)
            {
                QVideoNode qVideoNode = node as QVideoNode;
                if (this.PenType != PenType.Operator)
                {
                    qVideoNode.ShowDeleteButton();
                }
            }
            else if (node is QAudioNode)
            {
                QAudioNode qAudioNode = node as QAudioNode;
                if (this.PenType != PenType.Operator)
                {
                    qAudioNode.ShowDeleteButton();
                }
            }
            else if (node is QFlashNode)
            {
                QFlashNode qFlashNode = node as QFlashNode;
                if (this.PenType != PenType.Operator)
                {
                    qFlashNode.ShowDeleteButton();
                }
            }
            else if (node is QImageNode)
            {
                QImageNode qImageNode = node as QImageNode;
                if (this.PenType != PenType.Operator)
                {
                    qImageNode.ShowDeleteButton();
                }
            }
        }

        /// <summary>
        /// Hides the delete button on the same five node types in every PenType. A button shown
        /// during activation therefore disappears on deactivation even if the mode changed in
        /// between.
        /// </summary>
        void Diagram_NodeDeactivated(object sender, NodeEventArgs e)
        {
            DiagramNode node = e.Node;
            if (node is QDoCameraNode)
            {
                (node as QDoCameraNode).HideDeleteButton();
            }
            else if (node is QVideoNode)
            {
                (node as QVideoNode).HideDeleteButton();
            }
            else if (node is QAudioNode)
            {
                (node as QAudioNode).HideDeleteButton();
            }
            else if (node is QFlashNode)
            {
                (node as QFlashNode).HideDeleteButton();
            }
            else if (node is QImageNode)
            {
                (node as QImageNode).HideDeleteButton();
            }
        }
        #endregion
        #region RoutedCommand
        /// <summary>
        /// The single web camera node created by InsertCamara_Excuted. It is reused as long as
        /// Items still contains it.
        /// </summary>
        private WebCamNode webCamera;
        /// <summary>
        /// These static commands are shared by all QCanvas instances. A command raised on this
        /// canvas runs a handler here only if Binding adds a CommandBinding for it.
        /// </summary>
        public static RoutedCommand Group = new RoutedCommand();
        public static RoutedCommand Ungroup = new RoutedCommand();
        public static RoutedCommand BringForward = new RoutedCommand();
        public static RoutedCommand BringToFront = new RoutedCommand();
        public static RoutedCommand SendBackward = new RoutedCommand();
        public static RoutedCommand SendToBack = new RoutedCommand();
        public static RoutedCommand AlignTop = new RoutedCommand();
        public static RoutedCommand AlignVerticalCenters = new RoutedCommand();
        public static RoutedCommand AlignBottom = new RoutedCommand();
        public static RoutedCommand AlignLeft = new RoutedCommand();
        public static RoutedCommand AlignHorizontalCenters = new RoutedCommand();
        public static RoutedCommand AlignRight = new RoutedCommand();
        public static RoutedCommand DistributeHorizontal = new RoutedCommand();
        public static RoutedCommand DistributeVertical = new RoutedCommand();
        public static RoutedCommand PenType_Select = new RoutedCommand();
        public static RoutedCommand PenType_Operator = new RoutedCommand();
        public static RoutedCommand PenType_Pen = new RoutedCommand();
        public static RoutedCommand PenType_Highlighter = new RoutedCommand();
        public static RoutedCommand PenType_Eraser = new RoutedCommand();
        public static RoutedCommand PenType_ObjectEraser = new RoutedCommand();
        public static RoutedCommand PenType_Line = new RoutedCommand();
        public static RoutedCommand PenType_Circle = new RoutedCommand();
        public static RoutedCommand PenType_Triangle = new RoutedCommand();
        public static RoutedCommand PenType_Square = new RoutedCommand();
        public static RoutedCommand PenType_Pentagon = new RoutedCommand();
        public static RoutedCommand PenType_Hexagon = new RoutedCommand();
        public static RoutedCommand PenType_FivePointedStar = new RoutedCommand();
        public static RoutedCommand ClearPage = new RoutedCommand();
        public static RoutedCommand ClearBackGroud = new RoutedCommand();
        public static RoutedCommand BackGroudColor = new RoutedCommand();
        public static RoutedCommand Grid = new RoutedCommand();
        public static RoutedCommand UnGrid = new RoutedCommand();
        public static RoutedCommand Lock = new RoutedCommand();
        public static RoutedCommand InsertPic = new RoutedCommand();
        public static RoutedCommand FirstPage = new RoutedCommand();
        public static RoutedCommand LastPage = new RoutedCommand();
        public static RoutedCommand PreviousPage = new RoutedCommand();
        public static RoutedCommand NextPage = new RoutedCommand();
        public static RoutedCommand Set = new RoutedCommand();
        public static RoutedCommand InsertCamara = new RoutedCommand();
        public static RoutedCommand InsertTextBox = new RoutedCommand();
        /// <summary>
        /// Registers command bindings on the canvas itself. Routed commands raised with the canvas,
        /// or an element inside it, as target then reach these handlers. The constructor calls this
        /// once.
        /// </summary>
        private void Binding()
        {
            #region Binding
            // The standard application commands go first. They keep the input gestures WPF defines
            // for them, such as Ctrl+Z for Undo.
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Undo, this.Undo_Executed));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Redo, this.Redo_Executed));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Delete, this.Delete_Executed));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Cut, this.Cut_Executed));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Copy, this.Copy_Executed));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, this.Paste_Executed));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Open, this.Open_Executed));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Save, this.Save_Executed));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.SaveAs, this.SaveAs_Executed));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Print, this.Print_Executed));
            // Custom commands are mapped to handlers in the same manner, one binding per command.
            CommandBindings.Add(new CommandBinding(QCanvas.Group, this.Group_Executed));
            CommandBindings.Add(new CommandBinding(QCanvas.Ungroup, this.Ungroup_Executed));
            CommandBindings.Add(new CommandBinding(QCanvas.ClearPage, this.ClearPage_Excuted));
            CommandBindings.Add(new CommandBinding(QCanvas.PenType_Select, this.PenType_Select_Excuted));
            CommandBindings.Add(new CommandBinding(QCanvas.PenType_Operator, this.PenType_Operator_Excuted));
            CommandBindings.Add(new CommandBinding(QCanvas.PenType_Pen, this.PenType_Pen_Excuted));
            CommandBindings.Add(new CommandBinding(QCanvas.PenType_Highlighter, this.PenType_Highlighter_Excuted));
            CommandBindings.Add(new CommandBinding(QCanvas.PenType_Eraser, this.PenType_Eraser_Excuted));
            CommandBindings.Add(new CommandBinding(QCanvas.PenType_ObjectEraser, this.PenType_ObjectEraser_Excuted));
            CommandBindings.Add(new CommandBinding(QCanvas.PenType_Circle, this.PenType_Circle_Excuted));
            CommandBindings.Add(new CommandBinding(QCanvas.PenType_Line, this.PenType_Line_Excuted));
            CommandBindings.Add(new CommandBinding(QCanvas.PenType_Triangle, this.PenType_Triangle_Excuted));
            CommandBindings.Add(new CommandBinding(QCanvas.PenType_Square, this.PenType_Square_Excuted));
            CommandBindings.Add(new CommandBinding(QCanvas.PenType_Pentagon, this.PenType_Pentagon_Excuted));
            CommandBindings.Add(new CommandBinding(QCanvas.PenType_Hexagon, this.PenType_Hexagon_Excuted));
            CommandBindings.Add(new CommandBinding(QCanvas.PenType_FivePointedStar, this.PenType_FivePointedStar_Excuted));

            // Z-order, background, grid, lock and picture commands.
            CommandBindings.Add(new CommandBinding(QCanvas.BringForward, this.BringForward_Excuted));
            CommandBindings.Add(new CommandBinding(QCanvas.BringToFront, this.BringToFront_Excuted));
            CommandBindings.Add(new CommandBinding(QCanvas.SendBackward, this.SendBackward_Excuted));
            CommandBindings.Add(new CommandBinding(QCanvas.SendToBack, this.SendToBack_Excuted));
            CommandBindings.Add(new CommandBinding(QCanvas.ClearBackGroud, this.ClearBackGroud_Excuted));
            CommandBindings.Add(new CommandBinding(QCanvas.BackGroudColor, this.BackGroudColor_Excuted));
            CommandBindings.Add(new CommandBinding(QCanvas.Grid, this.Grid_Excuted));
            CommandBindings.Add(new CommandBinding(QCanvas.UnGrid, this.UnGrid_Excuted));
            CommandBindings.Add(new CommandBinding(QCanvas.Lock, this.Lock_Excuted));
            CommandBindings.Add(new CommandBinding(QCanvas.InsertPic, this.InsertPic_Excuted));

            // Page navigation, settings, camera and text-box commands.
            CommandBindings.Add(new CommandBinding(QCanvas.FirstPage, this.FirstPage_Excuted));
            CommandBindings.Add(new CommandBinding(QCanvas.LastPage, this.LastPage_Excuted));
            CommandBindings.Add(new CommandBinding(QCanvas.PreviousPage, this.PreviousPage_Excuted));
            CommandBindings.Add(new CommandBinding(QCanvas.NextPage, this.NextPage_Excuted));
            CommandBindings.Add(new CommandBinding(QCanvas.Set, this.Set_Excuted));
            CommandBindings.Add(new CommandBinding(QCanvas.InsertCamara, this.InsertCamara_Excuted));
            CommandBindings.Add(new CommandBinding(QCanvas.InsertTextBox, this.InsertTextBox_Excuted));
            #endregion
        }
        #region Icommand Execute
        /// <summary>
        /// 绘制文本框
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void InsertTextBox_Excuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Only switches the mode. The text box itself is created later by
            // OnMouseLeftButtonDown and OnMouseLeftButtonUp while PenType stays InsertTextBox.
            this.PenType = PenType.InsertTextBox;
        }
        public void InsertCamara_Excuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Reads the chosen camera name from the "Webcamera Name" setting in the "Config"
            // section, falling back to an empty string.
            string name = SettingService.Get("Config", "Webcamera Name", string.Empty);
            // A name for which CameraDeviceManager finds no device leads to the message below, and
            // the canvas is left unchanged.
            if (CameraDeviceManager.IsExistCameraDevice(name))
            {
                // If the camera node is still on the canvas it is switched to the named device.
                // Once the user has removed it, the branch below creates a new node and overwrites
                // the field.
                if (this.Items.Contains(webCamera))
                {
                    webCamera.UpdateCamera(name);
                }
                else
                {
                    // The new camera node is placed at (100, 60) with a 320 by 240 size and
                    // resize-only handles.
                    webCamera = new WebCamNode() { Bounds = new Rect(100, 60, 320, 240) };
                    webCamera.Name = "webCamera";
                    webCamera.CameraDisplayName = name;
                    webCamera.HandlesStyle = HandlesStyle.Resize;
                    this.Nodes.Add(webCamera);
                }
            }
            else
            {
                // Informs the user that no usable camera is configured.
                QMessageBox.Show("There is no selected camera", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }
        #region Icommand &gt
        /// <summary>
        /// 翻到首页
        /// </summary>
        public void FirstPage_Excuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Each call adds another marker node. It is 60 by 60 and placed 110 units from the
            // right and 255 from the bottom of the current ActualWidth and ActualHeight. On a 1280
            // by 800 canvas that gives Rect(1170, 545, 60, 60). Repeated calls stack identical
            // nodes at that spot.
            ShapeNode firstPageM = new ShapeNode();
            firstPageM.Shape = Shapes.Interrupt;
            firstPageM.Brush = Brushes.DeepSkyBlue;
            firstPageM.ToolTip = "First Page";
            firstPageM.SetRect(new Rect(this.ActualWidth - 110, this.ActualHeight - 255, 60, 60), false);
            // The 180 degree rotation and the tooltip are the only differences from the LastPage
            // marker, which uses the same shape and position.
            firstPageM.RotationAngle = 180;
            this.Nodes.Add(firstPageM);
        }
        /// <summary>
        /// 翻到末页
        /// </summary>
        public void LastPage_Excuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Same shape, colour and position as the FirstPage marker, but without rotation.
            ShapeNode lastPageM = new ShapeNode();
            lastPageM.Shape = Shapes.Interrupt;
            lastPageM.Brush = Brushes.DeepSkyBlue;
            lastPageM.ToolTip = "Last Page";
            lastPageM.SetRect(new Rect(this.ActualWidth - 110, this.ActualHeight - 255, 60, 60), false);
            this.Nodes.Add(lastPageM);
        }
        /// <summary>
        /// 上一页
        /// </summary>
        public void PreviousPage_Excuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Uses the Arrow3 shape at the same bottom-right position as the other page markers.
            ShapeNode previousPageM = new ShapeNode();
            previousPageM.Shape = Shapes.Arrow3;
            previousPageM.Brush = Brushes.DeepSkyBlue;
            previousPageM.ToolTip = "Previous Page";
            previousPageM.SetRect(new Rect(this.ActualWidth - 110, this.ActualHeight - 255, 60, 60), false);
            // The rotation turns this arrow the opposite way from the NextPage marker, which is
            // otherwise identical.
            previousPageM.RotationAngle = 180;
            this.Nodes.Add(previousPageM);
        }
        /// <summary>
        /// 下一页
        /// </summary>
        public void NextPage_Excuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Same as the PreviousPage marker, but unrotated.
            ShapeNode nextPageM = new ShapeNode();
            nextPageM.Shape = Shapes.Arrow3;
            nextPageM.Brush = Brushes.DeepSkyBlue;
            nextPageM.ToolTip = "Next Page";
            nextPageM.SetRect(new Rect(this.ActualWidth - 110, this.ActualHeight - 255, 60, 60), false);
            this.Nodes.Add(nextPageM);
        }
        /// <summary>
        /// 插入图片
        /// </summary>
        public void InsertPic_Excuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Lets the user pick one image file and adds it as a QImageNode at (50, 50).
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Filter = "Files (*.jpg)|*.jpg|Files (*.jpeg)|*.jpeg|Files (*.png)|*.png|Files (*.gif)|*.gif|Files (*.bmp)|*.bmp";
            // Cancelling the dialog yields false, so nothing is loaded or added.
            if (dlg.ShowDialog().Value)
            {
                Image img = new Image();
                // This BitmapImage is used only to learn the picture's size. With CacheOption
                // OnLoad the whole file is read during EndInit, so the stream is not held open
                // afterwards.
                BitmapImage bmpImg = new BitmapImage();
                bmpImg.BeginInit();
                bmpImg.UriSource = new Uri(dlg.FileName, UriKind.RelativeOrAbsolute);
                bmpImg.CacheOption = BitmapCacheOption.OnLoad;
                bmpImg.EndInit();
                img.Source = bmpImg;
                // Each side is capped on its own without keeping the aspect ratio. A 1000 by 100
                // image becomes 303 by 100, and a 200 by 500 image becomes 200 by 232.
                double width = 303;
                double height = 232;
                if (img.Source.Width < 303.0)
                {
                    width = img.Source.Width;
                }
                if (img.Source.Height < 232.0)
                {
                    height = img.Source.Height;
                }
                // The node receives the file path through ImageFile. The Image and BitmapImage
                // above serve only to compute the size.
                QImageNode qImageNode = new QImageNode();
                qImageNode.SetBounds(new Rect(50, 50, width, height), false, false);
                qImageNode.ImageFile = dlg.FileName;
                this.Nodes.Add(qImageNode);
            }
        }
        /// <summary>
        /// 设置（未知）
        /// </summary>
        public void Set_Excuted(object sender, ExecutedRoutedEventArgs e)
        {
        }
        /// <summary>
        /// 锁定图形
        /// </summary>
        public void Lock_Excuted(object sender, ExecutedRoutedEventArgs e)
        {
            // With nothing active the command does nothing.
            if (this.ActiveItem == null)
                return;
            //如果图形存在于组合中
            if (this.ActiveItem.SubordinateGroup != null)
            {
                // When the active item masters a group, it is locked only if it is a ShapeNode. An
                // active group master of another type is left unlocked.
                ShapeNode shapeNode = this.ActiveItem as ShapeNode;
                if (shapeNode != null && shapeNode.SubordinateGroup != null)
                {
                    shapeNode.Locked = true;
                }
            }
            //如果图形不存在于组合中
            else
            {
                // An item that masters no group is locked directly, whatever its type.
                this.ActiveItem.Locked = true;
            }
        }
        /// <summary>
        /// 网格取消显示
        /// </summary>
        public void UnGrid_Excuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Hides the grid and also stops snapping to it, which Grid_Excuted turned on.
            this.ShowGrid = false;
            this.AlignToGrid = false;
        }
        /// <summary>
        /// 网格显示
        /// </summary>
        private void Grid_Excuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Shows a line grid and turns on snapping in one step. UnGrid_Excuted undoes both.
            this.ShowGrid = true;
            this.GridStyle = GridStyle.Lines;
            this.AlignToGrid = true;
        }
        private void BackGroudColor_Excuted(object sender, ExecutedRoutedEventArgs e)
        {
        }

        private void ClearBackGroud_Excuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Removes the background picture and resets the background brush to plain white.
            this.BackgroundImage = null;
            this.BackBrush = Brushes.White;
        }
        private void Open_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Offers xml and qbf files. OpenTo decides by extension what to do with the chosen
            // path.
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Filter = "Files (*.xml)|*.xml|ZalverexBoard (*.qbf)|*.qbf";
            // Cancelling returns false, so OpenTo is not called.
            if (dlg.ShowDialog().Value)
            {
                try
                {
                    OpenTo(dlg.FileName);
                }
                catch (Exception exc)
                {
                    // OpenTo reports its own failures. This catch only shows the message of
                    // anything that escapes it.
                    QMessageBox.Show(exc.Message, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }
        private void Save_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The dialog offers xml, png, pdf and qbf. SaveTo additionally handles bmp, jpg, jpeg
            // and gif when a caller passes such a path directly.
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.Filter = "Files (*.xml)|*.xml|Files (*.png)|*.png|Files (*.pdf)|*.pdf|ZalverexBoard (*.qbf)|*.qbf";
            if (dlg.ShowDialog().Value)
            {
                SaveTo(dlg.FileName);
            }
        }
        /// <summary>
        /// Picks the output format from the file extension, compared in lower case. Raster formats
        /// render the canvas with CreateImage(100) and encode a single frame. Xml and pdf use the
        /// library's own writers. qbf and any extension not listed write nothing and show no
        /// message. Every exception is turned into a warning box, so callers never see it.
        /// </summary>
        public void SaveTo(string fileName)
        {
            try
            {
                // Despite its name, ext holds the path without its extension. For "C:\a\board.png"
                // it is "C:\a\board", and the Replace on the next line leaves "png". A path with
                // no dot makes LastIndexOf return -1, so Substring throws and the catch below
                // shows the error.
                string ext = fileName.Substring(0, fileName.LastIndexOf("."));
                // Lower-casing lets "Board.PNG" reach the "png" case.
                string strFileType = fileName.Replace(ext + ".", "").ToLower();

                switch (strFileType)
                {
                    // A qbf name is accepted but nothing is written to disk.
                    case "qbf":
                        {
                            break;
                        }
                    case "png":
                        {
                            // The canvas is rendered once by CreateImage and wrapped as the only
                            // frame of the PNG.
                            var png = new System.Windows.Media.Imaging.PngBitmapEncoder();
                            png.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(this.CreateImage(100)));
                            // FileMode.Create truncates an existing file. The using block closes
                            // the stream even when Save throws.
                            using (FileStream fs = new FileStream(fileName, FileMode.Create))
                            {
                                png.Save(fs);
                            }
                            break;
                        }
                    case "xml":
                        {
                            // Xml goes through the library's SaveToXml, the counterpart of
                            // LoadFromXml in OpenTo.
                            this.SaveToXml(fileName);
                            break;
                        }
                    case "bmp":
                        {
                            var bmp = new System.Windows.Media.Imaging.BmpBitmapEncoder();
                            bmp.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(this.CreateImage(100)));
                            using (FileStream fs = new FileStream(fileName, FileMode.Create))
                            {
                                bmp.Save(fs);
                            }
                            break;
                        }
                    // jpg and jpeg share one case, so both spellings produce the same JPEG output.
                    case "jpg":
                    case "jpeg":
                        {
                            var bmp = new System.Windows.Media.Imaging.JpegBitmapEncoder();
                            bmp.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(this.CreateImage(100)));
                            using (FileStream fs = new FileStream(fileName, FileMode.Create))
                            {
                                bmp.Save(fs);
                            }
                            break;
                        }
                    case "gif":
                        {
                            // Like the other raster cases, this writes a single-frame GIF of the
                            // rendered canvas.
                            System.Windows.Media.Imaging.BitmapEncoder outputGif_Encoder = new System.Windows.Media.Imaging.GifBitmapEncoder();
                            outputGif_Encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(this.CreateImage(100)));
                            using (var fileStream = new FileStream(fileName, FileMode.Create))
                            {
                                outputGif_Encoder.Save(fileStream);
                            }
                            break;
                        }
                    case "pdf":
                        {
                            // The library's PDF exporter writes the whole diagram to fileName with
                            // A4 portrait page settings.
                            MindFusion.Diagramming.Wpf.Export.PdfExporter exporter = new MindFusion.Diagramming.Wpf.Export.PdfExporter();
                            exporter.PageSize = MindFusion.Pdf.PageSize.A4;
                            exporter.PageOrientation = MindFusion.Pdf.PageOrientation.Portrait;
                            exporter.Export(this, fileName);
                            break;
                        }
                }
            }
            catch (Exception exc)
            {
                // Any failure here, such as a locked file, an access error or the no-dot path
                // case, ends in this warning box.
                QMessageBox.Show(exc.Message, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
            }

        }
        /// <summary>
        /// Reads a saved board from disk. Only xml files are loaded. qbf and pptx are accepted but
        /// ignored without any message, and any other extension gets an error message.
        /// </summary>
        public void OpenTo(string fileName)
        {
            try
            {
                string ext = fileName.Substring(0, fileName.LastIndexOf("."));
                // Same extension split as in SaveTo. Here the result is trimmed and lower-cased
                // inside the switch, so " XML" also matches.
                string strFileType = fileName.Replace(ext + ".", "");
                switch (strFileType.Trim().ToLower())
                {
                    case "xml":
                        {
                            // Loads the diagram through the library's LoadFromXml. Files written
                            // by SaveTo's xml case are read back here.
                            this.LoadFromXml(fileName);
                            break;
                        }
                    // These two types fall through to a plain break, so opening them changes
                    // nothing.
                    case "qbf":
                    case "pptx":
                        {
                            break;
                        }
                    default:
                        {
                            // Shown for every extension not named above, for example png.
                            QMessageBox.Show("Import file type error!", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                            break;
                        }
                }
            }
            catch (Exception exc)
            {
                // Errors thrown while reading, such as a malformed file, surface as a warning
                // instead of propagating.
                QMessageBox.Show(exc.Message, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
        private void SaveAs_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Behaves exactly like Save_Executed: same filter, then SaveTo with the chosen name.
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.Filter = "Files (*.xml)|*.xml|Files (*.png)|*.png|Files (*.pdf)|*.pdf|ZalverexBoard (*.qbf)|*.qbf";
            if (dlg.ShowDialog().Value)
            {
                SaveTo(dlg.FileName);
            }
        }
        private void Print_Executed(object sender, ExecutedRoutedEventArgs e)
        {
        }
        private void SendToBack_Excuted(object sender, ExecutedRoutedEventArgs e)
        {
            // With nothing active the command does nothing.
            if (this.ActiveItem == null)
                return;
            //如果图形存在于组合中
            if (this.ActiveItem.SubordinateGroup != null)
            {
                // A group master made by Group_Executed is a ShapeNode, so this cast succeeds for
                // such groups. A master of any other type is not moved at all.
                ShapeNode shapeNode = this.ActiveItem as ShapeNode;
                if (shapeNode != null && shapeNode.SubordinateGroup != null)
                {
                    // The attached nodes are copied into a list first, so the loop works on a
                    // snapshot. Changes that the z-order calls make to the group's own collection
                    // cannot disturb it.
                    List<DiagramNode> nodeList = new List<DiagramNode>();
                    foreach (DiagramNode node in shapeNode.SubordinateGroup.AttachedNodes)
                    {
                        nodeList.Add(node);
                    }
                    foreach (DiagramNode node in nodeList)
                    {
                        // Each child is sent to the bottom in turn, and the master last. The
                        // master ends up lowest, just below the children, and the group keeps its
                        // members together.
                        node.ZBottom(true);
                    }
                    shapeNode.ZBottom(true);
                }
            }
            //如果图形不存在于组合中
            else
            {
                // An item that masters no group is sent to the bottom directly.
                this.ActiveItem.ZBottom(true);
            }
        }
        private void SendBackward_Excuted(object sender, ExecutedRoutedEventArgs e)
        {
            // With nothing active the command does nothing.
            if (this.ActiveItem == null)
                return;
            //如果图形存在于组合中
            if (this.ActiveItem.SubordinateGroup != null)
            {
                ShapeNode shapeNode = this.ActiveItem as ShapeNode;
                if (shapeNode != null && shapeNode.SubordinateGroup != null)
                {
                    // Snapshot of the group members, taken for the same reason as in
                    // SendToBack_Excuted.
                    List<DiagramNode> nodeList = new List<DiagramNode>();
                    foreach (DiagramNode node in shapeNode.SubordinateGroup.AttachedNodes)
                    {
                        nodeList.Add(node);
                    }
                    foreach (DiagramNode node in nodeList)
                    {
                        // Every child moves down one level before the master does, so all members
                        // shift by one step together.
                        node.ZLevelDown(true);
                    }
                    shapeNode.ZLevelDown(true);
                }
            }
            //如果图形不存在于组合中
            else
            {
                this.ActiveItem.ZLevelDown(true);
            }
        }
        private void BringToFront_Excuted(object sender, ExecutedRoutedEventArgs e)
        {
            // With nothing active the command does nothing.
            if (this.ActiveItem == null)
                return;
            //如果图形存在于组合中
            if (this.ActiveItem.SubordinateGroup != null)
            {
                ShapeNode shapeNode = this.ActiveItem as ShapeNode;
                if (shapeNode != null && shapeNode.SubordinateGroup != null)
                {
                    // Snapshot of the group members, as in the other z-order handlers.
                    List<DiagramNode> nodeList = new List<DiagramNode>();
                    foreach (DiagramNode node in shapeNode.SubordinateGroup.AttachedNodes)
                    {
                        nodeList.Add(node);
                    }
                    foreach (DiagramNode node in nodeList)
                    {
                        // Children go to the top one after another, and then the master. The
                        // master ends up highest, directly above its children.
                        node.ZTop(true);
                    }
                    shapeNode.ZTop(true);
                }
            }
            //如果图形不存在于组合中
            else
            {
                this.ActiveItem.ZTop(true);
            }
        }
        private void BringForward_Excuted(object sender, ExecutedRoutedEventArgs e)
        {
            // With nothing active the command does nothing.
            if (this.ActiveItem == null)
                return;
            //如果图形存在于组合中
            if (this.ActiveItem.SubordinateGroup != null)
            {
                ShapeNode shapeNode = this.ActiveItem as ShapeNode;
                if (shapeNode != null && shapeNode.SubordinateGroup != null)
                {
                    // Snapshot of the group members, as in the other z-order handlers.
                    List<DiagramNode> nodeList = new List<DiagramNode>();
                    foreach (DiagramNode node in shapeNode.SubordinateGroup.AttachedNodes)
                    {
                        nodeList.Add(node);
                    }
                    foreach (DiagramNode node in nodeList)
                    {
                        // Every child moves up one level before the master does, so the group
                        // keeps its relative order.
                        node.ZLevelUp(true);
                    }
                    shapeNode.ZLevelUp(true);
                }
            }
            //如果图形不存在于组合中
            else
            {
                this.ActiveItem.ZLevelUp(true);
            }
        }
        private void Paste_Executed(object sender, ExecutedRoutedEventArgs e)
        {
        }
        /// <summary>
        /// 复制
        /// </summary>
        private void Copy_Executed(object sender, ExecutedRoutedEventArgs e)
        {
        }
        /// <summary>
        /// 剪切
        /// </summary>
        private void Cut_Executed(object sender, ExecutedRoutedEventArgs e)
        {
        }
        /// <summary>
        /// 删除
        /// </summary>
        private void Delete_Executed(object sender, ExecutedRoutedEventArgs e)
        {

            // With nothing active the command does nothing.
            if (this.ActiveItem == null)
                return;
            //如果图形存在于组合中
            ShapeNode shapeNode = this.ActiveItem as ShapeNode;
            // Unlike the z-order handlers, this tests the cast directly. A group master that is
            // not a ShapeNode therefore goes to the else branch and is removed from Items on its
            // own.
            if (shapeNode != null && shapeNode.SubordinateGroup != null)
            {
                // The group members are copied first, because Detach takes each node out of the
                // group while the loop runs.
                List<DiagramNode> nodeList = new List<DiagramNode>();
                foreach (DiagramNode node in shapeNode.SubordinateGroup.AttachedNodes)
                {
                    nodeList.Add(node);
                }
                foreach (DiagramNode node in nodeList)
                {
                    // Each member is locked, detached from the master and removed from Nodes
                    // before the master itself is removed.
                    node.Locked = true;
                    node.Detach();
                    this.Nodes.Remove(node);
                }
                this.Nodes.Remove(shapeNode);
            }
            //如果图形不存在于组合中
            else
            {
                // Removes a single ungrouped item, whether it is a node or any other item.
                this.Items.Remove(this.ActiveItem);
            }
        }
        /// <summary>
        /// 组合
        /// </summary>
        private void Group_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Nothing happens unless some item is active.
            if (this.ActiveItem == null)
                return;
            //将所有选中的图形放入一个组合节点
            ShapeNode gNode = this.Factory.CreateShapeNode(Selection.Bounds);
            // The group master is an invisible ShapeNode covering the selection bounds. It is
            // pushed to the bottom so it lies under the shapes it holds.
            gNode.Transparent = true;
            gNode.ZBottom(true);
            // Nodes are attached only when at least two are selected.
            if (Selection.Nodes.Count > 1)
            {
                foreach (DiagramNode dn in Selection.Nodes)
                {
                    // Each selected node is attached at the master's top-left corner, so moving
                    // the master carries it along.
                    dn.AttachTo(gNode, AttachToNode.TopLeft);
                }
                //让图形跟随组合节点旋转
                gNode.SubordinateGroup.FollowMasterRotation = GroupRotation.FollowAll;
                //锁住图形
                foreach (DiagramNode dn in gNode.SubordinateGroup.AttachedNodes)
                {
                    // Members are locked so they cannot be dragged on their own. Ungroup_Executed
                    // unlocks them again.
                    dn.Locked = true;
                }
                //组合节点被删除时，自动删除图形
                gNode.SubordinateGroup.AutoDeleteItems = true;
            }
        }
        /// <summary>
        /// 组合撤销
        /// </summary>
        private void Ungroup_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Nothing happens unless some item is active.
            if (this.ActiveItem == null)
                return;
            // Only a ShapeNode master with a group is split. Any other active item is ignored.
            ShapeNode shapeNode = this.ActiveItem as ShapeNode;
            if (shapeNode != null && shapeNode.SubordinateGroup != null)
            {
                // A snapshot is taken because Detach changes the group's member list during the
                // loop.
                List<DiagramNode> nodeList = new List<DiagramNode>();
                foreach (DiagramNode node in shapeNode.SubordinateGroup.AttachedNodes)
                {
                    nodeList.Add(node);
                }
                foreach (DiagramNode node in nodeList)
                {
                    //解除图形的锁定
                    node.Locked = false;
                    //将图形从组合节点分离
                    node.Detach();
                }
                //删除组合节点
                this.Nodes.Remove(shapeNode);
            }
        }
        /// <summary>
        /// 撤销
        /// </summary>
        private void Undo_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Undo is enabled in InitCanvas with a history capacity of int.MaxValue.
            this.UndoManager.Undo();
        }
        /// <summary>
        /// 恢复
        /// </summary>
        private void Redo_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Reapplies the last action that Undo reverted.
            this.UndoManager.Redo();
        }
        /// <summary>
        /// 设置画笔为鼠标
        /// </summary>
        private void PenType_Select_Excuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Restores plain selecting and moving with the arrow cursor, as set up in the PenType
            // setter.
            this.PenType = PenType.Selector;
        }
        /// <summary>
        /// 设置画笔为操作
        /// </summary>
        private void PenType_Operator_Excuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Operator mode is the one in which touch manipulation and delete-button suppression
            // take effect.
            this.PenType = PenType.Operator;
        }
        /// <summary>
        /// 设置画笔为笔
        /// </summary>
        private void PenType_Pen_Excuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Installs PenBehavior with PenNode strokes. Colour and width are kept by the PenColor
            // and PenWidth properties and by PenBehavior's last-used values.
            this.PenType = PenType.Pen;
        }
        /// <summary>
        /// 设置画笔为荧光笔
        /// </summary>
        private void PenType_Highlighter_Excuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Draws PenNode strokes like the pen, with the highlighter cursor.
            this.PenType = PenType.Highlighter;
        }
        /// <summary>
        /// 设置画笔为橡皮
        /// </summary>
        private void PenType_Eraser_Excuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Installs EraserBehavior, which keeps PenNode as its custom node type.
            this.PenType = PenType.Eraser;
        }
        /// <summary>
        /// 设置画笔为橡皮檫
        /// </summary>
        private void PenType_ObjectEraser_Excuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Installs ObjectEraserBehavior with no custom node type.
            this.PenType = PenType.ObjectEraser;
        }
        /// <summary>
        /// 画三角形
        /// </summary>
        private void PenType_Triangle_Excuted(object sender, ExecutedRoutedEventArgs e)
        {
            // This and the other polygon and circle modes all share SimpleGraphBehavior. The
            // chosen shape is told apart only by the PenType value.
            this.PenType = PenType.Triangle;
        }
        /// <summary>
        /// 画矩形
        /// </summary>
        private void PenType_Square_Excuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Shares SimpleGraphBehavior and SimpleGraphNode with the other shape modes.
            this.PenType = PenType.Square;
        }
        /// <summary>
        /// 画圆
        /// </summary>
        private void PenType_Circle_Excuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Shares SimpleGraphBehavior and SimpleGraphNode with the other shape modes.
            this.PenType = PenType.Circle;
        }
        /// <summary>
        /// 设置画笔为线条
        /// </summary>
        private void PenType_Line_Excuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Uses PenBehavior like the pen, but with LineNode as the node type.
            this.PenType = PenType.Line;
        }
        /// <summary>
        /// 画五边形
        /// </summary>
        private void PenType_Pentagon_Excuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Shares SimpleGraphBehavior and SimpleGraphNode with the other shape modes.
            this.PenType = PenType.Pentagon;
        }
        /// <summary>
        /// 画六边形
        /// </summary>
        private void PenType_Hexagon_Excuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Shares SimpleGraphBehavior and SimpleGraphNode with the other shape modes.
            this.PenType = PenType.Hexagon;
        }
        /// <summary>
        /// 画五角星
        /// </summary>
        private void PenType_FivePointedStar_Excuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Shares SimpleGraphBehavior and SimpleGraphNode with the other shape modes.
            this.PenType = PenType.FivePointedStar;
        }
        /// <summary>
        /// 清除当前页
        /// </summary>
        private void ClearPage_Excuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Clears the page through the library's ClearAll.
            this.ClearAll();
        }
        #endregion
        #endregion
        #endregion

        /// <summary>
        /// Looks up a colour by name among the static properties of Colors, ignoring case. "red"
        /// and "RED" both give Colors.Red. An unknown name gives Colors.Transparent, and a null
        /// name throws on name.Equals.
        /// </summary>
        public static Color GetColorFromName(string name)
        {
            foreach (PropertyInfo prop in typeof(Colors).GetProperties())
            {
                if (name.Equals(prop.Name, StringComparison.OrdinalIgnoreCase))
                {
                    // The properties are static, so reflection ignores the target argument, and
                    // the new Color passed here has no effect on the result.
                    return (Color)prop.GetValue(new Color(), null);
                }
            }
            return Colors.Transparent;
        }
        #region TextBox
        /// <summary>
        /// Mouse-down position, recorded only in InsertTextBox mode. OnMouseLeftButtonUp and
        /// UpdateDiagramAdorner measure the drag from it.
        /// </summary>
        private Point startP;
        /// <summary>
        /// Release position of the last left button up, recorded in every mode.
        /// </summary>
        private Point endP;
        /// <summary>
        /// Set on each left button down: true when a text-box insertion starts away from existing
        /// text boxes, false otherwise.
        /// </summary>
        private bool IsCreated;
        /// <summary>
        /// Set to true by OnNodeModified whenever a node modification is reported.
        /// </summary>
        private bool IsAdjusted;
        private bool IsFirstLostFocus;
        /// <summary>
        /// Most recent text-editor adorner. The lost-focus handler reads its rendered size when
        /// building the QRichTextBox node.
        /// </summary>
        private UIElementAdorner<RichTextBoxAdorner> rtbAdorner;
        /// <summary>
        /// Gray rubber-band rectangle built by ShowDiagramAdorner. border is its child, and
        /// UpdateDiagramAdorner resizes it.
        /// </summary>
        private UIElementAdorner<Border> diagramAdorner;
        private Border border;
        /// <summary>
        /// Top-left corner of the text box being inserted. It equals the mouse-down point.
        /// </summary>
        private Point _insertPoint;

        /// <summary>
        /// The base handler runs first, so the library processes the press before the text-box
        /// logic looks at it.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // In InsertTextBox mode the press point is stored, and a press on an existing
            // QRichTextBox is marked as not creating a new box.
            if (this.PenType == PenType.InsertTextBox)
            {
                startP = e.GetPosition(this);
                DiagramNode node = this.GetNodeAt(e.GetPosition(this));
                if (node != null && node is QRichTextBox)
                {
                    IsCreated = false;
                    return;
                }
                IsCreated = true;
                _insertPoint = startP;
                return;
            }
            // Every other mode leaves IsCreated false.
            IsCreated = false;
        }
        /// <summary>
        /// Runs in every mode. It first removes any rubber-band rectangle, then may open a text
        /// editor whose size comes from the drag distance.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            endP = e.GetPosition(this);
            RemoveDiagramAdorner();
            DiagramNode node = this.GetNodeAt(e.GetPosition(this));
            // A release over an existing QRichTextBox with less than 3 units of horizontal drag is
            // treated as a plain click on it, and no new editor opens.
            if (node is QRichTextBox && Math.Abs(startP.X - endP.X) < 3)
            {
                return;
            }
            if (this.PenType == PenType.InsertTextBox)
            {
                // A drag narrower than 3 units gives width 100, and a drag shorter than 25 units
                // gives height 25. Press (10,10) and release (12,40) gives 100 by 30; press
                // (10,10) and release (200,20) gives 190 by 25.
                double width = Math.Abs(endP.X - startP.X) < 3 ? 100 : Math.Abs(endP.X - startP.X);
                double height = Math.Abs(startP.Y - endP.Y) < 25 ? 25 : Math.Abs(startP.Y - endP.Y);
                // The editor is anchored at the press point. Because Math.Abs is used, dragging up
                // or left still grows the box right and down from there.
                ShowRichTextBoxAdorner(_insertPoint, width, height);
            }
        }
        protected override void OnNodeModified(NodeEventArgs e)
        {
            // Records that the library reported a node modification by setting IsAdjusted.
            IsAdjusted = true;
        }
        /// <summary>
        /// 在指定位置显示文本输入框
        /// </summary>
        private void ShowRichTextBoxAdorner(Point rc, double width, double height)
        {
            // Any open editor is removed first, so only one text editor floats over the canvas at
            // a time.
            AdornerLayer myLayer = AdornerLayer.GetAdornerLayer(this);
            Adorner[] adorners = myLayer.GetAdorners(this);
            if (adorners != null && adorners.Length > 0)
            {
                foreach (Adorner adorner in adorners)
                {
                    if (adorner is UIElementAdorner<RichTextBoxAdorner>)
                    {
                        myLayer.Remove(adorner);
                    }
                }
            }
            // The new adorner replaces the field value. The lost-focus handler reads the field
            // when it runs, not when it is attached.
            rtbAdorner = new UIElementAdorner<RichTextBoxAdorner>(this);
            RichTextBoxAdorner textBox = new RichTextBoxAdorner(null);
            textBox.Width = width;
            textBox.Height = height;
            rtbAdorner.Child = textBox;
            // Places the editor at the insert point in canvas coordinates.
            rtbAdorner.SetOffsets(rc.X, rc.Y);
            // On every focus loss a QRichTextBox is built from the editor's formatted text, sized
            // to the adorner. If the editor already produced a node, that node gets the new text
            // and the editor's RTBSize instead, so repeated focus losses do not duplicate it.
            // Otherwise the node is added only when the text is not blank.
            textBox.RTBLostFocus += (obj, node, self) =>
            {
                QRichTextBox textNode = new QRichTextBox(obj.FormatText);
                textNode.SetBounds(new Rect(rc.X, rc.Y, rtbAdorner.ActualWidth, rtbAdorner.ActualHeight), false, false);
                // self.Node is set after the first successful add, which moves later focus losses
                // into this update branch.
                if (self.Node != null)
                {
                    self.Node.FormatText = obj.FormatText;
                    self.Node.SetBounds(new Rect(self.Node.Bounds.X, self.Node.Bounds.Y, self.RTBSize.Width, self.RTBSize.Height), false, false);
                }
                else if (!obj.Text.Equals(Environment.NewLine) && !string.IsNullOrEmpty(textNode.RTBText))
                {
                    this.Nodes.Add(textNode);
                    // Remembers the added node so later edits in the same editor update it.
                    self.Node = textNode;
                }
                // While InsertTextBox mode is still active the editor stays open for further
                // typing. In any other mode it is closed here.
                if (this.PenType != PenType.InsertTextBox)
                {
                    RemoveRichTextBoxAdorner();
                }
            };
            myLayer.Add(rtbAdorner);
        }
        /// <summary>
        /// Closes every text-editor adorner on the canvas. Nodes that the editors already created
        /// stay in place.
        /// </summary>
        public void RemoveRichTextBoxAdorner()
        {
            AdornerLayer myLayer = AdornerLayer.GetAdornerLayer(this);
            Adorner[] adorners = myLayer.GetAdorners(this);
            if (adorners != null && adorners.Length > 0)
            {
                foreach (Adorner adorner in adorners)
                {
                    if (adorner is UIElementAdorner<RichTextBoxAdorner>)
                    {
                        myLayer.Remove(adorner);
                    }
                }
            }
        }
        /// <summary>
        /// Replaces any existing rubber-band adorner with a gray 1-unit border of the given size at
        /// rc.
        /// </summary>
        private void ShowDiagramAdorner(Point rc, double width, double height)
        {
            AdornerLayer myLayer = AdornerLayer.GetAdornerLayer(this);
            Adorner[] adorners = myLayer.GetAdorners(this);
            if (adorners != null && adorners.Length > 0)
            {
                foreach (Adorner adorner in adorners)
                {
                    if (adorner is UIElementAdorner<Border>)
                    {
                        myLayer.Remove(adorner);
                    }
                }
            }
            diagramAdorner = new UIElementAdorner<Border>(this);
            border = new Border();
            border.BorderBrush = Brushes.Gray;
            border.BorderThickness = new Thickness(1);
            border.Width = width;
            border.Height = height;
            diagramAdorner.Child = border;
            diagramAdorner.SetOffsets(rc.X, rc.Y);
            myLayer.Add(diagramAdorner);
        }
        /// <summary>
        /// Resizes the rubber band to the distance from startP while its offset stays put. Start
        /// (100,100) and pointer (40,130) give 60 by 30, drawn right and down from the original
        /// corner.
        /// </summary>
        private void UpdateDiagramAdorner(Point moveP)
        {
            if (diagramAdorner != null && border != null)
            {
                border.Width = Math.Abs(moveP.X - startP.X);
                border.Height = Math.Abs(moveP.Y - startP.Y);
            }
        }
        /// <summary>
        /// Removes every rubber-band adorner. OnMouseLeftButtonUp calls it on each left-button
        /// release.
        /// </summary>
        public void RemoveDiagramAdorner()
        {
            AdornerLayer myLayer = AdornerLayer.GetAdornerLayer(this);
            Adorner[] adorners = myLayer.GetAdorners(this);
            if (adorners != null && adorners.Length > 0)
            {
                foreach (Adorner adorner in adorners)
                {
                    if (adorner is UIElementAdorner<Border>)
                    {
                        myLayer.Remove(adorner);
                    }
                }
            }
        }
        #endregion
        #region PropertyName
        /// <summary>
        /// Default colour is black. Every change raises PenPropertyRoutedEvent through
        /// OnPenPropertyChanged.
        /// </summary>
        public static readonly DependencyProperty PenColorProperty = DependencyProperty.Register("PenColor", typeof(Color), typeof(QCanvas),
            new PropertyMetadata(Colors.Black, new PropertyChangedCallback(OnPenPropertyChanged)));

        /// <summary>
        /// Default width is 12.0. Changes raise the same routed event as PenColor.
        /// </summary>
        public static readonly DependencyProperty PenWidthProperty = DependencyProperty.Register("PenWidth", typeof(double), typeof(QCanvas),
            new PropertyMetadata(12.0, new PropertyChangedCallback(OnPenPropertyChanged)));

        /// <summary>
        /// Bubbles from the canvas to its ancestors whenever PenColor, PenWidth or FillPenImage
        /// changes.
        /// </summary>
        public static readonly RoutedEvent PenPropertyRoutedEvent =
            EventManager.RegisterRoutedEvent("PenPropertyRoutedEvent", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(QCanvas));
        /// <summary>
        /// The CLR event name differs from the routed event's registered name. Handlers added here
        /// are stored as routed-event handlers on PenPropertyRoutedEvent.
        /// </summary>
        public event RoutedEventHandler PropertyChangedEvent
        {
            add
            {
                AddHandler(PenPropertyRoutedEvent, value);
            }
            remove
            {
                RemoveHandler(PenPropertyRoutedEvent, value);
            }
        }
        private PenType _penType;
        /// <summary>
        /// Assigning a value, even the current one, clears the selection, sets the handle mode,
        /// closes text editors when the mode is not InsertTextBox, and installs the behavior, node
        /// type and cursor for the mode.
        /// </summary>
        public PenType PenType
        {
            get
            {
                return _penType;
            }
            set
            {
                _penType = value;
                // Clearing the selection on every switch keeps handles from a previous mode
                // visible only until the new mode starts.
                this.Selection.Clear();
                if (value == PenType.Operator)
                {
                    // In Operator mode modification starts from handles the library shows
                    // automatically, and disabled handles stay hidden. The other modes require
                    // selecting first and show disabled handles.
                    this.ModificationStart = ModificationStart.AutoHandles;
                    this.ShowDisabledHandles = false;
                }
                else
                {
                    this.ModificationStart = ModificationStart.SelectedOnly;
                    this.ShowDisabledHandles = true;
                }
                // Leaving InsertTextBox closes any floating editor. Text already turned into nodes
                // remains.
                if (value != PenType.InsertTextBox)
                {
                    AdornerLayer myLayer = AdornerLayer.GetAdornerLayer(this);
                    // GetAdornerLayer returns null when the canvas has no adorner layer above it,
                    // for example before it is placed in a window, so the editor cleanup is then
                    // skipped.
                    if (myLayer != null)
                    {
                        Adorner[] adorners = myLayer.GetAdorners(this);
                        //判断是否已经存在UIElementAdorner
                        if (adorners != null && adorners.Length > 0)
                        {
                            foreach (Adorner adorner in adorners)
                            {
                                if (adorner is UIElementAdorner<RichTextBoxAdorner>)
                                {
                                    myLayer.Remove(adorner);
                                }
                            }
                        }
                    }
                }
                // Each case sets the custom behavior object (null means the library's own
                // handling), the node type that behavior creates, and the cursor.
                switch (value)
                {
                    case PenType.Selector:
                        this.CustomBehavior = null;
                        this.CustomNodeType = null;
                        this.Behavior = Behavior.ModifyAll;
                        this.OverrideCursor = System.Windows.Input.Cursors.Arrow;
                        break;
                    case PenType.Operator:
                        this.CustomBehavior = null;
                        this.CustomNodeType = null;
                        this.Behavior = Behavior.ModifyAll;
                        this.OverrideCursor = System.Windows.Input.Cursors.SizeAll;
                        break;
                    case PenType.Roaming:
                        this.CustomBehavior = null;
                        this.CustomNodeType = null;
                        this.Behavior = Behavior.Pan;
                        this.OverrideCursor = System.Windows.Input.Cursors.Arrow;
                        break;
                    case PenType.Pen:
                        this.CustomBehavior = new PenBehavior(this);
                        this.CustomNodeType = typeof(PenNode);
                        // Each switch into a drawing mode builds a fresh Cursor from an embedded
                        // resource wrapped in a MemoryStream.
                        this.OverrideCursor = new System.Windows.Input.Cursor(new MemoryStream(Properties.Resources.Pen));
                        break;
                    // Shares PenBehavior and the pen cursor with Pen, but creates TexturePenNode
                    // strokes.
                    case PenType.TexturePen:
                        this.CustomBehavior = new PenBehavior(this);
                        this.CustomNodeType = typeof(TexturePenNode);
                        this.OverrideCursor = new System.Windows.Input.Cursor(new MemoryStream(Properties.Resources.Pen));
                        break;
                    // Same behavior and node type as Pen. AddPenNode halves the opacity of dots
                    // made in this mode.
                    case PenType.Highlighter:
                        this.CustomBehavior = new PenBehavior(this);
                        this.CustomNodeType = typeof(PenNode);
                        this.OverrideCursor = new System.Windows.Input.Cursor(new MemoryStream(Properties.Resources.Highlighter));
                        break;
                    case PenType.Eraser:
                        this.CustomBehavior = new EraserBehavior(this);
                        this.CustomNodeType = typeof(PenNode);
                        this.OverrideCursor = new System.Windows.Input.Cursor(new MemoryStream(Properties.Resources.Eraser));
                        break;
                    case PenType.ObjectEraser:
                        this.CustomBehavior = new ObjectEraserBehavior(this);
                        this.CustomNodeType = null;
                        this.OverrideCursor = new System.Windows.Input.Cursor(new MemoryStream(Properties.Resources.ObjectEraser));
                        break;
                    // The six shape modes fall through to one case. They differ only in the
                    // PenType value, which stays readable while the shape is drawn.
                    case PenType.Circle:
                    case PenType.Triangle:
                    case PenType.Square:
                    case PenType.Pentagon:
                    case PenType.Hexagon:
                    case PenType.FivePointedStar:
                        this.CustomBehavior = new SimpleGraphBehavior(this);
                        this.CustomNodeType = typeof(SimpleGraphNode);
                        this.OverrideCursor = new System.Windows.Input.Cursor(new MemoryStream(Properties.Resources.Draw));
                        break;
                    case PenType.Line:
                        this.CustomBehavior = new PenBehavior(this);
                        this.CustomNodeType = typeof(LineNode);
                        this.OverrideCursor = new System.Windows.Input.Cursor(new MemoryStream(Properties.Resources.Draw));
                        break;
                    // InsertTextBox and any other value not listed above end up in Behavior.Custom
                    // with no custom behavior. This leaves the mouse overrides above to handle
                    // text-box insertion.
                    default:
                        this.CustomBehavior = null;
                        this.CustomNodeType = null;
                        this.Behavior = Behavior.Custom;
                        this.OverrideCursor = System.Windows.Input.Cursors.Arrow;
                        break;
                }
            }
        }
        public System.Windows.Media.Color PenColor
        {
            get
            {
                // Reads the dependency property, so values set through binding or styles are
                // returned too.
                return (Color)GetValue(PenColorProperty);
            }
            set
            {
                SetValue(PenColorProperty, value);
            }
        }
        [System.ComponentModel.DefaultValue(typeof(double), "2.0")]
        public double PenWidth
        {
            // Backed by PenWidthProperty, whose registered default is 12.0.
            get { return (double)GetValue(PenWidthProperty); }
            set { SetValue(PenWidthProperty, value); }
        }


        /// <summary>
        /// Transparency in percent. The field starts at 1.0, but Opacity is changed only when the
        /// setter runs.
        /// </summary>
        private double _diagramTransparent = 1.0;
        public double DiagramTransparent
        {
            get
            {
                return _diagramTransparent;
            }
            set
            {
                _diagramTransparent = value;
                // The integer cast truncates, and the 1.0 factor keeps the division in floating
                // point. 30 gives 0.7, 30.9 also gives 0.7, and 100 gives 0, an invisible canvas.
                // Without the factor, (100 - 30) / 100 would be the integer 0.
                double op = 1.0 * (100 - (int)_diagramTransparent) / 100;
                this.Opacity = op;
            }
        }
        #endregion

        /// <summary>
        /// Half the size of a handle square in CustomerHitTestAdjustmentHandles_2, which hit-tests
        /// a 20-unit square around each handle point.
        /// </summary>
        private int radius = 10;
        private int margin = 3;
        /// <summary>
        /// The order matters. InitializeComponent loads the markup, InitCanvas configures the
        /// diagram, Binding registers the commands, and the touch setup comes last.
        /// </summary>
        public QCanvas()
        {
            InitializeComponent();
            InitCanvas();
            Binding();
            IniManipulationProcessor();
        }
        /// <summary>
        /// Registers seven custom node classes with the library under the given tag names and ids
        /// 100 to 106. The library uses these when it saves or loads those item types.
        /// </summary>
        static QCanvas()
        {
            Diagram.RegisterItemClass(typeof(QThermometerNode), "my:QThermometerNode", 100);
            Diagram.RegisterItemClass(typeof(QCarGaugesNode), "my:QCarGaugesNode", 101);
            Diagram.RegisterItemClass(typeof(QClockNode), "my:QClockNode", 102);
            Diagram.RegisterItemClass(typeof(QCompassNode), "my:QCompassNode", 103);
            Diagram.RegisterItemClass(typeof(QEqualizerNode), "my:QEqualizerNode", 104);
            Diagram.RegisterItemClass(typeof(QFunctionsNode), "my:QFunctionsNode", 105);
            Diagram.RegisterItemClass(typeof(QResourceMonitorNode), "my:QResourceMonitorNode", 106);
        }

        #region Constant Variable
        /// <summary>
        /// Sets the diagram defaults. Nodes are not auto-selected after creation and can shrink to
        /// zero size. Undo is on with effectively unlimited history. The selection is drawn on top,
        /// in-place editing and grid snapping are off, and several nodes can be resized at once.
        /// </summary>
        private void InitCanvas()
        {
            this.SelectAfterCreate = false;
            this.CustomBehavior = null;
            this.CustomNodeType = null;
            this.Behavior = Behavior.ModifyAll;
            this.MinimumNodeSize = new System.Windows.Size(0, 0);
            this.ShapeHandlesStyle = MindFusion.Diagramming.Wpf.HandlesStyle.Resize;
            this.UndoManager.UndoEnabled = true;
            // A capacity of int.MaxValue keeps every undo record for the canvas's lifetime.
            this.UndoManager.History.Capacity = int.MaxValue;
            this.SelectionOnTop = true;
            this.AllowInplaceEdit = false;
            this.AlignToGrid = false;
            this.AllowMultipleResize = true;
            // Selection handlers apply the same delete-button rules as the activation handlers.
            this.NodeSelected += QCanvas_NodeSelected;
            this.NodeDeselected += QCanvas_NodeDeselected;

            //添加放大镜样式
            ResourceDictionary DrawingResource_Magnifier = Application.LoadComponent(new Uri("/Zalverex.JalteVio.Controls;component/Themes/Magnifier.xaml", UriKind.RelativeOrAbsolute)) as ResourceDictionary;
            // Application.Current must exist here, so the canvas can only be built inside a
            // running WPF Application. The loaded dictionary is merged into the application-wide
            // resources.
            Application.Current.Resources.MergedDictionaries.Add(DrawingResource_Magnifier);
            // The magnifier style comes from the "Magnifier" key of that dictionary.
            this.MagnifierStyle = DrawingResource_Magnifier["Magnifier"] as Style;
        }
        #endregion
        #region Event
        private void Diagram_NodeClicked(object sender, NodeEventArgs e)
        {
            // A click on a node first closes any open text editor, hiding its format bar before
            // removing it.
            AdornerLayer myLayer = AdornerLayer.GetAdornerLayer(this);
            Adorner[] adorners = myLayer.GetAdorners(this);
            if (adorners != null && adorners.Length > 0)
            {
                foreach (Adorner adorner in adorners)
                {
                    if (adorner is UIElementAdorner<RichTextBoxAdorner>)
                    {
                        (adorner as UIElementAdorner<RichTextBoxAdorner>).Child.HideFormatBar();
                        myLayer.Remove(adorner);
                    }
                }
            }
            //添加线条修改句柄
            if (this.PenType == PenType.Pen || this.PenType == PenType.Highlighter)
            {
                AddPenNode(e.MousePosition);
            }
            else
            {
                bool isUpper = false;
                if (
                    this.PenType == PenType.Eraser
                    ||
                    this.PenType == PenType.ObjectEraser
                    )
                {
                    // Eraser modes ignore node clicks here and leave the work to their behaviors.
                    return;
                }
                else if (
                    this.PenType == PenType.Circle
                    ||
                    this.PenType == PenType.FivePointedStar
                    ||
                    this.PenType == PenType.Hexagon
                    ||
                    this.PenType == PenType.InsertTextBox
                    ||
                    this.PenType == PenType.Line
                    ||
                    this.PenType == PenType.Pentagon
                    ||
                    this.PenType == PenType.Square
                    ||
                    this.PenType == PenType.Triangle
                    )
                {
                    // Drawing modes drop the selection so that clicking a node does not select it
                    // while a shape is being drawn.
                    this.Selection.Clear();
                }
                else if (this.PenType == PenType.Select || this.PenType == PenType.Operator)
                {
                    // Overlap resolution applies only when more than one node lies under the
                    // click. GetNodesAt is called again for the loop.
                    if (this.GetNodesAt(e.MousePosition).Count > 1)
                    {
                        foreach (DiagramNode node in this.GetNodesAt(e.MousePosition))
                        {
                            // Every node under the pointer is deselected, and the first one whose
                            // pixel under the pointer is not transparent is selected. isUpper
                            // makes sure only one gets selected. Non-image nodes always count as
                            // opaque, so the first such node in the returned order wins.
                            node.Selected = false;
                            if (!IsTransparent(node, e.MousePosition))
                            {
                                if (!isUpper)
                                {
                                    node.Selected = true;
                                    isUpper = true;
                                }
                            }
                        }
                    }
                }
            }
        }
        private void Diagram_InitializeNode(object sender, NodeEventArgs e)
        {
            DiagramNode node = e.Node;
            // Every node the library initializes gets resize handles and round line joins.
            node.HandlesStyle = MindFusion.Diagramming.Wpf.HandlesStyle.Resize;
            node.StrokeLineJoin = PenLineJoin.Round;
        }
        /// <summary>
        /// Diagram被点击后，清除之前Diagram被点击后绘制的Adorner
        /// </summary>
        /// <remarks>注意：Diagram绘制时会触发此事件，但ActiveItem为null</remarks>
        private void Diagram_Clicked(object sender, DiagramEventArgs e)
        {
            // Outside InsertTextBox mode, a click on the canvas closes any floating text editor.
            if (this.PenType != PenType.InsertTextBox)
            {
                AdornerLayer myLayer = AdornerLayer.GetAdornerLayer(this);
                Adorner[] adorners = myLayer.GetAdorners(this);
                if (adorners != null && adorners.Length > 0)
                {
                    foreach (Adorner adorner in adorners)
                    {
                        if (adorner is UIElementAdorner<RichTextBoxAdorner>)
                        {
                            myLayer.Remove(adorner);
                        }
                    }
                }
            }
            // In pen and highlighter modes a plain click on empty canvas also leaves a dot through
            // AddPenNode.
            if (this.PenType == PenType.Pen || this.PenType == PenType.Highlighter)
            {
                AddPenNode(e.MousePosition);
            }
        }
        private void QCanvas_NodeSelected(object sender, NodeEventArgs e)
        {
            // Same rules as Diagram_NodeActivated, with the "DocCamera" check folded into a single
            // condition.
            DiagramNode node = e.Node;
            if (node is QDoCameraNode)
            {
                QDoCameraNode qPhotoNode = node as QDoCameraNode;
                if (this.PenType != PenType.Operator && qPhotoNode.Name != "DocCamera")
                {
                    qPhotoNode.ShowDeleteButton();
                }
            }
            else if (node is QVideoNode)
            {
                QVideoNode qVideoNode = node as QVideoNode;
                if (this.PenType != PenType.Operator)
                {
                    qVideoNode.ShowDeleteButton();
                }
            }
            else if (node is QAudioNode)
            {
                QAudioNode qAudioNode = node as QAudioNode;
                if (this.PenType != PenType.Operator)
                {
                    qAudioNode.ShowDeleteButton();
                }
            }
            else if (node is QFlashNode)
            {
                QFlashNode qFlashNode = node as QFlashNode;
                if (this.PenType != PenType.Operator)
                {
                    qFlashNode.ShowDeleteButton();
                }
            }
            else if (node is QImageNode)
            {
                QImageNode qImageNode = node as QImageNode;
                if (this.PenType != PenType.Operator)
                {
                    qImageNode.ShowDeleteButton();
                }
            }
        }

        private void QCanvas_NodeDeselected(object sender, NodeEventArgs e)
        {
            // Hides the delete button on the five media types whatever the current mode.
            DiagramNode node = e.Node;
            if (node is QDoCameraNode)
            {
                (node as QDoCameraNode).HideDeleteButton();
            }
            else if (node is QVideoNode)
            {
                (node as QVideoNode).HideDeleteButton();
            }
            else if (node is QAudioNode)
            {
                (node as QAudioNode).HideDeleteButton();
            }
            else if (node is QFlashNode)
            {
                (node as QFlashNode).HideDeleteButton();
            }
            else if (node is QImageNode)
            {
                (node as QImageNode).HideDeleteButton();
            }
        }
        /// <summary>
        /// Set by CustomerHitTestAdjustmentHandles when the pointer is over an image's mirror
        /// handle. Every hit test clears it, and OnMouseUp acts on it.
        /// </summary>
        public bool ImageMirror
        {
            get;
            set;
        }
        /// <summary>
        /// Set by the hit test when the pointer is over the close badge of a mirrored image.
        /// OnMouseUp acts on it and clears it.
        /// </summary>
        public bool OnCloseButton
        {
            get;
            set;
        }
        /// <summary>
        /// The image node that the mirror or close flag refers to.
        /// </summary>
        public QImageNode MirrorImage
        {
            get;
            set;
        }
        /// <summary>
        /// Carries out what the last hit test recorded. Only one of the two flags can be set at a
        /// time, because the hit test returns right after setting either one.
        /// </summary>
        protected override void OnMouseUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            //在图片上镜像中心画镜像小圈
            if (ImageMirror && MirrorImage != null)
            {
                // UpdateLayout forces a layout pass, so the mirrored image is laid out before the
                // handler returns.
                MirrorImage.Mirror();
                MirrorImage.UpdateLayout();
            }
            if (OnCloseButton && MirrorImage != null)
            {
                MirrorImage.DoDelete();
                // Both close fields are cleared so a later mouse-up cannot delete again.
                // ImageMirror is reset by the next hit test.
                OnCloseButton = false;
                MirrorImage = null;
            }
        }
        /// <summary>
        /// 画图界面绘制层：绘制句柄
        /// </summary>
        private void Diagram_DrawAdjustmentHandles(object sender, DrawItemEventArgs e)
        {
            // Handle drawing is delegated to the custom routine below.
            CustomerDrawAdjustmentHandles(e);
        }
        /// <summary>
        /// 画图界面绘制层：测试句柄
        /// </summary>
        private void Diagram_HitTestAdjustmentHandles(object sender, HitTestEventArgs e)
        {
            // Handle hit testing is delegated to the custom routine below.
            CustomerHitTestAdjustmentHandles(e);
        }

        /// <summary>
        /// 根据旋转角度角度计算新的点
        /// </summary>
        /// <returns></returns>
        private Point RotatePointAt(Point point, Point pivot, double angle)
        {
            // Rotates point about pivot by angle degrees. The hit tests pass minus the node's
            // RotationAngle to bring the mouse into the node's unrotated frame. Pivot (0,0), point
            // (10,0) and angle 90 give (0,10).
            Matrix matrix = new Matrix();
            matrix.RotateAt(angle, pivot.X, pivot.Y);
            return matrix.Transform(point);
        }
        #endregion
        #region LineAndSimpleGraphShapeHandle
        /// <summary>
        /// 绘制带文本的矩形
        /// </summary>
        /// <returns></returns>
        public void AddNode(string text, Rect bounds)
        {
            //ShapeNode
            var node = Factory.CreateShapeNode(bounds);
            // The node comes from the library factory, so it is added to the diagram. Its text and
            // image rotate together with it.
            node.Text = text;
            node.HandlesStyle = HandlesStyle.Resize;
            node.RotateImage = true;
            node.RotateText = true;
        }
        private void AddPenNode(Point p)
        {
            // Clears the selection so the new dot is not drawn among selected items.
            this.Selection.Clear();
            StylusPointCollection stylusPointCollection = new StylusPointCollection();
            // The click point is added twice, so the stroke has zero length and sits exactly at
            // the click.
            stylusPointCollection.Add(new StylusPoint(p.X, p.Y));
            stylusPointCollection.Add(new StylusPoint(p.X, p.Y));

            Stroke stroke = new Stroke(stylusPointCollection);
            PenNode penNode = null;
            // Width and colour come from PenBehavior's last-used values, which are kept separately
            // for pen and highlighter.
            if (this.PenType == PenType.Pen)
            {
                penNode = new PenNode(stroke, PenBehavior.LastPenWidth,
                    PenBehavior.LastPenColor);
            }
            else if (this.PenType == PenType.Highlighter)
            {
                penNode = new PenNode(stroke, PenBehavior.LastHighLightWidth,
                    PenBehavior.LastHighLightColor);
            }
            // Both callers invoke this only in Pen or Highlighter mode, the only modes for which
            // penNode is assigned.
            penNode.HandlesStyle = MindFusion.Diagramming.Wpf.HandlesStyle.Resize;
            if (this.PenType == PenType.Highlighter)
            {
                // Highlighter dots are half transparent.
                penNode.Opacity = 0.5;
            }

            // The node's bounds are taken from the stroke's own bounds.
            penNode.SetBounds(stroke.GetBounds(), false, false);

            this.Nodes.Add(penNode);
        }
        /// <summary>
        /// 判断是否为透明区域
        /// </summary>
        /// <remarks>注意：对于矢量图进行判断时，会发图元素位置重合（原因：非透明区域未命中而引发的）</remarks>
        private bool IsTransparent(DiagramNode node, Point point)
        {
            // Only a QImageNode can report a transparent spot. Every other node counts as opaque.
            bool isTransparent = false;
            if (node is QImageNode)
            {
                QImageNode qImageNode = node as QImageNode;
                if (qImageNode != null)
                {
                    double hitX, hitY;
                    // The image is loaded from ImageFile on every call and disposed right after
                    // the pixel test.
                    using (System.Drawing.Image image = System.Drawing.Image.FromFile(qImageNode.ImageFile))
                    {
                        hitX = point.X - node.Bounds.X;
                        hitY = point.Y - node.Bounds.Y;
                        // Scales the click into image pixels. For bounds (100,50) with size 200 by
                        // 100, a 400 by 300 image and a click at (150,80): hitX = 400 * 50 / 200 =
                        // 100 and hitY = 300 * 30 / 100 = 90. Node rotation is not taken into
                        // account here.
                        hitX = image.Width * hitX / node.Bounds.Width;
                        hitY = image.Height * hitY / node.Bounds.Height;
                        isTransparent = IsTransparent(image, (int)hitX, (int)hitY);
                    }
                }
            }
            return isTransparent;
        }
        /// <summary>
        /// 判断是否为透明区域
        /// </summary>
        private bool IsTransparent(System.Drawing.Image img, int x, int y)
        {
            // The image is copied into a Bitmap so GetPixel can be used.
            bool isTrans = false;
            using (System.Drawing.Bitmap bimg = new System.Drawing.Bitmap(img))
            {
                try
                {
                    // Coordinates outside the image, including x equal to the width, make GetPixel
                    // throw. The empty catch turns that into an opaque result.
                    System.Drawing.Color col = bimg.GetPixel(x, y);
                    byte A = col.A, R = col.R, G = col.G, B = col.B;
                    // The bytes add up as int, so the sum cannot overflow (at most 1020). Only a
                    // pixel with all four channels at zero counts as transparent; a transparent
                    // pixel with any colour counts as opaque.
                    if ((A + R + G + B) == 0)
                    {
                        isTrans = true;
                    }
                }
                catch (Exception) { }
            }
            return isTrans;
        }
        /// <summary>
        /// 迭代器
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            // The count is read once when enumeration starts, and nodes are produced lazily by
            // index.
            for (int i = 0, cnt = Nodes.Count; i < cnt; i++)
                yield return Nodes[i];
        }
        #region 画图界面中跟dd拖放操作有关的事件
        private void Diagram_DragOver(object sender, System.Windows.DragEventArgs e)
        {
            // Marking the event handled keeps the drag-over from being processed further.
            e.Handled = true;
            try
            {
                string[] cnt = e.Data.GetFormats();
                // Files are examined only when the data offers more than one format. Otherwise the
                // drop effect is left as it was.
                if (cnt.Count() > 1)
                {
                    if (Array.IndexOf(cnt, "FileNameW") != -1)
                    {
                        // Files are checked in order. The first image or media file decides the
                        // effect and ends the loop, while files with other extensions set None and
                        // the loop moves on.
                        foreach (string src in ((string[])e.Data.GetData("FileNameW")))
                        {

                            // GetExtension returns the extension with its leading dot. Removing
                            // the dot and lower-casing turns "Photo.JPG" into "jpg".
                            string exetnsion = System.IO.Path.GetExtension(src).Replace(".", "").ToLower();
                            // FileUtility's resource type is a second check that has to agree with
                            // the extension before Copy is allowed.
                            ResourceType rt = FileUtility.GetResourceType(src);

                            if (exetnsion == "jpg" || exetnsion == "jpeg" || exetnsion == "png" || exetnsion == "gif" || exetnsion == "bmp" || exetnsion == "ico")
                            {
                                if (rt == ResourceType.Image)
                                {
                                    e.Effects = System.Windows.DragDropEffects.Copy;
                                    break;
                                }
                                else
                                {
                                    e.Effects = System.Windows.DragDropEffects.None;
                                    break;
                                }
                            }
                            else if (exetnsion == "avi" || exetnsion == "mp4" || exetnsion == "rmvb" || exetnsion == "rm" || exetnsion == "wmv" || exetnsion == "mp3" || exetnsion == "wav" || exetnsion == "wma" || exetnsion == "swf")
                            {
                                if (rt == ResourceType.Video || rt == ResourceType.Audio)
                                {
                                    e.Effects = System.Windows.DragDropEffects.Copy;
                                    break;
                                }
                                else
                                {
                                    e.Effects = System.Windows.DragDropEffects.None;
                                    break;
                                }
                            }
                            else
                            {
                                e.Effects = System.Windows.DragDropEffects.None;
                            }
                        }
                    }
                    else
                    {
                        e.Effects = System.Windows.DragDropEffects.None;
                    }
                }
            }
            catch (Exception)
            {
                // Any exception while reading the drag data refuses the drop.
                e.Effects = System.Windows.DragDropEffects.None;
                return;
            }
        }
        private void diagram_Drop(object sender, System.Windows.DragEventArgs e)
        {
            try
            {
                // Shown for unsupported extensions and for failures while building a node.
                string showDragMessage = "Does not support the file format(Only support:jpg/jpeg/png/gif/bmp/ico/avi/mp4/rmvb/rm/wmv/wav/mp3/mid/midi/wma)";
                if (Array.IndexOf(e.Data.GetFormats(), "FileNameW") != -1)
                {
                    foreach (string src in ((string[])e.Data.GetData("FileNameW")))
                    {
                        // Empty names are skipped. Every branch that adds a node breaks out, so
                        // only the first usable file of a multi-file drop is inserted.
                        if (src != "")
                        {
                            try
                            {
                                string exetnsion = System.IO.Path.GetExtension(src).Replace(".", "").ToLower();
                                // The drop point is used only to place video nodes. The other node
                                // types get no bounds here.
                                Point p = e.GetPosition(diagram);
                                if (exetnsion == "jpg" || exetnsion == "jpeg" || exetnsion == "png" || exetnsion == "gif" || exetnsion == "bmp" || exetnsion == "ico")
                                {
                                    // Image nodes get every adjustment handle enabled.
                                    QImageNode newImage = new QImageNode(src);
                                    newImage.EnabledHandles = AdjustmentHandles.All;
                                    this.diagram.Nodes.Add(newImage);
                                    break;
                                }
                                else if (exetnsion == "avi" || exetnsion == "mp4" || exetnsion == "rmvb" || exetnsion == "rm" || exetnsion == "wmv" || exetnsion == "wav")
                                {
                                    QVideoNode newVideo = new QVideoNode(src);
                                    // A video node starts 415 by 300 with its top-left at the drop
                                    // point.
                                    newVideo.SetBounds(new Rect(p, new Size(415, 300)), false, false);
                                    newVideo.HandlesStyle = HandlesStyle.Resize;
                                    this.diagram.Nodes.Add(newVideo);
                                    break;
                                }
                                else if (exetnsion == "mp3" || exetnsion == "wma")
                                {
                                    //播放音乐
                                    QAudioNode newAudio = new QAudioNode(src);
                                    this.diagram.Nodes.Add(newAudio);
                                    break;
                                }
                                else if (exetnsion == "swf")
                                {
                                    QFlashNode newFlash = new QFlashNode(src);
                                    this.diagram.Nodes.Add(newFlash);
                                    break;
                                }
                                else
                                {
                                    // An unsupported first file stops the whole drop after the
                                    // message.
                                    QMessageBox.Show(showDragMessage, "Warning", MessageBoxButton.OK, MessageBoxImage.Error);
                                    return;
                                }
                            }
                            catch (Exception)
                            {
                                // A failure while building the node stops the drop after the same
                                // message.
                                QMessageBox.Show(showDragMessage, "Warning", MessageBoxButton.OK, MessageBoxImage.Error);
                                return;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Errors outside the per-file handling, such as failing to read the data formats,
                // end the drop silently.
                return;
            }
        }
        #endregion
        public string FillPenImage
        {
            // Backed by FillPenImageProperty. A change raises PenPropertyRoutedEvent through
            // OnFillPenImageChanged.
            get { return (string)GetValue(FillPenImageProperty); }
            set { SetValue(FillPenImageProperty, value); }
        }
        /// <summary>
        /// Default is null. The callback forwards to the overridable instance method below.
        /// </summary>
        public static readonly DependencyProperty FillPenImageProperty = DependencyProperty.Register("FillPenImage", typeof(string), typeof(QCanvas),
               new PropertyMetadata(null, new PropertyChangedCallback(OnFillPenImageChanged)));
        private static void OnFillPenImageChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as QCanvas).OnFillPenImageChanged((string)e.OldValue, (string)e.NewValue);
        }
        /// <summary>
        /// The default implementation ignores both values and only raises PenPropertyRoutedEvent.
        /// Subclasses can override it to react to the new image path.
        /// </summary>
        protected virtual void OnFillPenImageChanged(string oldValue, string newValue)
        {
            RoutedEventArgs args = new RoutedEventArgs(PenPropertyRoutedEvent, this);
            RaiseEvent(args);
        }
        private static void OnPenPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Shared by PenColor and PenWidth. The canvas whose property changed becomes the event
            // source.
            QCanvas current = sender as QCanvas;
            RoutedEventArgs args = new RoutedEventArgs(PenPropertyRoutedEvent, current);
            current.RaiseEvent(args);
        }
        #endregion

        #region Magnify
        private void CustomerDrawAdjustmentHandles(MindFusion.Diagramming.Wpf.DrawItemEventArgs e)
        {
            // Draws in node-local coordinates, with (0,0) at the node's top-left corner. Audio
            // nodes get no handles. Text boxes get nothing. Pen strokes get only the dashed
            // outline. Every other node also gets move, zoom and rotate handles, plus mirror and
            // close marks on images.
            DiagramNode item = e.Item as DiagramNode;
            // round is the gap between the node edge and the outline, and deep is the unit used to
            // place the rotate handle above the node.
            int round = 3;
            int deep = 12;
            double border = item.StrokeThickness;
            if (item != null && this.PenType == PenType.Select)
            {
                if (item.GetType() == typeof(QAudioNode))
                {
                    return;
                }
                // For a 200 by 100 node with stroke 2, the outline corners are (-4,-4), (204,-4),
                // (-4,104) and (204,104), which is round plus half the stroke outside the edge.
                Point point1 = new Point(-round - border / 2, -round - border / 2);
                Point point2 = new Point(item.Bounds.Width + round + border / 2, -round - border / 2);
                Point point3 = new Point(-round - border / 2, item.Bounds.Height + round + border / 2);
                Point point4 = new Point(item.Bounds.Width + round + border / 2, item.Bounds.Height + round + border / 2);
                Point p_right = new Point(item.Bounds.Width + round + border / 2, item.Bounds.Height / 2);
                Point p_bottom = new Point(item.Bounds.Width / 2, item.Bounds.Height + round + border / 2);

                if (item.GetType() == typeof(QRichTextBox))
                {
                    return;
                }
                else
                {
                    // The library's selection dash pen is reconfigured on each draw and then used
                    // for the outline, the handle circles and the rotate stem.
                    this.SelectedItemHandlesStyle.DashPen.DashStyle = System.Windows.Media.DashStyles.Dash;
                    this.SelectedItemHandlesStyle.DashPen.Thickness = 1;
                    e.Graphics.DrawLine(this.SelectedItemHandlesStyle.DashPen, point1, point2);
                    e.Graphics.DrawLine(this.SelectedItemHandlesStyle.DashPen, point2, point4);
                    e.Graphics.DrawLine(this.SelectedItemHandlesStyle.DashPen, point4, point3);
                    e.Graphics.DrawLine(this.SelectedItemHandlesStyle.DashPen, point3, point1);
                }
                if (item.GetType() == typeof(PenNode))
                {
                    return;
                }
                else
                {
                    Pen pen = new Pen();
                    pen.Thickness = 1;
                    pen.DashStyle = System.Windows.Media.DashStyles.Dot;
                    pen.Brush = Brushes.Black;
                    //画移动形状的标志
                    point1.Offset(-round, -round);
                    point2.Offset(round, -round);
                    point3.Offset(-round, round);
                    point4.Offset(round, round);
                    p_right.Offset(round, 0);
                    p_bottom.Offset(0, round);
                    ImageSource m_source = new BitmapImage(new Uri("pack://application:,,,/Zalverex.JalteVio.Controls;component/Images/move.png", UriKind.RelativeOrAbsolute));
                    ImageBrush m_backgroundImageBrush = new ImageBrush(m_source);
                    m_backgroundImageBrush.Stretch = Stretch.None;
                    m_backgroundImageBrush.TileMode = TileMode.None;
                    Point p1_Up = point1;
                    Point p1_Down = point1;
                    p1_Up.Offset(-5, -5);
                    p1_Down.Offset(5, 5);
                    //画背景板
                    e.Graphics.DrawEllipse(Brushes.AliceBlue, this.SelectedItemHandlesStyle.DashPen, point1, 10, 10);
                    e.Graphics.DrawImage(m_source, new Rect(p1_Up, p1_Down));
                    //画缩放形状的标志
                    ImageSource s_source = new BitmapImage(new Uri("pack://application:,,,/Zalverex.JalteVio.Controls;component/Images/zoom.png", UriKind.RelativeOrAbsolute));
                    ImageBrush s_backgroundImageBrush = new ImageBrush(s_source);
                    s_backgroundImageBrush.Stretch = Stretch.None;
                    s_backgroundImageBrush.TileMode = TileMode.None;
                    //画背景板
                    e.Graphics.DrawEllipse(Brushes.AliceBlue, this.SelectedItemHandlesStyle.DashPen, point4, 10, 10);
                    Point p4_Up = point4;
                    Point p4_Down = point4;
                    p4_Up.Offset(-5, -5);
                    p4_Down.Offset(5, 5);
                    e.Graphics.DrawImage(s_source, new Rect(p4_Up, p4_Down));
                    //画图片形状的镜像标记
                    //旋转小图片
                    Point p2_Up;
                    ImageSource imgsource;
                    Point p3_Up, p3_Down;
                    // An exact type comparison, so only nodes whose type is QImageNode itself get
                    // the mirror handle at the bottom-left corner.
                    if (item.GetType() == typeof(QImageNode))
                    {
                        QImageNode imageItem = item as QImageNode;
                        e.Graphics.DrawEllipse(Brushes.AliceBlue, this.SelectedItemHandlesStyle.DashPen, point3, 10, 10);
                        Point p3_Left = point3;
                        Point p3_Right = point3;
                        p3_Left.Offset(-5, -5);
                        p3_Right.Offset(5, 5);
                        ImageSource mirrorSource = new BitmapImage(new Uri("pack://application:,,,/Zalverex.JalteVio.Controls;component/Images/Mirror.png", UriKind.RelativeOrAbsolute));
                        e.Graphics.DrawImage(mirrorSource, new Rect(p3_Left, p3_Right));
                        //判断是否镜像image，是的话就画间隔的椭圆
                        if (imageItem.IsMirrored == true)
                        {
                            p3_Left = point2;
                            p3_Right = point2;
                            p3_Left.Offset(-10, -10);
                            p3_Right.Offset(10, 10);
                            Rect rect = new Rect(p3_Left, p3_Right);
                            Brush brush = new SolidColorBrush(Color.FromArgb(192, 164, 215, 238));
                            Pen dotPen = new Pen(new SolidColorBrush(Color.FromArgb(255, 170, 170, 170)), 1.0);
                            DashStyle style = new DashStyle();
                            style.Dashes = new DoubleCollection { 1, 2 };
                            dotPen.DashStyle = style;
                            Point point = new Point((rect.Left + rect.Width / 2), (rect.Top + rect.Height / 2));
                            e.Graphics.DrawEllipse(brush, dotPen, point, rect.Width / 2, rect.Height / 2);
                            e.Graphics.DrawLine(new Pen(new SolidColorBrush(Color.FromArgb(255, 87, 153, 179)), 2.0), new Point(p3_Left.X + 5, p3_Left.Y + 5), new Point(p3_Right.X - 5, p3_Right.Y - 5));
                            e.Graphics.DrawLine(new Pen(new SolidColorBrush(Color.FromArgb(255, 87, 153, 179)), 2.0), new Point(p3_Left.X + 5, p3_Right.Y - 5), new Point(p3_Right.X - 5, p3_Left.Y + 5));
                        }
                    }
                    // The rotate handle's centre sits above the top centre. In the example it is
                    // (100, -36 - 3 - 1) = (100,-40).
                    p2_Up = new Point(item.Bounds.Width / 2, -deep * 3 - round - border / 2);
                    //旋转背景板
                    imgsource = new BitmapImage(new Uri("pack://application:,,,/Zalverex.JalteVio.Controls;component/Images/rotate.png", UriKind.RelativeOrAbsolute));
                    ImageBrush irotateSource = new ImageBrush(imgsource);
                    irotateSource.Stretch = Stretch.None;
                    irotateSource.TileMode = TileMode.None;
                    e.Graphics.DrawEllipse(Brushes.AliceBlue, this.SelectedItemHandlesStyle.DashPen, p2_Up, 10, 10);
                    //按钮
                    p3_Up = p2_Up;
                    p3_Down = p2_Up;
                    p3_Up.Offset(-5, -5);
                    p3_Down.Offset(5, 5);
                    e.Graphics.DrawImage(imgsource, new Rect(p3_Up, p3_Down));
                    // The stem runs from y = -28, just below the 10-radius circle, down to y = -4,
                    // the outline's top edge in the example.
                    p2_Up.Offset(0, deep);
                    Point p2_Down = p2_Up;
                    p2_Up.Offset(0, deep * 2);
                    e.Graphics.DrawLine(this.SelectedItemHandlesStyle.DashPen, p2_Down, p2_Up);
                }
            }
        }
        private void CustomerHitTestAdjustmentHandles(MindFusion.Diagramming.Wpf.HitTestEventArgs e)
        {
            // Works out which handle lies under the mouse and sets e.HitResult: 8 move, 2
            // bottom-right resize, 9 rotate, 5 right edge, 6 bottom edge. Later checks overwrite
            // earlier ones, and the cursor is chosen from the final result. The mirror and close
            // flags are reset first, so they only describe this test.
            DiagramNode item = e.Item as DiagramNode;
            double border = item.StrokeThickness;
            int round = 3;
            int deep = 12;
            // Handle hit areas are 24 by 24 squares.
            Size size = new System.Windows.Size(2 * deep, 2 * deep);
            Point point = e.MousePosition;
            double angle = item.RotationAngle;
            ImageMirror = false;
            MirrorImage = null;
            OnCloseButton = false;
            // The mouse point is rotated back by the node's angle so the tests below can use
            // unrotated rectangles.
            if (angle != 0)
            {
                point = RotatePointAt(point, item.GetCenter(), -angle);
            }
            // In Operator mode the whole node is a move area unless a touch is active.
            if (this.PenType == PenType.Operator)
            {
                Rect bounds = e.Item.GetBounds();
                if (item.GetType() != typeof(QVideoNode))
                {
                    if (!hasTouchDevice)
                    {
                        if (bounds.Contains(point))
                        {
                            //hit the inside of a node
                            e.HitResult = 8;
                        }
                    }
                }
                else
                {
                    // For video nodes the bottom 30 units are left out of the move area.
                    Rect realityVideo = new Rect(bounds.X, bounds.Y, bounds.Width, bounds.Height - 30);
                    if (!hasTouchDevice)
                    {
                        if (realityVideo.Contains(point))
                        {
                            //hit the inside of a node
                            e.HitResult = 8;
                        }
                    }
                }
            }
            else if (this.PenType == PenType.Select)
            {
                if (item == null)
                {
                    return;
                }
                //得到Diagram左上角坐标
                Point p = item.Bounds.Location;
                Vector v = new Vector(p.X, p.Y);
                //将鼠标点平移到Diagram左上角为原点
                point = point - v;
                if (item.GetType() != typeof(PenNode))
                {
                    //左上角
                    Point p_LeftTop = new Point(-deep - round - border / 2, -deep - round - border / 2);
                    p_LeftTop.Offset(-round, -round);
                    Rect r_LeftTop = new Rect(p_LeftTop, size);
                    if (r_LeftTop.Contains(point))
                    {
                        e.HitResult = 8;
                    }
                    //右下角
                    Point p_RightBottom = new Point(item.Bounds.Width + border / 2 - deep + round, item.Bounds.Height + border / 2 - deep + round);
                    p_RightBottom.Offset(round, round);
                    Rect r_RightBottom = new Rect(p_RightBottom, size);
                    if (r_RightBottom.Contains(point))
                    {
                        item.Constraints.KeepRatio = true;
                        e.HitResult = 2;
                    }
                    //旋转柄
                    Point p_Rotate = new Point(item.Bounds.Width / 2 - deep, -deep * 4 - round - border / 2);
                    Rect r_Rotate = new Rect(p_Rotate, size);
                    if (r_Rotate.Contains(point))
                    {
                        e.HitResult = 9;
                    }
                    //右边
                    Point p_Right = new Point(item.Bounds.Width + round + border / 2 - deep, -round - border / 2);
                    Rect r_Right = new Rect(p_Right, new Size(deep * 2, item.GetBounds().Height + border));
                    if (r_Right.Contains(point))
                    {
                        item.Constraints.KeepRatio = false;
                        e.HitResult = 5;
                    }
                    //下边
                    Point p_Bottom = new Point(-round - border / 2, item.Bounds.Height + round + border / 2 - deep);
                    Rect r_Bottom = new Rect(p_Bottom, new System.Windows.Size(item.GetBounds().Width + border, deep * 2));
                    if (r_Bottom.Contains(point))
                    {
                        item.Constraints.KeepRatio = false;
                        e.HitResult = 6;
                    }

                    if (item.GetType() == typeof(QImageNode))
                    {
                        QImageNode imageItem = item as QImageNode;
                        //左下镜像镜像的介入代码
                        Point p_LeftBottom = new Point(-deep - round - border / 2, item.Bounds.Height + border / 2 - deep + round);
                        p_LeftBottom.Offset(-round, round);
                        Rect r_LeftBottom = new Rect(p_LeftBottom, size);
                        if (r_LeftBottom.Contains(point))
                        {
                            e.HitResult = 8;
                            this.OverrideCursor = System.Windows.Input.Cursors.Arrow;
                            MirrorImage = item as QImageNode;
                            ImageMirror = true;
                            return;
                        }
                        else
                        {
                            //镜像标志已经出现，就在关闭按钮上设定检测区域
                            if (imageItem.IsMirrored == true)
                            {
                                //右上角
                                Point p_rightTop = new Point(item.Bounds.Width + border / 2 - deep + round, -deep - round - border / 2);
                                p_rightTop.Offset(round, -round);
                                Rect r_rightTop = new Rect(p_rightTop, size);
                                if (r_rightTop.Contains(point))
                                {
                                    e.HitResult = 8;
                                    this.OverrideCursor = System.Windows.Input.Cursors.Arrow;
                                    MirrorImage = item as QImageNode;
                                    OnCloseButton = true;
                                    return;
                                }
                            }
                        }
                    }
                }

                // This test runs last, so any point inside the node's bounds ends as 8. Edge and
                // corner results therefore survive only on the parts of their areas that lie
                // outside the node.
                Rect rect = e.Item.GetBounds();
                if (item.GetType() != typeof(QVideoNode))
                {
                    if (!hasTouchDevice)
                    {
                        // Adding v back converts the local point to diagram coordinates to match
                        // GetBounds.
                        if (rect.Contains(point + v))
                        {
                            //hit the inside of a node
                            e.HitResult = 8;
                        }
                    }
                }
                else
                {
                    Rect realityVideo = new Rect(rect.X, rect.Y, rect.Width, rect.Height - 30);
                    if (!hasTouchDevice)
                    {
                        if (realityVideo.Contains(point + v))
                        {
                            //hit the inside of a node
                            e.HitResult = 8;
                        }
                    }
                }
            }
            // Maps the final hit code to a cursor. Any code not listed, including no hit, shows
            // the arrow.
            switch (e.HitResult)
            {
                case 0:
                case 2:
                    this.OverrideCursor = System.Windows.Input.Cursors.SizeNWSE;
                    break;
                case 1:
                case 3:
                    this.OverrideCursor = System.Windows.Input.Cursors.SizeNESW;
                    break;
                case 5:
                    this.OverrideCursor = System.Windows.Input.Cursors.SizeWE;
                    break;
                case 6:
                    this.OverrideCursor = System.Windows.Input.Cursors.SizeNS;
                    break;
                case 8:
                    this.OverrideCursor = System.Windows.Input.Cursors.SizeAll;
                    break;
                case 9:
                    //自定义旋转光标样式
                    this.OverrideCursor = MindFusion.Diagramming.Wpf.CustomCursors.Rotate;
                    break;
                default:
                    this.OverrideCursor = System.Windows.Input.Cursors.Arrow;
                    break;
            }
        }
        private void CustomerDrawAdjustmentHandles_2(MindFusion.Diagramming.Wpf.DrawItemEventArgs e)
        {
            // A second handle renderer that draws in node-local coordinates from RenderSize. It
            // draws a dashed outline, a 20-unit move square on the top-left corner and a zoom
            // square on the bottom-right. A rotate circle sits 6 millimetres above the top centre,
            // joined to the top edge by a line.
            DiagramNode item = e.Item as DiagramNode;
            // The rectangle starts at (0,0) with the node's rendered size. p holds the four
            // corners followed by the four edge midpoints, clockwise from the top.
            Rect rc = new Rect(item.RenderSize);
            Point center = new Point(rc.X + rc.Width / 2, rc.Y + rc.Height / 2);
            Point[] p = new Point[8];
            p[0] = new System.Windows.Point(rc.Left, rc.Top);
            p[1] = new System.Windows.Point(rc.Right, rc.Top);
            p[2] = new System.Windows.Point(rc.Right, rc.Bottom);
            p[3] = new System.Windows.Point(rc.Left, rc.Bottom);
            p[4] = new System.Windows.Point(center.X, rc.Top);
            p[5] = new System.Windows.Point(rc.Right, center.Y);
            p[6] = new System.Windows.Point(center.X, rc.Bottom);
            p[7] = new System.Windows.Point(rc.Left, center.Y);
            if (item != null && this.PenType == PenType.Select)
            {
                if (item.GetType() == typeof(QAudioNode))
                {
                    return;
                }
                this.SelectedItemHandlesStyle.DashPen.DashStyle = System.Windows.Media.DashStyles.Dash;
                this.SelectedItemHandlesStyle.DashPen.Thickness = 1;
                e.Graphics.DrawRectangle(null, this.SelectedItemHandlesStyle.DashPen, rc);
                if (item.GetType() == typeof(PenNode))
                {
                    return;
                }
                else
                {
                    Pen pen = new Pen();
                    pen.Thickness = 1;
                    pen.DashStyle = System.Windows.Media.DashStyles.Dot;
                    pen.Brush = Brushes.Black;
                    if (item.GetType() != typeof(QRichTextBox))
                    {
                        //左上角移动polygon，重写CustomerHitTestAdjustmentHandles，使得移动区边缘大于此区域
                        Rect p_left = MindFusion.Utilities.SnapToDevicePixel(NewRect(p[0], 20), e.Item);
                        e.Graphics.DrawRectangle(Brushes.AliceBlue, pen, p_left);
                        ImageSource m_source = new BitmapImage(new Uri("pack://application:,,,/Zalverex.JalteVio.Controls;component/Images/move.png", UriKind.RelativeOrAbsolute));
                        ImageBrush m_backgroundImageBrush = new ImageBrush(m_source);
                        m_backgroundImageBrush.Stretch = Stretch.None;
                        m_backgroundImageBrush.TileMode = TileMode.None;
                        e.Graphics.DrawImage(m_source, p_left);
                        //右下角缩放polygon，重写CustomerHitTestAdjustmentHandles，使得移动区边缘大于此区域
                        Rect p_right = MindFusion.Utilities.SnapToDevicePixel(NewRect(p[2], 20), e.Item);
                        e.Graphics.DrawRectangle(Brushes.AliceBlue, pen, p_right);
                        ImageSource s_source = new BitmapImage(new Uri("pack://application:,,,/Zalverex.JalteVio.Controls;component/Images/zoom.png", UriKind.RelativeOrAbsolute));
                        ImageBrush s_backgroundImageBrush = new ImageBrush(s_source);
                        s_backgroundImageBrush.Stretch = Stretch.None;
                        s_backgroundImageBrush.TileMode = TileMode.None;
                        e.Graphics.DrawImage(s_source, p_right);
                        //画线
                        Point p2_Up = new Point(center.X, rc.Top - 6 * MindFusion.Diagramming.Wpf.Constants.GetMillimeter(diagram.MeasureUnit));
                        e.Graphics.DrawLine(this.SelectedItemHandlesStyle.DashPen, new Point(p2_Up.X, p[4].Y), new Point(p2_Up.X, p2_Up.Y));
                        //旋转图标
                        DrawEllipse(e.Graphics, Brushes.AliceBlue, pen, p2_Up.X - 10, p2_Up.Y - 10, 20, 20);
                        ImageSource m_rotate = new BitmapImage(new Uri("pack://application:,,,/Zalverex.JalteVio.Controls;component/Images/rotate.png", UriKind.RelativeOrAbsolute));
                        ImageBrush m_rotatebackgroundImageBrush = new ImageBrush(m_rotate);
                        m_rotatebackgroundImageBrush.Stretch = Stretch.None;
                        m_rotatebackgroundImageBrush.TileMode = TileMode.None;
                        e.Graphics.DrawImage(m_rotate, new Rect(p2_Up.X - 10, p2_Up.Y - 10, 20, 20));
                    }
                }
            }
        }

        private void CustomerHitTestAdjustmentHandles_2(MindFusion.Diagramming.Wpf.HitTestEventArgs e)
        {
            // The counterpart hit test for the second renderer. It works in diagram coordinates
            // and tests squares of side radius * 2 around the corners and the rotate point. The
            // inside-of-node test again runs last and overrides handle hits within the bounds.
            DiagramNode item = e.Item as DiagramNode;
            double angle = item.RotationAngle;
            Point point = e.MousePosition;
            if (angle != 0)
            {
                // The mouse is rotated back into the node's unrotated frame, as in the first hit
                // test.
                point = RotatePointAt(point, item.GetCenter(), -angle);
            }
            if (this.PenType == PenType.Operator)
            {
                Rect bounds = e.Item.GetBounds();
                if (item.GetType() != typeof(QVideoNode))
                {
                    if (!hasTouchDevice)
                    {
                        if (bounds.Contains(point))
                        {
                            //hit the inside of a node
                            e.HitResult = 8;
                        }
                    }
                }
                else
                {
                    Rect realityVideo = new Rect(bounds.X, bounds.Y, bounds.Width, bounds.Height - 30);
                    if (!hasTouchDevice)
                    {
                        if (realityVideo.Contains(point))
                        {
                            //hit the inside of a node
                            e.HitResult = 8;
                        }
                    }
                }
            }
            else if (this.PenType == PenType.Select)
            {
                if (item == null)
                {
                    return;
                }
                Rect rc = item.GetBounds();
                // With radius 10, each handle hit area is a 20 by 20 square with its edges
                // included.
                double size = radius * 2;
                if (item.GetType() != typeof(PenNode))
                {
                    Point[] p = new Point[4];
                    p[0].X = rc.Left;
                    p[0].Y = rc.Top;
                    p[1].X = rc.Right;
                    p[1].Y = rc.Top;
                    p[2].X = rc.Right;
                    p[2].Y = rc.Bottom;
                    p[3].X = rc.Left;
                    p[3].Y = rc.Bottom;
                    // For bounds (100,100) with size 200 by 100, the top-left handle is hit for x
                    // and y from 90 to 110 inclusive.
                    if (Math.Abs(p[0].X - point.X) <= size / 2 && Math.Abs(p[0].Y - point.Y) <= size / 2)
                    {
                        e.HitResult = 8;
                    }
                    // The bottom-right handle resizes with the aspect ratio kept.
                    if (Math.Abs(p[2].X - point.X) <= size / 2 && Math.Abs(p[2].Y - point.Y) <= size / 2)
                    {
                        item.Constraints.KeepRatio = true;
                        e.HitResult = 2;
                    }
                    // The rotate point sits 6 millimetres above the top centre, matching the
                    // second renderer's rotate circle.
                    Point p2_Up = new Point((p[0].X + p[1].X) / 2, p[0].Y - 6 * MindFusion.Diagramming.Wpf.Constants.GetMillimeter(diagram.MeasureUnit));
                    if (Math.Abs(p2_Up.X - point.X) <= size / 2 && Math.Abs(p2_Up.Y - point.Y) <= size / 2)
                    {
                        e.HitResult = 9;
                    }
                }

                // Inside the bounds the move result 8 replaces any handle hit, except while a
                // touch is active.
                Rect rect = e.Item.GetBounds();
                if (item.GetType() != typeof(QVideoNode))
                {
                    if (!hasTouchDevice)
                    {
                        if (rect.Contains(point))
                        {
                            //hit the inside of a node
                            e.HitResult = 8;
                        }
                    }
                }
                else
                {
                    // For video nodes the bottom 30 units are left out of the move area.
                    Rect realityVideo = new Rect(rect.X, rect.Y, rect.Width, rect.Height - 30);
                    if (!hasTouchDevice)
                    {
                        if (realityVideo.Contains(point))
                        {
                            //hit the inside of a node
                            e.HitResult = 8;
                        }
                    }
                }
            }
            // Same cursor mapping as in the first hit test.
            switch (e.HitResult)
            {
                case 0:
                case 2:
                    this.OverrideCursor = System.Windows.Input.Cursors.SizeNWSE;
                    break;
                case 1:
                case 3:
                    this.OverrideCursor = System.Windows.Input.Cursors.SizeNESW;
                    break;
                case 5:
                    this.OverrideCursor = System.Windows.Input.Cursors.SizeWE;
                    break;
                case 6:
                    this.OverrideCursor = System.Windows.Input.Cursors.SizeNS;
                    break;
                case 8:
                    this.OverrideCursor = System.Windows.Input.Cursors.SizeAll;
                    break;
                case 9:
                    //自定义旋转光标样式
                    this.OverrideCursor = MindFusion.Diagramming.Wpf.CustomCursors.Rotate;
                    break;
                default:
                    this.OverrideCursor = System.Windows.Input.Cursors.Arrow;
                    break;
            }
        }
        private void DrawEllipse(DrawingContext g, Brush brush, Pen pen, double x, double y, double w, double h)
        {
            // Turns a box given by x, y, width and height into a Rect. (90,-50,20,20) gives centre
            // (100,-40) and radii 10.
            DrawEllipse(g, brush, pen, new Rect(x, y, w, h));
        }
        private void DrawEllipse(DrawingContext g, Brush brush, Pen pen, Rect rect)
        {
            // The ellipse fills the rectangle, with radii of half its width and half its height.
            g.DrawEllipse(brush, pen, Center(rect), rect.Width / 2, rect.Height / 2);
        }
        /// <summary>
        /// 求矩形的中心点
        /// </summary>
        private System.Windows.Point Center(Rect r)
        {
            // The midpoint of the rectangle's left/right and top/bottom edges. Rect(0,0,20,10)
            // gives (10,5).
            return new Point((r.Left + r.Right) / 2, (r.Top + r.Bottom) / 2);
        }
        /// <summary>
        /// 重新构造默认大小的矩形
        /// </summary>
        private Rect NewRect(Point center, double size)
        {
            // Builds a square of side size centred on center. Centre (0,0) with size 20 gives
            // Rect(-10,-10,20,20).
            double halfSize = size / 2;
            return new Rect(center.X - halfSize, center.Y - halfSize, size, size);
        }
        #endregion
    }
}
