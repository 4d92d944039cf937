/*
 * Shows users in a grid and lets them be deleted, added or edited through modal dialogs. On load
 * it asks the shared Global instance to fetch users, then binds the grid to Global's lstusers
 * list. Delete, add and edit all take their dialog owner from this control's Tag.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using MessageBox = System.Windows.MessageBox;

namespace wpfDoctorApp.UiSetting
{
    /// <summary>
    /// Interaction logic for uiUserList.xaml
    /// </summary>
    public partial class uiUserList : UserControl
    {


        public uiUserList()
        {
            this.InitializeComponent();

            this.Loaded += new RoutedEventHandler(uiUserList_Loaded);
        }

        void uiUserList_Loaded(object sender, RoutedEventArgs e)
        {
            // Fetch first, then bind, so the grid shows the list that getUsers just filled.
            Global.Instance.getUsers();                
            grdUsers.ItemsSource = Global.Instance.lstusers;
        }

        private void Button_Del_click(object sender, RoutedEventArgs e)
        {
                        
            uiMessageBox uiMessageBox = new uiMessageBox("حذف کاربر", "آیا مطمئن هستید ؟", 0);
            // If Tag is not a MainWindow, the as cast gives null and the dialog opens with no
            // owner.
            uiMessageBox.Owner = this.Tag as MainWindow;
            uiMessageBox.ShowDialog();
            if (uiMessageBox.result)
            {
                if (grdUsers.SelectedItem == null)
                    return;
                svcmaster.users _d = grdUsers.SelectedItem as svcmaster.users;
                Global.Instance.deleteDoctor(_d);
                // The local list is changed directly, so the grid needs Items.Refresh to show the
                // removal.
                Global.Instance.lstusers.Remove(_d);
                grdUsers.Items.Refresh();
            }

        }

        private void DataGridRow_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-clicking a row uses the edit handler, which ignores its arguments.
            Button_Edit_click(null, null);
        }

        private void Button_Add_click(object sender, RoutedEventArgs e)
        {
            // The same editor dialog handles adding, given a new users object whose id is 0.
            ch_EditDoctor chAdd = new ch_EditDoctor(new svcmaster.users() { id = 0});
            chAdd.Owner = this.Tag as MainWindow;
            chAdd.Tag = this;
            chAdd.ShowDialog();
        }

        private void Button_Edit_click(object sender, RoutedEventArgs e)
        {
            if (grdUsers.SelectedItem == null)
                return;
            ch_EditDoctor chEdit = new ch_EditDoctor(grdUsers.SelectedItem as svcmaster.users);
            chEdit.Owner = this.Tag as MainWindow;
            chEdit.Tag = this;
            chEdit.ShowDialog();
        }
    }
}
