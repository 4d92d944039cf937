/*
 * Patient search panel that fills grdPatient in one of two ways: Global.Instance.search_patient
 * with a "limit N" clause, or a per-search service call with a numeric limit and at least five
 * characters. Both searches first require a storage address and at least one doctor in
 * Global.Instance.lstusers. Editing copies the selected patient into a new ui_patient shown in the
 * MainWindow held in Tag. Deleting asks for confirmation, deletes through Global.Instance, then
 * reruns the first search.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace wpfDoctorApp
{
    /// <summary>
    /// Interaction logic for ui_Patient_Finder.xaml
    /// </summary>
    public partial class ui_Patient_Finder : UserControl
    {
        private Dictionary<string, string> dicFilter { get; set; }
        public ui_Patient_Finder()
        {
            InitializeComponent();

            this.Loaded += new RoutedEventHandler(Ui_Patient_Finder_Loaded);

            this.KeyUp += new KeyEventHandler(Ui_Patient_Finder_KeyUp);
        }

        private void Ui_Patient_Finder_KeyUp(object sender, KeyEventArgs e)
        {

        }

        private void Ui_Patient_Finder_Loaded(object sender, RoutedEventArgs e)
        {
            // On load the grid shows up to 50 patients for an empty search text, the same as the
            // first search with the 50 option checked.
            grdPatient.ItemsSource = Global.Instance.search_patient("", "limit 50");
        }

        private void DataGridRow_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Button_Edit_Click(null, null);
        }

        public void btn_search_Click(object sender, RoutedEventArgs e)
        {
            // The guards run in order: a missing storage address first, then no doctors defined;
            // either one shows a message and leaves the grid unchanged.
            if (string.IsNullOrEmpty(Global.Instance.address_default))
                MessageBox.Show(@"آدرس فضای ذخیره سازی مشخص نمی باشد");
            else
                if (Global.Instance.lstusers.Count == 0)
                    MessageBox.Show(@"دکتر تعریف نشده است.");
                else
                {

                    var search_txt = txt_search.Text;
                    string filter = "";


                    // The checked option becomes a "limit N" clause passed to search_patient; with
                    // no option checked the filter is an empty string.
                    if (txt_50.IsChecked == true)
                        filter = "limit 50";
                    else
                        if (txt_500.IsChecked == true)
                            filter = "limit 500";
                        else
                            if (txt_1000.IsChecked == true)
                                filter = "limit 1000";
                            else
                                filter = "";
                    grdPatient.ItemsSource = Global.Instance.search_patient(search_txt, filter);
                }
        }

        private void txt_search_KeyUp(object sender, KeyEventArgs e)
        {
            // Enter runs the search and marks the key as handled so it does not bubble further.
            if (e.Key == Key.Return)
            {
                btn_search_Click(null, null);
                e.Handled = true;
            }
        }

        private void Button_Edit_Click(object sender, RoutedEventArgs e)
        {
            // No selection means nothing to edit; the double-click handler relies on this because
            // it passes null arguments.
            if (grdPatient.SelectedItem == null)
                return;
            else
            {
                {
                    var result = grdPatient.SelectedValue as wpfDoctorApp.svcmaster.Patient;
                    // The selected row is copied field by field, so ui_patient works on a separate
                    // object rather than the grid's item.
                    var p = new wpfDoctorApp.svcmaster.Patient
                    {
                        id = result.id,
                        addrtess_report = result.addrtess_report,
                        code = result.code,
                        code_meli = result.code_meli,
                        comment = result.comment,
                        date = result.date,
                        doctor_code = result.doctor_code,
                        f_family = result.f_family,
                        f_name = result.f_name,
                        is_have_report = result.is_have_report,
                        time = result.time
                    };

                    (this.Tag as MainWindow).grdMastr.Visibility = Visibility.Collapsed;
                    (this.Tag as MainWindow).grdDetail.Children.Clear();
                    ui_patient add_p = new ui_patient(p);
                    add_p.Tag = this.Tag as MainWindow;
                    (this.Tag as MainWindow).grdDetail.Children.Add(add_p);                    
                    // Puts the new detail control at index 0 of Global.Instance.lstuiCall.
                    Global.Instance.lstuiCall.Insert(0, add_p);
                }
            }
        }

        private void Button_delete_Click(object sender, RoutedEventArgs e)
        {
            uiMessageBox uiMessageBox = new uiMessageBox("حذف بیمار", "آیا مطمئن هستید ؟", 0);
            uiMessageBox.Owner = this.Tag as MainWindow;
            uiMessageBox.ShowDialog();
            // The selection is checked only after the user confirms, so confirming with no row
            // selected does nothing.
            if (uiMessageBox.result)
            {
                if (grdPatient.SelectedItem == null)
                    return;
                Global.Instance.deletePatient(grdPatient.SelectedItem as wpfDoctorApp.svcmaster.Patient);
                // Rerunning the first search refreshes the grid from txt_search and its limit
                // options, even if the shown rows came from the second search.
                btn_search_Click(null, null);
            }
        }

        private void DataGridRow_MouseDoubleClick_1(object sender, MouseButtonEventArgs e)
        {            
        }

        private void Button_add_Click(object sender, RoutedEventArgs e)
        {
        }

        private void txt_search_KeyUp2(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                btn_search_Click2(null, null);
                e.Handled = true;
            }
        }

        private void btn_search_Click2(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(Global.Instance.address_default))
                MessageBox.Show(@"آدرس فضای ذخیره سازی مشخص نمی باشد");
            else
                if (Global.Instance.lstusers.Count == 0)
                    MessageBox.Show(@"دکتر تعریف نشده است.");
                else
                {
                    var search_txt = txt_search2.Text;

                    // The server search needs at least five characters; shorter text only shows a
                    // message.
                    if (search_txt.Length < 5)
                        MessageBox.Show("حداقل 5 کاراکتر وارد کنید");
                    else
                    {
                        string filter = "";


                        // Here the limit is a bare number, and with no option checked it falls
                        // back to 2000 rather than having no limit.
                        if (txt_502.IsChecked == true)
                            filter = "50";
                        else
                            if (txt_5002.IsChecked == true)
                                filter = "500";
                            else
                                if (txt_10002.IsChecked == true)
                                    filter = "1000";
                                else
                                    filter = "2000";

                        // A new client is made per search and closed after it. The call is
                        // synchronous, so the UI waits for the server.
                        var svc = new svcmaster.IserviceMasterClient(Global.Instance.binding, Global.Instance.endpoint);
                        List<svcmaster.Patient> result;
                        try
                        {
                            result = svc.search_patient_From_server(Global.Instance.lstusers, search_txt, filter);
                            svc.Close();
                        }
                        catch
                        {
                            // On failure the client is aborted rather than closed and the
                            // exception is rethrown, so grdPatient keeps its previous items.
                            svc.Abort();
                            throw;
                        }

                        grdPatient.ItemsSource = result;
                    }
                }
        }
    }
}
