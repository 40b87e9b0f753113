/*
 * Final uninstall screen: Enter or its button ends the application.
 */
using System.Windows.Input;

namespace WpfDoNET8
{
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// UninstallFinishScreen.xaml 的交互逻辑
    /// </summary>
    public partial class UninstallFinishScreen : BasicWindow
    {
        public UninstallFinishScreen()
        {
            InitializeComponent();

            IsFinish = true;
        }

        private void WindowKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Finish(sender, e);
            }
        }

        private void Finish(object sender, RoutedEventArgs e)
        {
            // Only without the engine is exist.txt in the current directory removed; File.Delete
            // does nothing if the file is absent.
            if (!Business.bDllSwitch)
            {
                File.Delete("exist.txt");
            }

            this.Close();
            Application.Current.Shutdown();
        }
    }
}
