/*
 * Lets the user pick one of three actions through toggle buttons kept mutually exclusive, then
 * carries it out when Next is pressed. The choice lives in m_sel. Modify and Repair open their
 * next window at this window's position, call Toolkit.WriteRegister and record the choice with
 * Business.UpdateInstallType. Uninstall asks for confirmation, runs Business.UninstallIndeed and
 * ends the application. The constructor marks the run as maintenance in Globals.Maintenance,
 * IsMaintenance and Business.bPopAdv.
 */
using System.Windows;

namespace WpfDoNET8
{
    /// <summary>
    /// window: Modify / Repair / Uninstall
    /// 
    /// Modify: start ModifyScreen
    /// Repair: start InstallationScreen
    /// Uninstall: confirm, then uninstall and exit
    /// 
    /// </summary>
    public partial class MaintenanceScreen : BasicWindow
    {
        /// <summary>
        /// Starts as None; Next does nothing for None because no window is made.
        /// </summary>
        public SelType m_sel;

        public MaintenanceScreen()
        {
            InitializeComponent();

            m_sel = SelType.None;
            Globals.Maintenance = true;
            Loaded += MaintenanceScreen_Loaded;

            // Set only until Loaded, so the window first appears in front of others.
            Topmost = true;

            IsMaintenance = true;

            Business.bPopAdv = true;

            // Starts in the state that each choice handler later reverses with AbleBtnClr.
            DisableBtnClr();
        }

        private void MaintenanceScreen_Loaded(object sender, RoutedEventArgs e)
        {
            Topmost = false;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Order matters: Next passes the numeric value to Business.UpdateInstallType, so Modify
        /// sends 1 and Repair sends 2.
        /// </summary>
        public enum SelType
        {
            None,
            Modify,
            Repair,
            Uninstall
        }

        private void Next(object sender, RoutedEventArgs e)
        {
            Rect rect = RestoreBounds;
            Window window = null;
            switch (m_sel)
            {
                case SelType.Modify:
                    {
                        window = new ModifyScreen()
                        {
                            Left = rect.Left,
                            Top = rect.Top
                        };

                        Toolkit.WriteRegister(_hwnd);
                    }

                    break;

                case SelType.Repair:
                    {
                        window = new InstallationScreen()
                        {
                            Left = rect.Left,
                            Top = rect.Top
                        };

                        Toolkit.WriteRegister(_hwnd);
                    }
                    break;
                case SelType.Uninstall:
                    {
                        string szInfo = Business.GetResourceString("IDS_INSTALL_STRING14");
                        // Only OK removes the install and exits without opening another window; any
                        // other result, such as closing the prompt, aborts.
                        TipRes res = Business.Tip(szInfo, TipType.Tip_Propt, this);

                        if (res != TipRes.clkOk) return;

                        Business.UninstallIndeed();
                        Application.Current.Shutdown();
                        return;
                    }
            }

            if (window != null)
            {
                Business.UpdateInstallType((int)m_sel);
                // Unchecks the Modify toggle while m_sel keeps its value.
                ModifyBtn.IsChecked = false;
                window.Show();
            }

            if(m_sel == SelType.Modify)//Modify,esc before completed
            {
                // Modify only hides this window, so it and its state stay alive; Repair closes it
                // after the new window is shown.
                Hide();
            }
            else if (window != null)
            {
                Close();
            }
        }

        private void Modify(object sender, RoutedEventArgs e)
        {
            m_sel = SelType.Modify;
            // Each choice handler sets m_sel, then unchecks the other two toggles so only one
            // stays checked.
            ToggleClick(sender, e);
            UninstallBtn.IsChecked = false;
            RepairBtn.IsChecked = false;

            AbleBtnClr();
        }

        private void Repair(object sender, RoutedEventArgs e)
        {
            m_sel = SelType.Repair;
            ToggleClick(sender, e);
            ModifyBtn.IsChecked = false;
            UninstallBtn.IsChecked = false;

            AbleBtnClr();
        }

        private void Uninstall(object sender, RoutedEventArgs e)
        {
            m_sel = SelType.Uninstall;
            ToggleClick(sender, e);
            ModifyBtn.IsChecked = false;
            RepairBtn.IsChecked = false;

            AbleBtnClr();
        }

        public void Shutdown(object sender, RoutedEventArgs e)
        {
            string szMsg = Business.GetResourceString("IDS_INSTALL_STRING55");
            // Only OK ends the application; any other answer leaves this screen open.
            TipRes res = Business.Tip(szMsg, TipType.Tip_Propt, this);
            if (res == TipRes.clkOk)
            {
                Application.Current.Shutdown();
            }
        }

    }
}
