/*
 * Shows a success message after an upgrade, worded according to which product was upgraded, and on
 * button click tries to launch one installed modeling product before closing.
 */
using System.Windows;

namespace HWClientInstall
{
    /// <summary>
    /// UpdateSuccess.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateSuccess : Window
    {
        public UpdateSuccess( int updateProductId )
        {
            InitializeComponent();
            // Only the family-library id and the two TransMaster ids above get new text; any other
            // id leaves TipBox as the markup sets it.
            if (updateProductId == (int)InstallProcess.WhichProduct.eFamilyLib)
            {
                this.TipBox.Text = "恭喜，升级成功，重启Revit生效！";
            }
            else if (updateProductId == (int)InstallProcess.WhichProduct.eTransMaster_JZ || updateProductId == (int)InstallProcess.WhichProduct.eTransMaster_JD)
            {
                this.TipBox.Text = "恭喜，升级成功，重启建模大师生效！";
            }
        }

        private void Button_Click( object sender, RoutedEventArgs e )
        {
            // Products are checked in the fixed order JZ, JD, SG, and only the first one found in
            // the install table is started; if none is present, the window just closes.
            if (Program._allInstallInfos.ContainsKey((int)InstallProcess.WhichProduct.eTransMaster_JZ) == true)
            {
                InstallProcess.TryStartBuildMasterProcess((int)InstallProcess.WhichProduct.eTransMaster_JZ);
            }
            else if (Program._allInstallInfos.ContainsKey((int)InstallProcess.WhichProduct.eTransMaster_JD) == true)
            {
                InstallProcess.TryStartBuildMasterProcess((int)InstallProcess.WhichProduct.eTransMaster_JD);
            }
            else if (Program._allInstallInfos.ContainsKey((int)InstallProcess.WhichProduct.eTransMaster_SG) == true)
            {
                InstallProcess.TryStartBuildMasterProcess((int)InstallProcess.WhichProduct.eTransMaster_SG);
            }
            this.Close();
        }
    }
}
