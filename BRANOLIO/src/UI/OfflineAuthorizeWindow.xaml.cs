/*
 * Code-behind for a WPF window that closes on either input, recording in a public flag whether
 * logout was chosen.
 */
using System.Windows;
using System.Windows.Input;

namespace BRANOLIO.UI
{
    public partial class OfflineAuthorizeWindow
    {
        /// <summary>
        /// Set true only by the logout mouse-up handler; the button closes without changing it.
        /// </summary>
        public bool _bLogout;

        public OfflineAuthorizeWindow()
        {
            InitializeComponent();
        }

        private void logout_Mouseup(object sender, MouseButtonEventArgs e)
        {
            _bLogout = true;
            Close();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {

            Close();
        }

    }
}
