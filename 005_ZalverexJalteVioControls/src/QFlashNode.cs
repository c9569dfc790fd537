/*
 * Shows an external swf movie inside a diagram node. The constructor pulls the Flash ActiveX
 * control out of the node's template through a WindowsFormsHost part, and wires a delete button
 * part to remove the node from its diagram. FlashFile keeps the path and pushes it to the player's
 * Movie. On save the movie is copied into a media folder and only the returned relative name is
 * written; on load the full path is rebuilt from the unzipped document folder and assigned back
 * through FlashFile.
 */
using System;
using MindFusion.Diagramming.Wpf;
using System.Xml;
using System.Windows;
using AxShockwaveFlashObjects;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using Zalverex.JalteVio.Common;

namespace Zalverex.JalteVio.Controls
{
    [TemplatePart(Name = "PART_DeleteSelf", Type = typeof(Button))]
	public class QFlashNode : TemplatedNode, InplaceEditable
	{
        #region Constants

        private const string PART_Flash = "PART_FlashPlayer";
        private const string PART_WindowHost = "PART_Host";
        private const string PART_DeleteSelf = "PART_DeleteSelf";
        #endregion

        #region Var
        private string _flashFile = string.Empty;
        private AxShockwaveFlash _flashPlayer;
        private WindowsFormsHost _winHost;

        private Button btnDeleteSelf;

        #endregion
        #region Properties

        /// <summary>
        /// Get or set the external swf file
        /// </summary>
        public string FlashFile
        {
            get { return _flashFile; }
            set
            {
                _flashFile = value;
                // The path is stored even when there is no player, so saving still sees it; only
                // the player's Movie depends on the control having been found.
                if (_flashPlayer != null)
                {
                    _flashPlayer.Movie = value;
                }
                else
                {
                    QMessageBox.Show("Initialize AxShockwaveFlashObjects fail.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }
        #endregion

		static QFlashNode()
		{
			Type ownerType = typeof(QFlashNode);
			DefaultStyleKeyProperty.OverrideMetadata(ownerType, new FrameworkPropertyMetadata(ownerType));
		}
		
		public QFlashNode()
		{
            // Both template parts are looked up by name inside the constructor, and the Flash
            // control must be the direct Child of the host part, or the cast below yields null.
            _winHost = VisualTreeHelperExtension.FindFirstVisualChild<WindowsFormsHost>(this, PART_WindowHost);

            _flashPlayer = _winHost.Child as AxShockwaveFlash;
            btnDeleteSelf = VisualTreeHelperExtension.FindFirstVisualChild<Button>(this, PART_DeleteSelf);
            btnDeleteSelf.Click += new RoutedEventHandler(btnDeleteSelf_Click);
            
            // This check runs only after the click handler is attached, so a missing player still
            // fails construction with this exception.
            if (_flashPlayer == null)
            {
                throw new NullReferenceException("_flashPlayer");
            }
            _flashPlayer.Loop = false;
            _flashPlayer.Menu = false;
            this.HandlesStyle = (HandlesStyle)(HandlesStyle.Thin | HandlesStyle.Thumb);
            // New nodes start at 350,150 in diagram units, with a size of 400 by 200.
            SetBounds(new Rect(350, 150, 400, 200), false, false);
		}

        public QFlashNode(string f)
            : this()
        {
            FlashFile = f;
        }

        private void btnDeleteSelf_Click(object sender, RoutedEventArgs e)
        {
            this.Parent.Nodes.Remove(this);
        }

        public void HideDeleteButton()
        {
            btnDeleteSelf.Visibility = Visibility.Collapsed;
        }
        public void ShowDeleteButton()
        {
            btnDeleteSelf.Visibility = Visibility.Visible;
        }
        
        #region Interactive Edit
        public Rect GetEditRect(Point mousePosition)
        {
            return new Rect(mousePosition, new Size(0, 0));
        }
        #endregion

        protected override void SaveToXml(XmlElement xmlElement, XmlPersistContext context)
        {
            // The copy happens before anything is written, so FileName holds the path returned for
            // the media copy, not FlashFile itself.
            string relativePath = FileUtility.CopyObjectToMedia(FlashFile);
            base.SaveToXml(xmlElement, context);
            context.WriteString(relativePath, "FileName", xmlElement);
        }

        protected override void LoadFromXml(System.Xml.XmlElement xmlElement, XmlPersistContext context)
        {
            string path = FileUtility.GetUnzipFileDir(context.FromRelativePath(context.BaseURI));
            base.LoadFromXml(xmlElement, context);
            // Pairs with SaveToXml: a saved name such as clip.swf becomes the unzip folder plus
            // \media\clip.swf, and the setter hands that path to the player.
            FlashFile = path + "\\media\\" + context.ReadString("FileName", xmlElement);
        }

	}
}
