/*
 * Final install screen: its button writes the configuration through Business.WriteConfig and ends
 * the application.
 */
namespace WpfDoNET8
{
    using System.Windows;

    /// <summary>
    /// InstallFinishScreen.xaml 的交互逻辑
    /// </summary>
    public partial class InstallFinishScreen : BasicWindow
    {
        public InstallFinishScreen()
        {
            InitializeComponent();

            IsFinish = true;
        }

        private void Finish(object sender, RoutedEventArgs e)
        {
            Business.WriteConfig();

            this.Close();
            Application.Current.Shutdown();
        }
    }
}
