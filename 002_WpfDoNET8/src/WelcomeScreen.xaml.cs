/*
 * Collects the install folder, the license consent and the TianZheng and VBA flags into Globals,
 * then hands off to InstallationScreen. The path lives in PathBox, and every change to its text is
 * copied into Globals.InstallPath, so any code that sets PathBox.Text also updates the global.
 * Install, reached by its button or the Enter key, checks consent, the path and whether the folder
 * is empty. It then opens the next window at this window's position and closes this one.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace WpfDoNET8
{
    /// <summary>
    /// 欢迎window
    /// 用于设置安装选项
    /// InstallationScreen的前一级
    /// </summary>
    public partial class WelcomeScreen : BasicWindow
    {

        /// <summary>
        /// Mirrors CB_Agreement and starts false on every new screen; Install refuses to go on
        /// while it is false.
        /// </summary>
        public bool _agreement;
        public WelcomeScreen()
        {
            InitializeComponent();

            Loaded += WelcomeScreen_Loaded;

            //startup center
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            // Assigning PathBox.Text fires TextBox_TextChanged, which writes the trimmed text back
            // into Globals.InstallPath, so a stored C:\App\\ becomes C:\App here.
            if (Globals.InstallPath.EndsWith('\\'))
            {
                PathBox.Text = Globals.InstallPath.TrimEnd('\\');
            }
            else
            {
                PathBox.Text = Globals.InstallPath;
            }

            // Cleared again in WelcomeScreen_Loaded, so the window first appears in front of
            // others without staying pinned there.
            Topmost = true;

            _agreement = false;

            // Only a Config_TZ_Show value of exactly "1" turns the TianZheng flag on by default;
            // any other value turns it off.
            string sTZShow = (string)Application.Current.Resources["Config_TZ_Show"];

            if (sTZShow.Equals("1"))
            {
                Globals.TianZheng = true;
            }
            else
            {
                Globals.TianZheng = false;
            }

            // VBA is reset to off each time this screen is built, whatever an earlier screen set.
            Globals.VBA = false;

            // Starts in the same state that Agreement gives an unchecked consent box.
            DisableBtnClr();

            //ADC
            if (Globals.ADC_Mode)
            {
                // In ADC_Mode the path can be neither typed nor browsed.
                PathBox.IsReadOnly = true;

                PathBtn.Visibility = Visibility.Hidden;

                //配置InstallPath的样式
                Loaded += (s, e) =>
                {
                    //获取ScrollViewer元素
                    var scrollViewer = PathBox.Template.FindName("PART_ContentHost", PathBox) as ScrollViewer;

                    //找到并修改边框
                    if (scrollViewer?.Parent is Border border)
                    {
                        // Runs from Loaded because the TextBox template, and so PART_ContentHost,
                        // is only applied by then; if the host's parent is not a Border, nothing
                        // is restyled.
                        border.Background = new SolidColorBrush(Color.FromRgb(0xF0, 0xF0, 0xF0));
                        border.BorderBrush = new SolidColorBrush(Color.FromRgb(0xC8, 0xC8, 0xC8));
                    }
                };

            }
        }

        private void WelcomeScreen_Loaded(object sender, RoutedEventArgs e)
        {
            Topmost = false;
        }

        private void TianZheng(object sender, RoutedEventArgs e)
        {
            // Replaces the Config_TZ_Show default chosen in the constructor with the user's
            // choice.
            Globals.TianZheng = (bool)CB_TianZheng.IsChecked;
        }

        private void VBA(object sender, RoutedEventArgs e)
        {
            Globals.VBA = (bool)CB_VBA.IsChecked;
        }

        private void WindowKeyDown(object sender, KeyEventArgs e)
        {
            // Enter runs the same checks as the Install button.
            if (e.Key == Key.Enter) Install(sender, e);
        }

        private void Agreement(object sender, RoutedEventArgs e)
        {
            _agreement = (bool)CB_Agreement.IsChecked;

            // Checking consent calls AbleBtnClr and unchecking it calls DisableBtnClr.
            if(_agreement)
                AbleBtnClr();
            else
                DisableBtnClr();
        }

        //Options: System Requirement、Activation Mode、Path.
        private void Options(object sender, RoutedEventArgs e)
        {
            //Options压缩方式为：Hidden实现只剩footer
            if (OptionsGrid.Visibility == Visibility.Visible)
            {
                // Hidden keeps these elements' space in the layout, unlike Collapsed.
                OptionsGrid.Visibility = Visibility.Hidden;
                Requirements.Visibility = Visibility.Hidden;
                TB_SysReq.Visibility = Visibility.Hidden;
                TB_ActivM.Visibility = Visibility.Hidden;
            }
            else
            {
                OptionsGrid.Visibility = Visibility.Visible;
                Requirements.Visibility = Visibility.Visible;
                TB_SysReq.Visibility = Visibility.Visible;
                TB_ActivM.Visibility = Visibility.Visible;
            }

            string sLanguage = (string)Application.Current.Resources["RES_LANGUAGE"];
            string sTZShow = (string)Application.Current.Resources["Config_TZ_Show"];

            // When Config_TZ_Show is "0" the TianZheng row shrinks to zero height and its checkbox
            // and label collapse; this runs on every toggle, so the row stays gone whichever way
            // the panel is switched.
            if (sTZShow.Equals("0"))
            {
                SecondRow.Height = new GridLength(0);
                CB_TianZheng.Visibility = Visibility.Collapsed;
                TXT_TianZheng.Visibility = Visibility.Collapsed;
            }
        }

        public void OpenHtml(string resource)
        {
            try
            {
                // Resolves the key to a string and starts it through the shell, so the system
                // picks the program registered for it; any failure to start it is ignored and the
                // screen stays as it was.
                string relativePath = Business.GetResourceString(resource);
                Process.Start(new ProcessStartInfo
                {
                    FileName = relativePath,
                    UseShellExecute = true
                });
            }
            catch
            {
            }
        }

        //激活模式
        private void ActiveMode(object sender, RoutedEventArgs e)
        {
            this.OpenHtml("SETUP_ActivationMode");
        }


        private void SysRequirement(object sender, RoutedEventArgs e)
        {
            this.OpenHtml("SETUP_SystemRequire");
        }

        private void LicenseAgree(object sender, RoutedEventArgs e)
        {
            this.OpenHtml("SETUP_LicenseAgree");
        }

        private void PrivacyPolicy(object sender, RoutedEventArgs e)
        {
            this.OpenHtml("SETUP_PrivacyPolicy");
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Runs on typing and on assignments from code alike.
            Globals.InstallPath = PathBox.Text;
        }

        private void Install(object sender, RoutedEventArgs e)
        {
            // When Business.bDllSwitch is false, the consent, path and folder checks are all
            // skipped.
            if (Business.bDllSwitch == false)
            {
                // RestoreBounds gives the normal-state position even if this window is minimized
                // or maximized.
                Rect rect = RestoreBounds;

                InstallationScreen installationScreen = new InstallationScreen()
                {
                    Left = rect.Left,
                    Top = rect.Top
                };
                installationScreen.Show();
                this.Close();

                return;
            }

            Globals.InstallPath = PathBox.Text;

            if(_agreement)
            {
                string path = Globals.InstallPath;

                // A false result from Toolkit.TestPath ends the attempt here.
                if (!Toolkit.TestPath(_hwnd, Globals.InstallPath)) return;

                // Collapses any run of trailing backslashes to exactly one, so C:\App\\\ becomes
                // C:\App\; a path without one is left as typed.
                if (path.EndsWith('\\'))
                {
                    path = path.TrimEnd('\\');
                    path += "\\";
                    Globals.InstallPath = path;
                }

                // A non-empty folder needs confirmation: %s in the IDS_INSTALL_STRING26 text
                // becomes the path, and any answer other than OK keeps the user on this screen.
                if (!Toolkit.EmptyFolder(path))
                {
                    string sWarning = (string)Application.Current.Resources["IDS_INSTALL_STRING26"];
                    string sOut = sWarning.Replace("%s", path);
                    TipRes res = Business.Tip(sOut, TipType.Tip_Propt, this);
                    if (res != TipRes.clkOk) return;
                }


                Rect rect = RestoreBounds;
                // Publishes the final path as the SETUP_PATH resource before the next screen is
                // created.
                Application.Current.Resources["SETUP_PATH"] = Globals.InstallPath;
                var installationScreen = new InstallationScreen()
                {
                    Left = rect.Left,
                    Top = rect.Top
                };
                // The next window is shown before this one closes, so a wizard window stays open
                // throughout.
                installationScreen.Show();
                Close();
            }
            else
            {
                string szWarning = (string)Application.Current.Resources["IDS_INSTALL_STRING34"];
                Business.Tip(szWarning, TipType.Tip_Warning, this);
            }
        }

        //选择安装路径弹窗
        private void SelPath(object sender, RoutedEventArgs e)
        {
            var openFolderDlg = new Microsoft.Win32.OpenFolderDialog();
            bool result = (bool)openFolderDlg.ShowDialog();
            if (result)
            {
                string path = openFolderDlg.FolderName;
                // Strips surrounding spaces, then trailing dots, then trailing backslashes, so a
                // drive root D:\ becomes D:.
                path = path.Trim();//丢掉开头字符串的空格
                path = path.TrimEnd('.');
                path = path.TrimEnd('\\');

                string productname = (string)Application.Current.Resources["SETUP_PRODUCTNAME"];
                // The product name is added as a subfolder unless the path already ends with it,
                // compared case-sensitively: D:\Tools becomes D:\Tools\ followed by the product
                // name.
                if (!path.EndsWith(productname, StringComparison.Ordinal))
                {
                    path += "\\";
                    path += productname;
                }

                if(!string.IsNullOrEmpty(path))
                {
                    // Also updates Globals.InstallPath through TextBox_TextChanged.
                    PathBox.Text = path;
                }
            }
        }


    }
}
