/*
 * A user control that loads its XAML layout and adds no behavior.
 */
using System.Windows;
using System.Windows.Controls;

namespace HWClientInstall
{
    public partial class BusyBox : UserControl
    {
        public BusyBox()
        {
            InitializeComponent();
        }
    }
}
