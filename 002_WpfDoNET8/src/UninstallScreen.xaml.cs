/*
 * Runs the uninstall and shows its progress. After the first render, one of two paths runs. With
 * Business.bDllSwitch set, a message hook goes on this window's handle and Business.Uninstall runs
 * on a separate thread that sends custom window messages back. Otherwise a timed progress sequence
 * runs on the UI thread. WndProc turns those messages into progress updates, modal tip or error
 * dialogs, or the hand-off to UninstallFinishScreen, which a polling timer holds back while the
 * left button is down or the mouse is captured.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Shapes;

namespace WpfDoNET8
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media.Animation;
    using System.Windows.Shapes;
    using System.Windows.Threading;

    /// <summary>
    /// UninstallScreen.xaml 的交互逻辑
    /// </summary>
    public partial class UninstallScreen : Window
    {
        private const int VK_LBUTTON = 0x01;

        [DllImport("user32.dll", EntryPoint = "GetCapture")]
        private static extern IntPtr GetCapture();

        [DllImport("user32.dll", EntryPoint = "GetAsyncKeyState")]
        private static extern short GetAsyncKeyState(int vKey);

        public UninstallScreen()
        {
            InitializeComponent();

            this.Title = "Ginstall";
            this.msgSlode.Text = (string)Application.Current.Resources["IDS_STATIC_UNINSTALL_STRING1"];
            this.msgMain.Text = (string)Application.Current.Resources["IDS_STATIC_UNINSTALL_STRING2"];
            this.msgTip.Text = (string)Application.Current.Resources["IDS_INSTALL_STRING47"];
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                // DragMove runs a modal move loop while the button is held; IsDraggingOrCaptured
                // detects this state so the finish hand-off never happens mid-drag.
                DragMove();
            }
        }

        protected override void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);

            // Deferred until after first render so the window already has an HWND for the hook and
            // the worker thread.
            StartUninstallThread();
        }

        private async void StartUninstallThread()
        {
            if (Business.bDllSwitch)
            {
                IntPtr hwnd = new WindowInteropHelper(this).Handle;
                HwndSource source = HwndSource.FromHwnd(hwnd);
                // The hook is added before the worker starts; otherwise messages the engine sends
                // early would reach only the default window procedure.
                source.AddHook(new HwndSourceHook(this.WndProc));

                // Business.Uninstall receives the handle so it can send progress messages back to
                // this window; the thread is neither stored nor joined.
                Thread uninstallThread = new Thread(() => Business.Uninstall(hwnd));
                uninstallThread.Start();
            }
            else
            {
                // Without the engine, the bar steps to 30, 60 and 90 with one-second pauses that
                // leave the UI thread free, then the finish screen follows as in ShowFinishAndClose.
                await System.Threading.Tasks.Task.Delay(1000);
                this.progressBar.Value = 30;
                UpdateProgressBarWidth();
                await System.Threading.Tasks.Task.Delay(1000);
                this.progressBar.Value = 60;
                UpdateProgressBarWidth();
                await System.Threading.Tasks.Task.Delay(1000);
                this.progressBar.Value = 90;
                UpdateProgressBarWidth();
                await System.Threading.Tasks.Task.Delay(1000);
                Rect uninstallScreen_LocationAndSize = this.RestoreBounds;
                UninstallFinishScreen uninstallFinishScreen = new UninstallFinishScreen() { Left = uninstallScreen_LocationAndSize.Left, Top = uninstallScreen_LocationAndSize.Top };
                this.Hide();
                uninstallFinishScreen.ShowDialog();
                this.Close();
            }
        }

        private void UpdateProgressBarWidth()
        {
            double value = this.progressBar.Value;
            double maximum = this.progressBar.Maximum;
            // Example: Value 60, Maximum 100 and ActualWidth 300 give an indicator 180 wide.
            double width = value / maximum * this.progressBar.ActualWidth;
            // The indicator is sized by hand on the PART_Indicator rectangle of the custom
            // template; a template without that part leaves the width unchanged.
            Rectangle progressBarIndicator = (Rectangle)this.progressBar.Template.FindName("PART_Indicator", this.progressBar);
            if (progressBarIndicator != null)
            {
                progressBarIndicator.Width = width;
            }
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            const int WM_SYSKEYDOWN = 0x0104;
            const int VK_F4 = 0x73;
            const int WM_USER_PERCENT = 0x464;
            const int WM_USER_FINISH = 0x465;
            const int WM_USER_CLOSE = 0x466;
            const int WM_USER_VALUE = 0x467;
            const int WM_USER_ERROR = 0x468;
            const int WM_USER_TIP = 0x4DE;
            // Alt+F4 is swallowed so the keyboard cannot close the window; the switch below has no
            // case for this message.
            if (msg == WM_SYSKEYDOWN && wParam.ToInt32() == VK_F4)  // 检查是否是 Alt+F4
            {
                handled = true;  // 标记消息已处理，阻止默认行为
            }
            switch (msg)
            {
                //SoftComTipMsgProc
                case WM_USER_TIP:
                    // lParam points to UTF-16 text and wParam carries the TipType value.
                    string tipMsgParam = Marshal.PtrToStringUni(lParam);
                    TipType tipType = (TipType)(int)wParam;
                    TipScreen tipScreen = new TipScreen(tipMsgParam, tipType);
                    tipScreen.ShowDialog();
                   // The tip screen's own _tipType, read after the modal dialog closes, decides
                   // whether the whole application exits.
                   if (tipScreen._tipType == TipType.Tip_Error)
                    {
                        Application.Current.Shutdown();
                    }
                   handled = true;
                    break;
                //SoftComPbMsgProc
                case WM_USER_PERCENT:
                    break;
                //SoftComCloseMsgProc
                case WM_USER_FINISH:
                    // Completion: the bar is forced to full, then the finish screen is shown now
                    // or deferred until the mouse is released.
                    this.progressBar.Value = 100;
                    UpdateProgressBarWidth();
                    handled = true;
                    Rect uninstallScreen_LocationAndSize = this.RestoreBounds;

                    if (IsDraggingOrCaptured(hwnd))
                    {
                        QueueFinishWhenDragReleased(uninstallScreen_LocationAndSize);
                    }
                    else
                    {
                        ShowFinishAndClose(uninstallScreen_LocationAndSize);
                    }
                    break;
                //SoftComCloseMsgProc
                case WM_USER_CLOSE:
                    this.Close();
                    break;
                //SoftComPbMsgProc
                case WM_USER_VALUE:
                    // wParam is an absolute percentage; ProgressBar coerces values outside 0..100,
                    // so 120 shows as 100.
                    int progress = (int)wParam;
                    this.progressBar.Value = progress;
                    UpdateProgressBarWidth();
                    break;
                case WM_USER_ERROR:
                    string errorMessage = Business.GetResourceString("IDS_INSTALL_STRING13");
                    TipScreen errorScreen = new TipScreen(errorMessage, TipType.Tip_Error);
                    errorScreen.ShowDialog();
                    Application.Current.Shutdown();
                    handled = true;
                    break;
                case 0x46A:
                    // Relative step; for example 95 plus 10 is coerced to 100.
                    this.progressBar.Value += 10;
                    UpdateProgressBarWidth();
                    handled = true;
                    break;
                case 0x4C8:
                    break;
                case 0x4C9:
                    break;
                case 0x4CA:
                    // Same completion flow as WM_USER_FINISH; the hook already runs on the UI
                    // thread, so Dispatcher.Invoke runs the assignment at once.
                    this.Dispatcher.Invoke(() =>
                    {
                        this.progressBar.Value = 100;
                    });
                    UpdateProgressBarWidth();
                    handled = true;
                    Rect uninstallScreen_LocationAndSize2 = this.RestoreBounds;

                    if (IsDraggingOrCaptured(hwnd))
                    {
                        QueueFinishWhenDragReleased(uninstallScreen_LocationAndSize2);
                    }
                    else
                    {
                        ShowFinishAndClose(uninstallScreen_LocationAndSize2);
                    }
                    break;
                case 0x469:
                    break;
                default:
                    break;
            }
            // Zero is returned for every message; only the handled flag decides whether WPF passes
            // the message on.
            return IntPtr.Zero;
        }

        /// <summary>
        /// True if the physical key state, WPF's mouse state, a WPF capture or Win32 capture on
        /// this window shows a press or capture.
        /// </summary>
        private static bool IsDraggingOrCaptured(IntPtr hwnd)
        {
            if ((GetAsyncKeyState(VK_LBUTTON) & 0x8000) != 0) return true;
            if (Mouse.LeftButton == MouseButtonState.Pressed) return true;
            if (Mouse.Captured != null) return true;
            if (GetCapture() == hwnd && hwnd != IntPtr.Zero) return true;
            return false;
        }

        /// <summary>
        /// Created on the first deferral and reused; _finishPending and _finishPendingBounds hold
        /// the request it serves.
        /// </summary>
        private DispatcherTimer _finishPollTimer;
        private bool _finishPending;
        private Rect _finishPendingBounds;

        /// <summary>
        /// While a finish is pending, repeated calls only overwrite the stored bounds and share the
        /// one timer.
        /// </summary>
        private void QueueFinishWhenDragReleased(Rect position)
        {
            _finishPending = true;
            _finishPendingBounds = position;
            if (_finishPollTimer == null)
            {
                _finishPollTimer = new DispatcherTimer(DispatcherPriority.Background)
                {
                    Interval = TimeSpan.FromMilliseconds(100)
                };
                // Example: a release 250 ms after queuing is seen on the third tick, at about 300
                // ms, which stops the timer and shows the finish screen.
                _finishPollTimer.Tick += (_, _) =>
                {
                    if (!_finishPending) return;
                    IntPtr hwnd = new WindowInteropHelper(this).Handle;
                    if (IsDraggingOrCaptured(hwnd)) return;
                    _finishPending = false;
                    _finishPollTimer.Stop();
                    ShowFinishAndClose(_finishPendingBounds);
                };
            }
            if (!_finishPollTimer.IsEnabled)
            {
                _finishPollTimer.Start();
            }
        }

        /// <summary>
        /// Places the finish screen at this window's top-left, hides this window and blocks in
        /// ShowDialog; called from WndProc, this nests a modal loop inside the hook.
        /// </summary>
        private void ShowFinishAndClose(Rect position)
        {
            UninstallFinishScreen uninstallFinishScreen = new UninstallFinishScreen()
            {
                Left = position.Left,
                Top = position.Top
            };
            this.Hide();
            uninstallFinishScreen.ShowDialog();
            this.Close();
        }
    }
}
