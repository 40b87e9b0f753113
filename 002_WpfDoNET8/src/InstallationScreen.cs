/*
 * Shows install or uninstall progress while the setup library runs on a worker thread and reports
 * back through window messages, which WndProc handles on the UI thread. The constructor sends the
 * plug-in choices, loads the rotating captions and starts a five-second timer. The install thread
 * starts only after first render, once the handle exists. Progress runs over 40 steps, or 3 after
 * the uninstall notice. Completion, error or uninstall-finished messages replace this window with
 * the next screen at the same position. With bDllSwitch clear, the timer adds 10 per tick and
 * fakes a finished install on the fourth tick.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.IO;
using System.Threading;
using System.Windows.Threading;
using System.Collections.Generic;
using System.Windows.Controls;
using System;
using System.Windows.Media.Animation;
using System.Windows.Input;

namespace WpfDoNET8
{
    /// <summary>
    /// InstallationScreen.xaml 的交互逻辑
    /// </summary>
    // UI显示
    // 2. 进度条

    public partial class InstallationScreen : Window
    {
        DispatcherTimer timer;

        List<string> tipMsg;
        List<string> mainMsg;
        List<string> slodeMsg;

        /// <summary>
        /// Next caption to show, kept within 0 to 5.
        /// </summary>
        int index;
        /// <summary>
        /// Counts the library's step messages; each adds one.
        /// </summary>
        int nTotalPos;
        /// <summary>
        /// Progress maximum: 40 while installing, 3 after the uninstall notice.
        /// </summary>
        int m_nTotalRange;
        Thread insThread;


        public InstallationScreen()
        {
            InitializeComponent();
            Title = "Ginstall";
            // AntiClosing cancels every close request, including this class's own Close calls, so
            // the handlers rely on Hide to take the window off screen.
            this.Closing += AntiClosing;

            m_nTotalRange = 40;

            progressBar.Maximum = m_nTotalRange;

            // Sends plug-in selections to the library before the install thread exists.
            Business.ProcessPlugins();

            nTotalPos = 0;

            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(5);
            timer.Tick += TimerTick;
            mainMsg = new List<string>()
            {
            (string)Application.Current.Resources["IDS_STATIC_CAPTIONS_FLASH1"],
            (string)Application.Current.Resources["IDS_STATIC_CAPTIONS_FLASH2"],
            (string)Application.Current.Resources["IDS_STATIC_CAPTIONS_FLASH3"],
            (string)Application.Current.Resources["IDS_STATIC_CAPTIONS_FLASH4"],
            (string)Application.Current.Resources["IDS_STATIC_CAPTIONS_FLASH5"],
            (string)Application.Current.Resources["IDS_STATIC_CAPTIONS_FLASH6"]
            };

            slodeMsg = new List<string>()
            {
                (string)Application.Current.Resources["IDS_STATIC_SHOWTEXT_FLASH1"],
                (string)Application.Current.Resources["IDS_STATIC_SHOWTEXT_FLASH2"],
                (string)Application.Current.Resources["IDS_STATIC_SHOWTEXT_FLASH3"],
                (string)Application.Current.Resources["IDS_STATIC_SHOWTEXT_FLASH4"],
                (string)Application.Current.Resources["IDS_STATIC_SHOWTEXT_FLASH5"],
                (string)Application.Current.Resources["IDS_STATIC_SHOWTEXT_FLASH6"]
            };

            tipMsg = new List<string>()
            {
                (string)Application.Current.Resources["IDS_INSTALL_STRING58"],
                (string)Application.Current.Resources["IDS_INSTALL_STRING39"],
                (string)Application.Current.Resources["IDS_INSTALL_STRING41"]
            };

            timerMain.Text = mainMsg[0];
            timerSlode.Text = slodeMsg[0];

            // Entry 0 is already shown, so the first tick shows the second caption.
            index = index + 1;
            index = index % mainMsg.Count;
            timer.Start();
        }

        // 防止左上角关闭
        private void AntiClosing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
        }
        private void TimerTick(object sender, EventArgs e)
        {

            // Captions and background move together: index 1 shows the second captions and
            // Svg_InstallFlow2, and index wraps from 5 to 0 after Svg_InstallFlow6.
            timerMain.Text = mainMsg[index];
            timerSlode.Text = slodeMsg[index];
            string key = string.Format("Svg_InstallFlow{0}", index + 1);
            bgBorder.Background = (ImageBrush)Application.Current.Resources[key];
            index = index + 1;
            index = index % mainMsg.Count;

            if (!Business.bDllSwitch)
            {
                // Simulated run: 10 per tick against the range 40 finishes on the fourth tick,
                // about 20 seconds in.
                this.progressBar.Value = this.progressBar.Value + 10;
                // 更新进度条的宽度
                UpdateProgressBarWidth();
                if (this.progressBar.Value >= m_nTotalRange)
                {
                    timer.Stop();
                    this.progressBar.Value = m_nTotalRange;
                    // 更新进度条的宽度
                    UpdateProgressBarWidth();
                    // 获取当前窗口的坐标位置
                    System.Windows.Rect rect = this.RestoreBounds;
                    var assemblyLocation = System.Reflection.Assembly.GetExecutingAssembly().Location;
                    var directoryName = System.IO.Path.GetDirectoryName(assemblyLocation);
                    // IsInstalled checks for this empty marker when the library is off.
                    File.WriteAllText(directoryName + "\\exist.txt", "");

                    BasicWindow wnd;
                    // Maintenance mode ends at the finish screen, otherwise at the selection
                    // screen, placed at this window's last position.
                    if (Globals.Maintenance)
                    {
                        wnd = new InstallFinishScreen { Left = rect.Left, Top = rect.Top };
                    }
                    else
                    {
                        wnd = new SelectionScreen { Left = rect.Left, Top = rect.Top };
                    }

                    this.Hide();
                    wnd.Show();
                    wnd.Activate();
                    wnd.Focus();
                    this.Close();
                }
            }
        }

        protected override void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);
            // Starting after first render ensures the window and its handle exist before the
            // library can post to it.
            StartInstallThread();
        }
        private void StartInstallThread()
        {
            if (Business.bDllSwitch)
            {
                IntPtr hwnd = new WindowInteropHelper(this).Handle;
                HwndSource source = HwndSource.FromHwnd(hwnd);
                // The hook is added before the thread starts so no library message goes unhandled.
                // Install runs off the UI thread, so the timer and messages keep being processed.
                source.AddHook(WndProc);
                insThread = new Thread(() => Business.Install(hwnd));
                insThread.Start();
            }
        }

        private void UpdateProgressBarWidth()
        {
            double currentValue = progressBar.Value;
            double maximumValue = progressBar.Maximum;
            // Sized by hand from the fraction of the maximum; e.g. 10 of 40 on a 400-pixel bar
            // gives 100 pixels.
            double indicatorWidth = (currentValue / maximumValue) * progressBar.ActualWidth;

            var indicator = (System.Windows.Shapes.Rectangle)progressBar.Template.FindName("PART_Indicator", progressBar);
            if (indicator != null)
            {
                indicator.Width = indicatorWidth;
            }
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {

            // 屏蔽系统快捷键
            // case 系统键事件：WM_SYSKEYDOWN， VK_F4 = 0x73;
            if (msg == 0x0104 && wParam.ToInt32() == 0x73)
            {
                handled = true;
            }
            switch (msg)
            {
                case 0x4E2:
                    // lParam points to UTF-16 text and wParam carries the TipType. ShowDialog
                    // holds this handler until the tip is dismissed.
                    string tipmessage = Marshal.PtrToStringUni(lParam);
                    TipType tipType = (TipType)(int)wParam;
                    TipScreen tipScreen = new TipScreen(tipmessage, tipType);
                    tipScreen.ShowDialog();
                    handled = true;
                    break;

                // 读取进度条
                case 0x464:// WM_USER_ADD_BAR
                    // The fortieth step fills the bar; later ones stay at the maximum because
                    // ProgressBar clamps Value.
                    nTotalPos++;
                    progressBar.Value = nTotalPos;
                    UpdateProgressBarWidth();
                    break;

                // 安装完成
                case 0x465:// WM_GCAD_INST_COMPLETED
                    progressBar.Value = m_nTotalRange;
                    // 更新进度条的宽度
                    UpdateProgressBarWidth();
                    handled = true;
                    // 获取当前窗口的坐标位置
                    System.Windows.Rect rect = this.RestoreBounds;
                    BasicWindow wnd;
                    if (Globals.Maintenance)
                    {

                        wnd = new InstallFinishScreen { Left = rect.Left, Top = rect.Top };
                    }
                    else
                    {
                        wnd = new SelectionScreen { Left = rect.Left, Top = rect.Top };
                    }
                    this.Hide();
                    wnd.Show();
                    wnd.Activate();
                    wnd.Focus();
                    this.Close();

                    // When the company name matches, the HKLM key is re-cased through a temporary
                    // name. Registry names compare case-insensitively, so a direct rename to the
                    // same letters would copy onto the key itself and then delete it.
                    string companyName = Business.GetResourceString("SETUP_COMPANYNAME");
                    if (companyName == "Norlafen")
                    {
                        Business.ReNameBelsavioReg("NorlaFen", "TempName");
                        Business.ReNameBelsavioReg("TempName", "Norlafen");
                    }

                    break;

                // 安装失败
                case 0x466:// WM_GCAD_INST_ERROR
                    // 读取DLL中的功能信息
                    if (!Business.ErrorToUnInstall())
                    {
                        progressBar.Value = m_nTotalRange;
                        // 更新进度条的宽度
                        UpdateProgressBarWidth();
                        System.Windows.Rect rect0 = this.RestoreBounds;
                        UninstallFinishScreen wndUnin = new UninstallFinishScreen { Left = rect0.Left, Top = rect0.Top };
                        this.Hide();
                        wndUnin.Show();
                        wndUnin.Focus();
                    }
                    else
                    {
                        Thread exitThread = new Thread(() => Business.InstallError(hwnd));
                        exitThread.Start();
                    }

                    this.Close();
                    handled = true;
                    break;

                // 修复过程进度条
                case 0x467:// WM_USER_REPAIR_BAR
                    nTotalPos++;
                    progressBar.Value = nTotalPos;
                    UpdateProgressBarWidth();
                    break;

                // 修改进度条
                case 0x468:// WM_USER_MODIFY_BAR
                    nTotalPos++;
                    progressBar.Value = nTotalPos;
                    UpdateProgressBarWidth();
                    break;

                // 修改UI界面
                case 0x46A:// WM_USER_REPAIR_TIP
                    // wParam indexes tipMsg, so only 0 to 2 are valid.
                    int val = (int)wParam;
                    timerTips.Text = tipMsg[val];
                    handled = true;
                    break;


                // 以下是卸载式

                // 设置卸载时的进度条范围
                case 0x4A1:// WM_STOP_CONNECTION_NOTICE
                    // Uninstall scale: 2 of 3 shows two thirds at once, and one more step message
                    // fills the bar.
                    m_nTotalRange = 3;
                    nTotalPos = 2;
                    progressBar.Maximum = m_nTotalRange;
                    progressBar.Value = nTotalPos;
                    UpdateProgressBarWidth();
                    handled = true;
                    break;

                // 对外卸载完成提示 WM_USER_UNINSTALL_FINISHED
                case 0x4A2:
                    // Fills the bar and moves to the uninstall finish screen at this window's
                    // position.
                    progressBar.Value = m_nTotalRange;
                    // 更新进度条的宽度
                    UpdateProgressBarWidth();
                    // 获取当前窗口的坐标位置
                    System.Windows.Rect rect1 = this.RestoreBounds;
                    UninstallFinishScreen wnd1 = new UninstallFinishScreen { Left = rect1.Left, Top = rect1.Top };
                    this.Hide();
                    wnd1.Show();
                    wnd1.Focus();
                    this.Close();
                    handled = true;
                    break;


            }
            // Always returns IntPtr.Zero; handled alone tells WPF whether to process the message
            // further.
            return IntPtr.Zero;
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Lets any left press on the window drag it.
            if (e.ChangedButton == MouseButton.Left)
            {
                this.DragMove();
            }
        }

        private void ConfigureProgressArc()
        {
            ProgressBar progressBar = this.FindName("progressBar") as ProgressBar;
            // An arc from the bar's fraction: 20 of 40 gives 180 degrees with IsLargeArc false,
            // running from the bar's centre to its right middle.
            var percent = progressBar.Value / progressBar.Maximum;
            var angle = 360 * percent;
            PathGeometry geometry = new PathGeometry();
            PathFigure figure = new PathFigure();
            geometry.Figures.Add(figure);
            ArcSegment arcSegment = new ArcSegment
            {
                Point = new Point(progressBar.ActualWidth, progressBar.ActualHeight / 2),
                Size = new Size(progressBar.ActualWidth / 2, progressBar.ActualHeight / 2),
                SweepDirection = SweepDirection.Clockwise,
                IsLargeArc = angle > 180,
                RotationAngle = angle
            };
            figure.StartPoint = new Point(progressBar.ActualWidth / 2, progressBar.ActualHeight / 2);
            figure.Segments.Add(arcSegment);
        }
    }
}
