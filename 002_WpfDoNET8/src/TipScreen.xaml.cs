/*
 * Prompt dialog whose buttons and labels depend on TipType, and which records in _nSel the button
 * used to close it. _nSel starts as TipRes.clkNone and is set just before Close, by the Enter key or
 * by one of the three buttons. Closing the window any other way leaves it at clkNone.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace WpfDoNET8
{
    /// <summary>
    /// TipScreen.xaml 的交互逻辑
    /// </summary>
    public partial class TipScreen : Window
    {
        public TipType _tipType { get; private set; }
        public TipRes _nSel { get; private set; }
        public TipScreen(string warnning, TipType tipType)
        {
            InitializeComponent();

            Title = "Tip";
            textBlock_tip.Text = warnning;
            _tipType = tipType;
            _nSel = TipRes.clkNone;
            BtnOk.Content = Business.GetResourceString("IDS_BTN_OK");

            // Tip_CloseContinueRetry relabels OK as retry and shows the third button beside
            // Cancel; Tip_YesNo relabels OK and Cancel as yes and no; Tip_Propt keeps OK and
            // Cancel; any other type leaves only OK.
            switch (_tipType)
            {
                case TipType.Tip_CloseContinueRetry:
                    BtnOk.Content = Business.GetResourceString("IDS_BTN_RETRY");
                    BtnCloseContinue.Visibility = Visibility.Visible;
                    break;
                case TipType.Tip_YesNo:
                    BtnOk.Content = Business.GetResourceString("IDS_INSTALL_BTN_YES");
                    BtnCancel.Content = Business.GetResourceString("IDS_INSTALL_BTN_NO");
                    BtnCloseContinue.Visibility = Visibility.Hidden;
                    break;
                case TipType.Tip_Propt:
                    BtnCloseContinue.Visibility = Visibility.Hidden;
                    break;
                default:
                    BtnCloseContinue.Visibility = Visibility.Hidden;
                    BtnCancel.Visibility = Visibility.Hidden;
                    break;
            }
        }

        private void WindowKeyDown(object sender, KeyEventArgs e)
        {
            // Enter counts as OK for every TipType, including types where the OK button carries
            // another label.
            if (e.Key == Key.Enter)
            {
                _nSel = TipRes.clkOk;
                Close();
            }
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                DragMove();
        }

        private void Btn_Down(object sender, RoutedEventArgs e)
        {
            Button clickedButton = sender as Button;
            string bname = clickedButton.Name;

            // Matches on the x:Name values in TipScreen.xaml, so renaming a button there leaves
            // its click unmatched and the dialog open.
            switch (bname)
            {
                case "BtnCloseContinue":
                    _nSel = TipRes.clkCloseContinue;
                    Close();
                    break;
                case "BtnCancel":
                    _nSel = TipRes.clkCancel;
                    Close();
                    break;
                case "BtnOk":
                    _nSel = TipRes.clkOk;
                    Close();
                    break;
            }
        }


    }
}
