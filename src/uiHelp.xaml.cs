using System.Windows;
using System.Windows.Controls;

namespace wpfDoctorApp
{
    public partial class uiHelp : UserControl
    {
        public uiHelp()
        {
            // Loads the XAML markup; until this runs, exp_help stays null.
            InitializeComponent();
        }
    }
}
