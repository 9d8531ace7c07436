/*
 * Shows the update notes of the first install record as HTML and lets the user accept or decline
 * the update, with the answer returned through DialogResult.
 */
using System.Linq;
using System.Windows;

namespace HWClientInstall
{
    /// <summary>
    /// UpdateWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateWindow : Window
    {
        /// <summary>
        /// Set by the caller before showing the window; while empty, the version limit check in
        /// updateBtn_Click is skipped.
        /// </summary>
        public string _maxVersionCanUse = "";

        public UpdateWindow()
        {
            InitializeComponent();            
            //加载html文本
            string content = "<head><meta http-equiv=\"Content-Type\" content=\"text/html;charset=utf-8\"></head>";
            // ElementAt(0) requires the install table to hold at least one entry.
            content += Program._allInstallInfos.ElementAt( 0 ).Value.Item1._applyContent;
            byte[] array = System.Text.Encoding.Default.GetBytes( content );
            this.updateContent.NavigateToString( System.Text.Encoding.Default.GetString( array ) );
        }

        private void updateBtn_Click( object sender, RoutedEventArgs e )
        {
            string version = Program._allInstallInfos.ElementAt( 0 ).Value.Item1._versionName;
            // The versions are compared as strings, not parsed numbers; if the offered version
            // sorts after the maximum, the CannotUpdate dialog is shown and the window stays open.
            if (_maxVersionCanUse != "" && version != "" && _maxVersionCanUse.CompareTo(version) < 0)
            {
                HWClientInstall.Update.CannotUpdate window = new Update.CannotUpdate();
                window.ShowDialog();
                return;
            }

            DialogResult = true;
            this.Close();
        }

        private void cancelBtn_Click( object sender, RoutedEventArgs e )
        {
            DialogResult = false;
            this.Close();
        }
    }
}
