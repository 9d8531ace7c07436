/*
 * A plain dialog with no logic beyond closing itself when its button is clicked.
 */
using System.Windows;
using System.Windows.Controls;

namespace HWClientInstall
{
    /// <summary>
    /// NewestVersion.xaml 的交互逻辑
    /// </summary>
    public partial class NewestVersion : Window
    {
        public NewestVersion()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
