/*
 * Settings screen. On Loaded it reads the stored settings through Global and shows the time period
 * and default address. The time box accepts digits only, and a folder dialog can fill the address.
 * OK requires both fields, saves them with register_setting, shows a confirmation and returns the
 * main window to its main page.
 */
using System;

namespace wpfDoctorApp
{
    public partial class uiSetting : System.Windows.Controls.UserControl
    {

        public uiSetting()
        {
            InitializeComponent();
            Loaded += uiSetting_Loaded;
        }

        private void uiSetting_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Reloads the settings each time the control is loaded, so the boxes show the latest
            // saved values.
            Global.Instance.read_setting();
            txt_time.Text = Global.Instance.time_period.ToString();
            txt_address.Text = Global.Instance.address_default.ToString();
        }

        private void txt_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            // Handled = true blocks the input when it contains any non-digit: "7" is accepted, "a"
            // or "-" is rejected.
            e.Handled = System.Text.RegularExpressions.Regex.IsMatch(e.Text, "[^0-9]+");
        }
        private void Button_ok_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (String.IsNullOrEmpty(txt_time.Text))
            {
                txt_time.Focus();
                return;
            }
            if (String.IsNullOrEmpty(txt_address.Text))
            {
                txt_address.Focus();
                return;
            }
            // Both values are passed as text exactly as typed.
            Global.Instance.register_setting(txt_time.Text, txt_address.Text);
            wpfDoctorApp.uiMessageBox msg = new uiMessageBox("ذخیره", "ذخیره اطلاعات با موفقیت انجام پذیرفت. لطفا برنامه را مجدداً اجرا نمایید.");
            msg.Owner = Global.Instance._main;
            msg.ShowDialog();
            // ShowDialog blocks, so navigation happens only after the message is closed.
            Global.Instance._main.btn_back_MainPage_Click(null, null);
        }

        private void Button_address_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The using block disposes the dialog. Cancel leaves the current address unchanged.
            using (System.Windows.Forms.FolderBrowserDialog fdb = new System.Windows.Forms.FolderBrowserDialog())
            {
                if (fdb.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    txt_address.Text = fdb.SelectedPath;
                }
            }
        }
    }
}
