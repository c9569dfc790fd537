/*
 * Dialog content that lets the user pick a DirectShow camera and one of its resolutions, then
 * connect or disconnect it through the main window. The constructor places the control inside the
 * given dialog and wires the two combo boxes and the Loaded event. On load it records the main
 * window's current device and resolution and fills the device list; each device change re-queries
 * that device's resolutions and removes duplicates. ChangeConnectState runs after every selection
 * change and makes the single OK button read Connect or Disconnect by comparing the combos with
 * the recorded pair.
 */
using DirectShowLib;
using Zalverex.JalteVio.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using static Zalverex.JalteVio.Controls.DeviceInfo;
using Zalverex.JalteVio.Controls;

namespace Zalverex.QCamera.Main.UserControls
{
  /// <summary>
  /// DocDeviceSelUserControl.xaml 的交互逻辑
  /// </summary>
  public partial class DocDeviceSelUserControl : UserControl
  {
    /// <summary>
    /// Host dialog; the control sets its title, puts itself inside it as content and closes it on
    /// OK or Cancel.
    /// </summary>
    Zalverex.JalteVio.UI.IDialog _dialog;
    /// <summary>
    /// Device and resolution that were connected when the control loaded; null means nothing is
    /// connected, and both are cleared after a disconnect.
    /// </summary>
    private DsDevice selectedDevice;
    private Resolution selectedResolution;
    /// <summary>
    /// Raised by OK in Connect mode with the selected DsDevice and Resolution items, and only when
    /// the resolution list is not empty.
    /// </summary>
    public event Action<object, object> DeviceSelected;

    /// <summary>
    /// Private, so the control can only be built through the dialog constructor and always has a
    /// dialog to close.
    /// </summary>
    private DocDeviceSelUserControl()
    {
      InitializeComponent();
    }

    public DocDeviceSelUserControl(Zalverex.JalteVio.UI.IDialog dlg)
      : this()
    {
      _dialog = dlg;
      _dialog.DisplayTitle = "DocCamera Devices";
      _dialog.SetContent(this);
      this.cmbDevice.SelectionChanged += new SelectionChangedEventHandler(cmbDevice_SelectionChanged);
      this.cmbResolution.SelectionChanged += new SelectionChangedEventHandler(cmbResolution_SelectionChanged);
      // The Loaded handler fills the device combo, and selecting a device there then fills the
      // resolution combo through the handler attached above.
      this.Loaded += new RoutedEventHandler(DocDeviceSelUserControl_Loaded);
    }

    #region Methods
    /// <summary>
    /// Passes the web-camera node's device, if there is one, to the device manager and binds the
    /// returned cameras by name.
    /// </summary>
    private void BindCamera()
    {
      MainWindow main = Application.Current.MainWindow as MainWindow;
      DsDevice webCameraDevice = null;
      if (main.IsExistWebCameraNode())
      {
        webCameraDevice = main.webCameraNode.Device;
      }
      DsDevice[] devs = CameraDeviceManager.GetAllAvailableCameraDevice(webCameraDevice).ToArray();
      cmbDevice.ItemsSource = devs;
      cmbDevice.DisplayMemberPath = "Name";

      // Example: with devices A, B, C and remembered name B, index 1 is selected; with remembered
      // name D the loop finds nothing and the inner return leaves the selection unchanged.
      if (main.cameraNodeDisplayName != string.Empty)
      {
        for (int i = 0; i < devs.Length; i++)
        {
          if (devs[i].Name == main.cameraNodeDisplayName)
          {
            cmbDevice.SelectedIndex = i;
            return;
          }
        }
        return;
      }
      // Changing the selection raises cmbDevice_SelectionChanged, which loads this device's
      // resolutions.
      cmbDevice.SelectedIndex = 0;
    }

    /// <summary>
    /// Restores the connected resolution only when the selected device has the same name as the
    /// main window's current device; otherwise picks the first entry. If that resolution text is
    /// not in the list, nothing is selected.
    /// </summary>
    private void BindResolution(List<Resolution> list)
    {
      cmbResolution.ItemsSource = list;
      cmbResolution.DisplayMemberPath = "DisplayResolution";
      MainWindow main = Application.Current.MainWindow as MainWindow;
      if (main.CurrentResolution != null &&
          main.CurrentDevice.Name == (this.cmbDevice.SelectedItem as DsDevice).Name)
      {
        int resolutionIndex = 0;
        foreach (Resolution r in list)
        {
          if (r.DisplayResolution == main.CurrentResolution.DisplayResolution)
          {
            cmbResolution.SelectedIndex = resolutionIndex;
            return;
          }
          resolutionIndex++;
        }
      }
      else
      {
        cmbResolution.SelectedIndex = 0;
      }
    }
    #endregion
    void DocDeviceSelUserControl_Loaded(object sender, RoutedEventArgs e)
    {
      MainWindow main = Application.Current.MainWindow as MainWindow;
      // Recorded before BindCamera, because binding triggers ChangeConnectState, which compares
      // the combos with this pair.
      selectedDevice = main.CurrentDevice;
      selectedResolution = main.CurrentResolution;
      BindCamera();
      ChangeConnectState();
    }

    void cmbDevice_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      MainWindow main = Application.Current.MainWindow as MainWindow;
      DsDevice webCameraDevice = null;
      if (main.IsExistWebCameraNode())
      {
        webCameraDevice = main.webCameraNode.Device;
      }
      DsDevice[] devs = CameraDeviceManager.GetAllAvailableCameraDevice(webCameraDevice).ToArray();
      // Reads a freshly built device array by the combo's index, so it must list the same devices
      // in the same order as the bound array.
      DsDevice tmp = devs[cmbDevice.SelectedIndex];
      List<Resolution> resolutions = CameraDeviceManager.GetInstance().GetAllAvailableResolution(tmp);
      List<Resolution> result = new List<Resolution>();
      List<string> item = new List<string>();
      // Keeps only the first Resolution for each display text; two entries both shown as the same
      // size become one.
      foreach (Resolution r in resolutions)
      {
        if (!item.Contains(r.DisplayResolution))
        {
          item.Add(r.DisplayResolution);
          result.Add(r);
        }
      }
      BindResolution(result);
      ChangeConnectState();
    }

    void cmbResolution_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      ChangeConnectState();
    }

    private void btnOK_Click(object sender, RoutedEventArgs e)
    {
      // The button caption chooses the action, so it relies on ChangeConnectState having set it.
      if (btnOK.Content.ToString().Equals("Connect"))
      {
        if (DeviceSelected != null && cmbResolution.Items.Count > 0)
        {
          DeviceSelected(this.cmbDevice.SelectedItem, this.cmbResolution.SelectedItem);
        }
        _dialog.Close();
      }
      else
      {
        // Disconnect acts only when a pair was recorded. It clears the main window's device,
        // resolution and remembered name so that a later opening starts with nothing connected. It
        // then flips the caption back and leaves the dialog open.
        if (selectedDevice != null && selectedResolution != null)
        {
          MainWindow main = Application.Current.MainWindow as MainWindow;
          main.doCameraNode.DisConnectVideo();
          main.DisableDeviceFuction();
          main.cameraNodeDisplayName = string.Empty;
          main.CurrentDevice = null;
          main.CurrentResolution = null;
          main.setDiagramPanelLableVisibility(true);
          main.SetDiagramPanelLableText("Camera is not connected");
          selectedDevice = null;
          selectedResolution = null;
          btnOK.Content = "Connect";
        }
      }
    }

    private void btnCancel_Click(object sender, RoutedEventArgs e)
    {
      _dialog.Close();
    }

    /// <summary>
    /// Example: with 1280x720 on camera X recorded, choosing X at 640x480 shows Connect, and
    /// choosing X at 1280x720 shows Disconnect.
    /// </summary>
    public void ChangeConnectState()
    {
      DsDevice dd = this.cmbDevice.SelectedItem == null ? null : cmbDevice.SelectedItem as DsDevice;
      Resolution qr = this.cmbResolution.SelectedItem == null ? null : cmbResolution.SelectedItem as Resolution;
      if (dd == null || qr == null)
      {
        btnOK.IsEnabled = false;
        return;
      }
      else
      {
        btnOK.IsEnabled = true;
      }
      // With no recorded pair the only action offered is Connect.
      if (selectedDevice == null || selectedResolution == null)
      {
        btnOK.Content = "Connect";
        return;
      }
      if (selectedDevice.DevicePath.Equals(dd.DevicePath) && selectedResolution.DisplayResolution.Equals(qr.DisplayResolution))
      {
        btnOK.Content = "Disconnect";
      }
      else
      {
        btnOK.Content = "Connect";
      }
    }
  }
}
