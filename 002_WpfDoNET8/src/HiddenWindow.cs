/*
 * Runs the start-up checks once the window handle exists and stores the system check result in
 * res. If the user cancels the prompt about a running copy, res is cleared and the application
 * shuts down.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Controls;

namespace WpfDoNET8
{
    /// <summary>
    /// HiddenWindow.xaml 的交互逻辑
    /// </summary>
    public partial class HiddenWindow : BasicWindow
    {
        public IntPtr hwnd = IntPtr.Zero;
        public bool res = true;
        public HiddenWindow()
        {
            InitializeComponent();
            hwnd = IntPtr.Zero;
        }
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // The handle exists only from OnSourceInitialized on, so the checks cannot run in the
            // constructor.
            hwnd = new WindowInteropHelper(this).Handle;
            res = Business.CheckSystem(hwnd);
            string tips = (string)Application.Current.Resources["IDS_INSTALL_STRING10"];
            if (Business.CheckGcadRunning("gcad", tips))
            {
                res = false;
                Close();
                Application.Current.Shutdown();
                return;
            }
        }
    }
}
