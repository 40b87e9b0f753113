/*
 * Lets the user pick the two optional features before reinstalling; the Feature1 checkbox and its
 * TZ row appear only when the Config_TZ_Show resource is "1". The choices go into
 * Globals.TianZheng and Globals.VBA. Next then opens InstallationScreen at this window's position,
 * while Back returns to the MaintenanceScreen kept in Globals.gWnd.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WpfDoNET8
{
    using System;
    using System.Windows;

    /// <summary>
    /// ModifyScreen.xaml 的交互逻辑
    /// </summary>
    public partial class ModifyScreen : BasicWindow
    {
        public ModifyScreen()
        {
            InitializeComponent();

            string tzShow = (string)Application.Current.Resources["Config_TZ_Show"];
            IsMaintenance = true;
            // A value of "1" shows the row; when it is hidden, Feature1 stays unchecked, so Next
            // stores false in Globals.TianZheng.
            if (tzShow.Equals("1"))
            {
                Feature1.IsChecked = (string)Application.Current.Resources["Config_TZ_Check"] == "1";
                Feature2.IsChecked = (string)Application.Current.Resources["Config_VBA_Check"] == "1";
            }
            else
            {
                Feature2.IsChecked = (string)Application.Current.Resources["Config_VBA_Check"] == "1";
                Feature1.Visibility = Visibility.Hidden;
                TZ.Visibility = Visibility.Hidden;
            }
        }

        public void Shutdown(object sender, RoutedEventArgs e)
        {
            string msg = Business.GetResourceString("IDS_INSTALL_STRING53");
            // Exits only if the prompt returns clkOk; any other result keeps the screen open.
            TipRes res = Business.Tip(msg, TipType.Tip_Propt, this);
            if (res == TipRes.clkOk)
            {
                Application.Current.Shutdown();
            }
        }

        private void WindowKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Next(sender, e);
            }
        }

        private void Back(object sender, RoutedEventArgs e)
        {
                // If Globals.gWnd is null the click does nothing; otherwise that screen's
                // selection is reset to None and DisableBtnClr is called on it.
                if (Globals.gWnd != null)
                {
                    MaintenanceScreen windowtoshow = (MaintenanceScreen)Globals.gWnd;
                    Rect modifyScreen_LocationAndSize = this.RestoreBounds;
                    windowtoshow.Left = modifyScreen_LocationAndSize.Left;
                    windowtoshow.Top = modifyScreen_LocationAndSize.Top;
                    windowtoshow.Show();
                    windowtoshow.m_sel = MaintenanceScreen.SelType.None;
                    windowtoshow.DisableBtnClr();
                    this.Close();
                }
        }

        private void Next(object sender, RoutedEventArgs e)
        {
            // Both checkboxes are read again because defaults set in the constructor raise no
            // Click, so the globals match the final state.
            Globals.TianZheng = Feature1.IsChecked == true;
            Globals.VBA = Feature2.IsChecked == true;

            Rect modifyScreen_LocationAndSize = this.RestoreBounds;
            InstallationScreen installationScreen = new InstallationScreen() { Left = modifyScreen_LocationAndSize.Left, Top = modifyScreen_LocationAndSize.Top };
            installationScreen.Show();
            this.Close();
        }

        private void ClickTZ(object sender, RoutedEventArgs e)
        {
            // Keeps Globals in step on each click; Next writes the same values again.
            Globals.TianZheng = Feature1.IsChecked == true;
        }

        private void ClickVBA(object sender, RoutedEventArgs e)
        {
            Globals.VBA = Feature2.IsChecked == true;
        }
    }
}
