/*
 * Last install choice: two toggles, kept mutually exclusive, set the SETUP_CLASSIC resource ("1"
 * classic, "0" not) that Business.WriteConfig saves; Next opens InstallFinishScreen at this
 * window's position.
 */
namespace WpfDoNET8
{
    using System.Windows;

    /// <summary>
    /// SelectionScreen.xaml 的交互逻辑
    /// </summary>
    public partial class SelectionScreen : BasicWindow
    {
        public SelectionScreen()
        {
            InitializeComponent();
        }

        private void Classic(object sender, RoutedEventArgs e)
        {
            ToggleClick(sender, e);
            ModernBtn.IsChecked = false;
            Application.Current.Resources["SETUP_CLASSIC"] = "1";
        }

        private void Modern(object sender, RoutedEventArgs e)
        {
            ToggleClick(sender, e);
            ClassicBtn.IsChecked = false;
            Application.Current.Resources["SETUP_CLASSIC"] = "0";
        }

        private void Next(object sender, RoutedEventArgs e)
        {
            Rect rect = RestoreBounds;
            InstallFinishScreen wnd = new InstallFinishScreen { Left = rect.Left, Top = rect.Top };
            wnd.Show();
            this.Close();
        }
    }
}
