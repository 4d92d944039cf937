/*
 * Edits one doctor account: the constructor and Loaded fill the form from the passed users record.
 * Button_check_Click sends the code and password to the service's check_doctor and puts the
 * returned text into txt_isok. Button_ok_Click saves only once that box holds a result other than
 * the connection-failure text. A successful registerDoctor call updates Global.Instance.lstusers
 * and refreshes the grid of the list control held in Tag. Enter moves focus to the next control,
 * and typing clears the previous check result.
 */
using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows;
using System.Windows.Input;
using wpfDoctorApp;
namespace wpfDoctorApp
{
    /// <summary>
    /// Interaction logic for ch_EditDoctor.xaml
    /// </summary>
    public partial class ch_EditDoctor : Window
    {
        /// <summary>
        /// The record being edited. OK writes the form values into this same object and then passes
        /// it to registerDoctor and to lstusers.
        /// </summary>
        public svcmaster.users _doctor { get; set; }

        /// <summary>
        /// The stored name goes into txt_isok, so an existing doctor starts with a non-empty check
        /// result and can be saved without a new check.
        /// </summary>
        public ch_EditDoctor(svcmaster.users _d)
        {
            InitializeComponent();
            _doctor = _d;
            Loaded += Ch_EditDoctor_Loaded;
            txt_Code.Text = _d.code;
            txt_pass.Password = _d.pass;
            txt_isok.Text = _d.name;
        }

        /// <summary>
        /// Returns false for null, which lets the caller chain "as" casts and try the next control
        /// type.
        /// </summary>
        bool MoveFocus_Next(UIElement uiElement)
        {
            if (uiElement != null)
            {
                uiElement.MoveFocus(new TraversalRequest(System.Windows.Input.FocusNavigationDirection.Next));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Attached to KeyUp in Loaded. Enter acts like Tab for the listed control types; focused
        /// controls of any other type keep focus.
        /// </summary>
        void Window_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                IInputElement focussedControl = Keyboard.FocusedElement;
                if (focussedControl != null)
                {
                    // A multi-line text box keeps Enter for new lines. The method returns here
                    // either way, so no later case is tried.
                    if (focussedControl as TextBoxBase != null)
                    {
                        TextBoxBase ctrl = (TextBoxBase)focussedControl;
                        if (!ctrl.AcceptsReturn)
                            MoveFocus_Next(ctrl);
                        return;
                    }

                    // For a control of another type the cast gives null, MoveFocus_Next returns
                    // false, and the next type is tried.
                    if (MoveFocus_Next(focussedControl as ComboBox))
                        return;
                    if (MoveFocus_Next(focussedControl as DatePicker))
                        return;
                    if (MoveFocus_Next(focussedControl as CheckBox))
                        return;
                    if (MoveFocus_Next(focussedControl as DataGrid))
                        return;
                    if (MoveFocus_Next(focussedControl as TabItem))
                        return;
                    if (MoveFocus_Next(focussedControl as RadioButton))
                        return;
                    if (MoveFocus_Next(focussedControl as ListBox))
                        return;
                    if (MoveFocus_Next(focussedControl as ListView))
                        return;
                    if (MoveFocus_Next(focussedControl as PasswordBox))
                        return;
                    if (MoveFocus_Next(focussedControl as Window))
                        return;
                    if (MoveFocus_Next(focussedControl as Page))
                        return;
                    if (MoveFocus_Next(focussedControl as Frame))
                        return;
                }
            }
        }

        /// <summary>
        /// Puts focus on the code box once the window is shown, so the user can start typing at
        /// once.
        /// </summary>
        private void Ch_EditDoctor_Loaded(object sender, RoutedEventArgs e)
        {
            KeyUp += Window_PreviewKeyUp;
            txt_Code.Text = _doctor.code;
            txt_pass.Password = _doctor.pass;
            this.Activate();
            txt_Code.Focus();
        }

        /// <summary>
        /// Clearing the check result means the next OK runs a new check instead of saving stale
        /// data.
        /// </summary>
        private void txt_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            txt_isok.Text = "";
        }

        /// <summary>
        /// Fields are checked in order: code, then password, then check result. The first empty one
        /// gets focus or triggers a check.
        /// </summary>
        private void Button_ok_Click(object sender, RoutedEventArgs e)
        {
            if (String.IsNullOrEmpty(txt_Code.Text))
            {
                txt_Code.Focus();
                return;
            }
            if (String.IsNullOrEmpty(txt_pass.Password))
            {
                txt_pass.Focus();
                return;
            }
            if (String.IsNullOrEmpty(txt_isok.Text))
            {
                // This only runs the check. The user must press OK again to save.
                Button_check_Click(null, null);
                return;
            }
            // This literal must match the failure text that Button_check_Click writes.
            if (txt_isok.Text == "Faild To Connect") { return; }
            _doctor.code = txt_Code.Text;
            _doctor.pass = txt_pass.Password;
            _doctor.name = txt_isok.Text;
            // The id is taken before registering. 0 means a new entry is added to lstusers; any
            // other id replaces the entry with the same code, the key registerDoctor updates by.
            long _id = _doctor.id;
            // A null or empty reply means success. Any other string is shown to the user as the
            // error.
            string o = Global.Instance.registerDoctor(_doctor);
            if (String.IsNullOrEmpty(o))
            {
                if (_id == 0)
                { Global.Instance.lstusers.Add(_doctor); }
                else
                {
                    // Assumes lstusers already holds an entry with this code.
                    int index = Global.Instance.lstusers.FindIndex(m => m.code == _doctor.code);
                    Global.Instance.lstusers[index] = _doctor;
                }
                ((UiSetting.uiUserList)Tag).grdUsers.Items.Refresh();
                Close();
            }
            else
            {
                // On failure the window stays open so the values can be corrected.
                wpfDoctorApp.uiMessageBox msg = new uiMessageBox("اخطار", o);
                msg.Owner = this;
                msg.ShowDialog();
            }
        }

        private void Button_cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void txt_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                // Keys 1 to 9 pick items 0 to 8, so NumPad3 and D3 both give 2. If sender is not a
                // ComboBox, the resulting exception is swallowed.
                if (e.Key >= Key.NumPad1 && e.Key <= Key.NumPad9)
                    (sender as ComboBox).SelectedIndex = e.Key - Key.NumPad0 - 1;
                if (e.Key >= Key.D1 && e.Key <= Key.D9)
                    (sender as ComboBox).SelectedIndex = e.Key - Key.D0 - 1;
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Does nothing until both code and password are filled. Its result in txt_isok later
        /// becomes the doctor's name.
        /// </summary>
        private void Button_check_Click(object sender, RoutedEventArgs e)
        {
            if (String.IsNullOrEmpty(txt_Code.Text))
            {
                txt_Code.Focus();
                return;
            }
            if (String.IsNullOrEmpty(txt_pass.Password))
            {
                txt_pass.Focus();
                return;
            }
            // The failure text is stored where a name would go, so Button_ok_Click can recognise
            // it and refuse to save.
            if (!Global.Instance.checkConnection()) { txt_isok.Text = "Faild To Connect"; return; }
            // Each check opens its own client and closes it after the call, or aborts it when the
            // call fails.
            svcmaster.IserviceMasterClient sv1 = new svcmaster.IserviceMasterClient(Global.Instance.binding, Global.Instance.endpoint);
            try
            {
                txt_isok.Text = sv1.check_doctor(txt_Code.Text, txt_pass.Password);
                sv1.Close();
            }
            catch
            {
                sv1.Abort();
                // Rethrows after the abort, so the exception also reaches Button_ok_Click when it
                // started the check.
                throw;
            }
        }
    }
}
