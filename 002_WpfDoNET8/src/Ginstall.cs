/*
 * Runs the setup program's startup and holds the state and native bindings its screens share.
 * OnStartup loads resource dictionaries from XAML files beside the executable, copies switches and
 * message numbers into static fields, and then either loads external screen XAML or does the full
 * start: it optionally hands resources to the native toolkit and handles the "uninstall"
 * command-line verbs, takes a named mutex so only one copy runs, and picks the first screen.
 * Screens derive from BasicWindow, which hooks raw window messages so the native side can show
 * tips or close windows. Toolkit holds the P/Invoke entry points of SetupToolkit.dll.
 */
namespace WpfDoNET8 {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Effects;
    using System.Windows.Media.Imaging;
    using System.Windows.Shapes;
    using System.Windows.Interop;
    using System.Windows.Controls.Primitives;
    using System.IO;
    using Microsoft.Win32;
    using System.Threading;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Process-wide state read and written by App, the screens and BasicWindow. The message-number
    /// properties stay 0 until App.LoadDefine assigns them, so no message hook can match them
    /// before startup has run.
    /// </summary>
    public static class Globals
    {
        /// <summary>
        /// The screen currently shown; StartupWindow assigns it and shows it.
        /// </summary>
        public static Window gWnd { get; set; }
        public static bool Maintenance { get; set; }
        public static string InstallPath { get; set; }
        public static bool TianZheng { get; set; }
        public static bool VBA { get; set; }
        public static int WM_TIP { get; set; }
        public static int WM_CLOSE { get; set; }
        public static int WM_SHUTDOWN { get; set; }

        public static int WM_INSTALL_START { get; set; }
        public static int WM_INSTALL_FINISHED { get; set; }
        public static int WM_INSTALL_QUIT { get; set; }
        public static int WM_NSIS_START { get; set; }
        public static int WM_NSIS_FINISHED { get; set; }
        public static int WM_PROGRESS_STEP { get; set; }

        public static int WM_INSTALL_START1 { get; set; }
        public static int WM_UINSTALL_START { get; set; }
        public static int WM_UINSTALL_FINISHED { get; set; }
        public static bool ADC_Mode { get; set; }

        /// <summary>
        /// Shared string map with no fixed owner; any code can add or overwrite keys.
        /// </summary>
        public static Dictionary<string, string> _dict = new Dictionary<string, string>();
    }

    public partial class App : Application
    {
        /// <summary>
        /// Win32 base for private window messages; LoadDefine adds offsets to it so the install and
        /// uninstall notifications fall in the user range.
        /// </summary>
        private const int WM_USER = 0x0400;
        private static Mutex mutex;
        private static HiddenWindow hiddenWindow;
        [DllImport("gdi32.dll")]
        public static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

        [DllImport("user32.dll")]
        public static extern IntPtr GetDC(IntPtr hwnd);

        [DllImport("user32.dll")]
        public static extern int ReleaseDC(IntPtr hwnd, IntPtr hdc);

        /// <summary>
        /// Chooses the first screen once the mutex is held. For an existing install it finds the
        /// product's uninstall registry key, loads that folder's Config.xaml over the current
        /// resources, and reads ProductCategory to decide between ADC mode (WelcomeScreen) and
        /// maintenance (MaintenanceScreen). With no install it opens WelcomeScreen.
        /// </summary>
        private void StartupWindow()
        {
            if (Business.IsInstalled())
            {
                //获取产品已安装路径
                string SETUP_PRODUCTNAME = Business.GetResourceString("SETUP_PRODUCTNAME");
                string RES_LANGUAGE = Business.GetResourceString("RES_LANGUAGE");
                string SETUP_BETA = Business.GetResourceString("SETUP_BETA");
                // Any SETUP_BETA value other than "0" counts as beta.
                bool isBeta = (SETUP_BETA.CompareTo("0") != 0);
                // Key name is built as product name, "_", lowercase language, plus " " and
                // SETUP_SISBETA for beta builds. Product "P", language "EN", beta "0" gives
                // ...\Uninstall\P_en.
                string KEY_UNINSTALL = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\";
                KEY_UNINSTALL += SETUP_PRODUCTNAME;
                KEY_UNINSTALL += "_";
                KEY_UNINSTALL += RES_LANGUAGE.ToLower();
                if (isBeta)
                {
                    KEY_UNINSTALL += " " + Business.GetResourceString("SETUP_SISBETA");
                }
                // Opens the 32-bit registry view, so on 64-bit Windows this reads the WOW6432Node
                // copy of the key.
                var uKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32).OpenSubKey(KEY_UNINSTALL);
                var installLocation = uKey.GetValue("InstallLocation", "") as string;
                uKey.Close();
                // Runs after LoadRes, so entries in the installed folder's Config.xaml replace
                // same-named entries loaded from the setup folder.
                LoadExternalResources(installLocation + @"\Config.xaml");
                Globals.ADC_Mode = false;

                // 检查是否是ADC模式
                bool isADCMode = false;
                string installProductNames = "";
                RegistryKey productRegKey = null;

                // Reopens the same key to read ProductCategory. Any failure is swallowed and
                // leaves isADCMode false, which falls back to the maintenance screen.
                try
                {
                    productRegKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32).OpenSubKey(KEY_UNINSTALL);
                    if (productRegKey != null)
                    {
                        installProductNames = productRegKey.GetValue(@"ProductCategory", "") as string;
                        if (!string.IsNullOrEmpty(installProductNames))
                        {
                            isADCMode = true;
                        }
                    }
                }
                catch
                {
                    //ignore
                }
                finally
                {
                    if (productRegKey != null)
                    {
                        productRegKey.Close();
                    }
                }


                // A non-empty ProductCategory marks ADC mode. Its text replaces @@PRODNAME@@ in
                // the prompt; clkOk ends setup, and any other answer continues to WelcomeScreen
                // using the existing install path.
                if (isADCMode)
                {
                    Globals.InstallPath = installLocation;
                    string strMsg = ((string)App.Current.Resources["IDS_INSTALL_STRING62"]).Replace("@@PRODNAME@@", installProductNames);
                    TipRes result = Business.Tip(strMsg, TipType.Tip_YesNo, null);
                    if (result == TipRes.clkOk)
                    {
                        Shutdown();
                        return;
                    }
                    Globals.ADC_Mode = true;
                    Globals.gWnd = new WelcomeScreen();
                }
                else
                {
                    //Uninstall or Maintenance install
                    Globals.gWnd = new MaintenanceScreen();
                }
            }
            else
            {
                //install
                Globals.gWnd = new WelcomeScreen();
            }
            if (Globals.gWnd != null)
            {
                Globals.gWnd.Show();
                // The hidden window created in OnStartup was only needed until a visible screen
                // exists, so it is closed once gWnd is shown.
                if (Business.bDllSwitch)
                {
                    hiddenWindow.Close();
                }
            }
        }



        /// <summary>
        /// Order matters: LoadRes must run before LoadDefine and the switch checks, because both
        /// read values from the dictionaries it loads. When bExternalUISwitch is set, only the
        /// external screen XAML is loaded; no mutex is taken and StartupWindow is not called from
        /// here.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            //
            LoadRes();
            LoadDefine();
            if (Business.bExternalUISwitch)
            {
                Business.LoadExternalXaml("./xmal/install/WelcomeScreen.xaml");
                Business.LoadExternalXaml("./xmal/install/UserExpScreen.xaml");
                Business.LoadExternalXaml("./xmal/install/SelectionScreen.xaml");
                Business.LoadExternalXaml("./xmal/install/InstallFinishScreen.xaml");
                Business.LoadExternalXaml("./xmal/install/installationscreen.xaml");
                Business.LoadExternalXaml("./xmal/uninstall/MaintenanceScreen.xaml");
                Business.LoadExternalXaml("./xmal/uninstall/ModifyScreen.xaml");
                Business.LoadExternalXaml("./xmal/uninstall/UninstallFinishScreen.xaml");
                Business.LoadExternalXaml("./xmal/uninstall/UninstallScreen.xaml");
            }
            else
            {
                //SetupToolkit.dll
                var Setup_Name = Business.GetResourceString("IDS_INSTALL_STRING22");
                if (Business.bDllSwitch)
                {
                    // Hands the loaded resources to the native toolkit before the hidden window is
                    // created and any native step runs.
                    Business.SendResource();


                    hiddenWindow = new HiddenWindow();
                    hiddenWindow.Show();
                    // res is read right after Show; false means the hidden window's setup failed,
                    // so startup stops.
                    if (!hiddenWindow.res)
                    {
                        Shutdown();
                        return;
                    }

                    string[] args = Environment.GetCommandLineArgs();
                    // Only args[1] is examined, because args[0] is the executable path.
                    // "uninstall" confirms and starts the real uninstall; "uninstallindeed" shows
                    // UninstallScreen modally and then exits.
                    if (args.Length > 1)
                    {
                        var cmd = args[1];
                        if (cmd.Equals("uninstall"))
                        {
                            //已有安装程序运行
                            if (Business.CheckGcadProcess("Ginstall") != 0)
                            {
                                string strtip = Business.GetResourceString("IDS_INSTALL_STRING21");
                                Business.Tip(strtip, TipType.Tip_Error);
                                Shutdown();
                                return;
                            }
                            string strRunning = (string)Current.Resources["IDS_INSTALL_STRING10"];
                            if (Business.CheckGcadRunning("gcad", strRunning))
                            {
                                Shutdown();
                                return;
                            }
                            //确认卸载吗?
                            string str = Business.GetResourceString("IDS_INSTALL_STRING14");
                            var res = Business.Tip(str, TipType.Tip_Propt);
                            if (res != TipRes.clkOk)
                            {
                                Shutdown();
                                return;
                            }

                            Business.UninstallIndeed();
                            Shutdown();
                            return;
                        }
                        else if (cmd.Equals("uninstallindeed"))
                        {
                            Window Wnd = new UninstallScreen();
                            Wnd.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                            Wnd.ShowDialog();
                            Shutdown();
                            return;
                        }
                    }
                }
                mutex = null;
                // The mutex is named by the resource string IDS_INSTALL_STRING22 and owned on
                // creation. createdNew is false when another process already holds that name,
                // which is how a second copy is detected.
                mutex = new Mutex(true, Setup_Name, out createdNew);
                if (!createdNew)
                {
                    //已有安装程序运行
                    string str = Business.GetResourceString("IDS_INSTALL_STRING21");
                    Business.Tip(str, TipType.Tip_Error);
                    Application.Current.Shutdown();
                    return;
                }
                StartupWindow();
            }

        }

        /// <summary>
        /// The mutex is released only by the instance that created it, since ReleaseMutex on a
        /// mutex this thread doesn't own would throw.
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            if (mutex != null && createdNew)
            {
                mutex.ReleaseMutex();
                mutex.Dispose();
            }

            if (mut != null && created)
            {
                mut.ReleaseMutex();
                mut.Dispose();
            }
            base.OnExit(e);
        }


        ///////////////////////////////////////////////////////////////////////////////////////
        private void LoadExternalResources(String filePath)
        {
            if (System.IO.File.Exists(filePath))
            {
                // 创建一个文件流，用于读取XAML文件
                using FileStream fs = File.OpenRead(filePath);

                // 使用XamlReader类来解析XAML文件
                ResourceDictionary dict = (ResourceDictionary)System.Windows.Markup.XamlReader.Load(fs);

                // 将资源字典的内容添加到应用程序的资源中
                foreach (var key in dict.Keys)
                {
                    App.Current.Resources[key] = dict[key];
                }
            }
        }
        /// <summary>
        /// Set by the Mutex constructor in OnStartup and checked in OnExit.
        /// </summary>
        private static bool createdNew;
        private static Mutex mut;
        private static bool created;

        /// <summary>
        /// Finds the best PNG for a scale percentage, stepping down by 25 until a file exists. With
        /// suoFang 150 it tries name150.png, name125.png, name100.png; if none exist the next step
        /// is 75, below 100, so it returns null. The first try is not bounded, so a starting value
        /// of 75 still looks for name75.png.
        /// </summary>
        public ImageBrush LoadPng(String rootPath, String pngName, int suoFang)
        {
            String absPath = rootPath + "/Images/" + pngName + suoFang.ToString() + ".png";
            while (!File.Exists(absPath))
            {
                suoFang -= 25;
                if (suoFang < 100)
                {
                    return null;
                }
                absPath = rootPath + "/Images/" + pngName + suoFang.ToString() + ".png";
            }
            Uri uri = new Uri(absPath, UriKind.Absolute);
            ImageBrush imgBrush = new ImageBrush();
            imgBrush.ImageSource = new BitmapImage(uri);
            return imgBrush;
        }

        /// <summary>
        /// Replaces image resources with scaled PNGs from the Images folder next to the executable.
        /// </summary>
        public void LoadImages()
        {
            IntPtr hdc = GetDC(IntPtr.Zero);
            int dpiX = GetDeviceCaps(hdc, 88);
            ReleaseDC(IntPtr.Zero, hdc);

            // Turns the device value into a percentage of 96: 96 gives 100, 120 gives 125, 144
            // gives 150.
            int suoFang = dpiX * 100 / 96;
            //获取资源文件的绝对路径
            string exePath = System.Reflection.Assembly.GetExecutingAssembly().Location;
            string rootPath = System.IO.Path.GetDirectoryName(exePath);

            ResourceDictionary dictAll = new ResourceDictionary();
            // Only the keys of the embedded images.xaml are used, as the list of image names; its
            // values are ignored.
            dictAll.Source = new Uri(@"pack://application:,,,/res/images.xaml", UriKind.RelativeOrAbsolute);

            foreach (var key in dictAll.Keys)
            {
                String oldkey = (String)key;
                // Every key must be a string. The "Svg_" prefix is dropped to get the file name,
                // so key Svg_Logo at 125 looks for Images/Logo125.png.
                String newKey = oldkey.Replace("Svg_", "");
                ImageBrush image = LoadPng(rootPath, newKey, suoFang);
                if (image != null)
                {
                    // Writes into the second merged dictionary under the original key, so the
                    // application resources must already have at least two merged dictionaries.
                    // Images with no matching PNG keep their existing value.
                    App.Current.Resources.MergedDictionaries[1][key] = image;
                }
            }
        }

        /// <summary>
        /// Uses svgimages.xaml from the executable folder when present; otherwise it falls back to
        /// PNG lookup by screen scale.
        /// </summary>
        protected void LoadImageRes()
        {
            //获取资源文件的绝对路径
            string exePath = System.Reflection.Assembly.GetExecutingAssembly().Location;
            string rootPath = System.IO.Path.GetDirectoryName(exePath);

            if (System.IO.File.Exists(rootPath + @"\" + @"svgimages.xaml"))
            {
                LoadExternalResources(rootPath + @"\" + @"svgimages.xaml");
            }
            else
            {
                LoadImages();
            }
        }

        /// <summary>
        /// Loads tips, strings, Config and UIConfig in that order, so later files override earlier
        /// ones on shared keys, then resolves images and reads the switches.
        /// </summary>
        protected void LoadRes()
        {
            //获取资源文件的绝对路径
            string exePath = System.Reflection.Assembly.GetExecutingAssembly().Location;
            string rootPath = System.IO.Path.GetDirectoryName(exePath);

            LoadExternalResources(rootPath + @"\" + @"tips.xaml");
            LoadExternalResources(rootPath + @"\" + @"Strings.xaml");
            LoadExternalResources(rootPath + @"\" + @"Config.xaml");
            LoadExternalResources(rootPath + @"\" + @"UIConfig.xaml");

            LoadImageRes();

            // Both keys must exist as booleans in one of the loaded dictionaries; a missing key
            // unboxes null and throws.
            Business.bExternalUISwitch = (bool)(App.Current.Resources[@"ExternalXmal"]);
            Business.bDllSwitch = (bool)(App.Current.Resources[@"BussinessOpen"]);

            // Keeps the enabled button brushes in statics so AbleBtnClr can restore them after
            // DisableBtnClr overwrites the resource entries.
            BasicWindow.Btn_Background = (SolidColorBrush)(Current.Resources["Btn_Background"]);
            BasicWindow.Btn_Background_Hover = (SolidColorBrush)(Current.Resources["Btn_Background_Hover"]);
            BasicWindow.Btn_Background_Pressed = (SolidColorBrush)(Current.Resources["Btn_Background_Pressed"]);
        }
        /// <summary>
        /// Fills Globals from the loaded resources and sets fixed message numbers.
        /// </summary>
        protected void LoadDefine()
        {
            Globals.Maintenance = false;
            Globals.ADC_Mode = false;
            Globals.InstallPath = (String)(App.Current.Resources["SETUP_PATH"]);
            // Only the exact string "1" turns a flag on; any other value or a missing key gives
            // false.
            Globals.TianZheng = (String)App.Current.Resources["Config_TZ_Check"] == @"1";
            Globals.VBA = (String)App.Current.Resources["Config_VBA_Check"] == @"1";
            //Message
            Globals.WM_TIP = 1246;
            Globals.WM_CLOSE = 1247;
            Globals.WM_SHUTDOWN = 1248;

            Globals.WM_INSTALL_START = (WM_USER + 100);
            Globals.WM_INSTALL_FINISHED = (WM_USER + 101);
            Globals.WM_INSTALL_QUIT = (WM_USER + 102);
            Globals.WM_NSIS_START = (WM_USER + 103);
            Globals.WM_NSIS_FINISHED = (WM_USER + 104);
            Globals.WM_PROGRESS_STEP = (WM_USER + 106);

            Globals.WM_INSTALL_START1 = (WM_USER + 200);
            Globals.WM_UINSTALL_START = (WM_USER + 201);
            Globals.WM_UINSTALL_FINISHED = (WM_USER + 202);
        }
    }

    /// <summary>
    /// Base class for the setup screens: it routes raw window messages through WndProc and switches
    /// the shared button colours between enabled and disabled.
    /// </summary>
    public class BasicWindow : Window
    {
        public static SolidColorBrush Btn_Background;
        public static SolidColorBrush Btn_Background_Hover;
        public static SolidColorBrush Btn_Background_Pressed;
        public BasicWindow()
        {
        }
        /// <summary>
        /// Points the three button resource keys at the disabled brush. The change is made in the
        /// application resources, so it reaches every window using these keys, not only this one.
        /// </summary>
        public void DisableBtnClr()
        {
            App.Current.Resources["Btn_Background"] = App.Current.Resources["Btn_Background_Disable"];
            App.Current.Resources["Btn_Background_Hover"] = App.Current.Resources["Btn_Background_Disable"];
            App.Current.Resources["Btn_Background_Pressed"] = App.Current.Resources["Btn_Background_Disable"];
        }
        /// <summary>
        /// Restores the brushes saved in LoadRes; if LoadRes has not run, the statics are null and
        /// null is written.
        /// </summary>
        public void AbleBtnClr()
        {
            App.Current.Resources["Btn_Background"] = Btn_Background;
            App.Current.Resources["Btn_Background_Hover"] = Btn_Background_Hover;
            App.Current.Resources["Btn_Background_Pressed"] = Btn_Background_Pressed;
        }
        /// <summary>
        /// The native handle exists only from this point on, so the message hook is added here
        /// rather than in the constructor.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            _hwnd = new WindowInteropHelper(this).Handle;
            HwndSource source = HwndSource.FromHwnd(_hwnd);
            source.AddHook(WndProc);

            Title = "Ginstall";
        }

        /// <summary>
        /// Handles Alt+F4, native tip requests, the system close command and the custom close
        /// message. handled = true keeps WPF from also processing a message.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            //禁用安装窗口正在安装点×时，关闭窗口导致的后续问题
            if (msg == 260)
            {//WM_SYSKEYDOWN
                if (wParam.ToInt32() == 115)//alt+F4关闭程序
                {
                    // Once IsFinish is set, Alt+F4 exits without asking. Otherwise it asks with
                    // the install or maintenance wording and always marks the key handled, so the
                    // window never closes on its own.
                    if (IsFinish)
                    {
                        handled = true;
                        Application.Current.Shutdown();
                        return IntPtr.Zero;
                    }
                    string strMsg = Business.GetResourceString("IDS_INSTALL_STRING57");

                    if (IsMaintenance)
                    {
                        strMsg = Business.GetResourceString("IDS_INSTALL_STRING55");
                    }
                    TipRes result = Business.Tip(strMsg, TipType.Tip_Propt, this);

                    if (result == TipRes.clkOk)
                    {
                        Application.Current.Shutdown();
                    }
                    handled = true;
                }
            }
            // Native code posts tip requests here. lParam must point to a UTF-16 string and wParam
            // holds the TipType value. An error tip ends the application after it is dismissed.
            if (msg == Globals.WM_TIP)
            {
                var prompt = Marshal.PtrToStringUni(lParam);
                var type = (TipType)(int)wParam;
                var tip = new TipScreen(prompt, type);
                tip.ShowDialog();
                if (tip._tipType == TipType.Tip_Error)
                {
                    Application.Current.Shutdown();
                }
                handled = true;
            }
            else if (msg == 0x0112 && wParam.ToInt32() == 0xF060)//0xF060==SC_CLOSE
            {
                handled = true;
            }
            else if (msg == Globals.WM_CLOSE)
            {
                handled = true;
                Close();
            }
            return IntPtr.Zero;

        }

        /// <summary>
        /// DragMove can throw when the left button is no longer down; the empty catch drops that
        /// and any other exception so a drag never crashes the screen.
        /// </summary>
        public void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (e.ChangedButton == MouseButton.Left)
                    this.DragMove();
            }
            catch { }
        }
        //最小化
        public void Minimize(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        //关闭程序
        public void Shutdown(object sender, RoutedEventArgs e)
        {

            string strMsg = Business.GetResourceString("IDS_INSTALL_STRING57");
            TipRes result = Business.Tip(strMsg, TipType.Tip_Propt, this);
            if (result == TipRes.clkOk)
            {
                Application.Current.Shutdown();
            }
        }
        /// <summary>
        /// Set in OnSourceInitialized; zero before then.
        /// </summary>
        public IntPtr _hwnd;
        //只有单击，没有双击
        public void ToggleClick(object sender, RoutedEventArgs e)
        {
            // A click that leaves the toggle unchecked is undone, so clicking it turns it on but a
            // second click never turns it off.
            if (sender is ToggleButton button && button.IsChecked == false)
            {
                button.IsChecked = true;
            }
        }

        /// <summary>
        /// WndProc reads these two flags to choose how Alt+F4 behaves.
        /// </summary>
        public bool IsFinish = false;
        public bool IsMaintenance = false;
    }

    /// <summary>
    /// P/Invoke bindings to SetupToolkit.dll. Every entry uses Unicode strings and Cdecl, so the
    /// native exports must match both. bool returns are marshalled as 4-byte Win32 BOOL by default.
    /// </summary>
    internal class Toolkit
    {
        [DllImport("SetupToolkit.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SendDictionary(KeyValuePair[] pairs, int count, int type = 0);
        [DllImport("SetupToolkit.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool CheckSysInGCAD(IntPtr hwnd);
        [DllImport("SetupToolkit.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int InstallStart(IntPtr hwnd);
        [DllImport("SetupToolkit.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool CheckInstalled();
        [DllImport("SetupToolkit.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool GcadUnInstallIndeed();
        [DllImport("SetupToolkit.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool GcadUnInstall(IntPtr hwnd);
        [DllImport("SetupToolkit.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GcadInstallError(IntPtr hwnd);
        [DllImport("SetupToolkit.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool ReadIniFile();
        [DllImport("SetupToolkit.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool GetFeture(Business.Feature[] sel);
        [DllImport("SetupToolkit.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SendGcadPath(string path);
        [DllImport("SetupToolkit.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void WriteRegister(IntPtr hwnd);
        [DllImport("SetupToolkit.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void OnFinished(int nClassic);
        [DllImport("SetupToolkit.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void PrivacySet(int nUserSet, string strMail);
        [DllImport("SetupToolkit.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool TestPath(IntPtr hwnd, string chPath);
        [DllImport("SetupToolkit.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool EmptyFolder(string sDir);
        [DllImport("SetupToolkit.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int isRunning(string FileName, string Path = "");
        [DllImport("SetupToolkit.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool TerminateTheProcess(int dwProcessId);
        [DllImport("SetupToolkit.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void KillGcqiIwebProxyProcess(bool blnWaitGcqi = false);
        [DllImport("SetupToolkit.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool ErrorToUnInstall();
        [DllImport("SetupToolkit.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool ExecCmd(string strParameters, IntPtr hwnd);
        [DllImport("SetupToolkit.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void UpdateCadInstallType(int nSelType);

        /// <summary>
        /// Sequential layout with two wide-string pointers, so each array element reaches native
        /// code as a pair of LPWSTR fields in Key, Value order.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct KeyValuePair
        {
            [MarshalAs(UnmanagedType.LPWStr)]
            public string Key;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string Value;
        }

    }




}
