/*
 * Shows a modal message with a header and records whether the user chose yes or no. Escape counts
 * as no. When t is positive, a timer closes the box after t seconds.
 */
using System;
using System.Timers;

namespace wpfDoctorApp
{
    public partial class uiMessageBox : System.Windows.Window
    {
        /// <summary>
        /// True only after the yes button. No, Escape and auto-close leave it false.
        /// </summary>
        public bool result { get; set; }

        public uiMessageBox(string header, string message, int t = 0)
        {
            InitializeComponent();
            txt_Caption.Text = message;
            txt_header.Text = header;
            Loaded += UiMessageBox_Loaded;
            // t is in seconds; for example, t = 5 gives a 5000 ms interval. Zero or a negative
            // value disables auto-close.
            if (t > 0)
            {
                System.Timers.Timer _timer_Master;
                _timer_Master = new System.Timers.Timer();
                _timer_Master.Interval = t * 1000;
                _timer_Master.Elapsed += new System.Timers.ElapsedEventHandler((s1, args1) =>
                {
                    // Stopped first so Elapsed fires only once.
                    _timer_Master.Stop();
                    // Elapsed runs off the UI thread, so Close is marshalled to the window's
                    // dispatcher.
                    Dispatcher.Invoke(new Action(() =>
                    {
                        Close();
                    }), System.Windows.Threading.DispatcherPriority.ContextIdle, new object[0]);
                });
                _timer_Master.Start();
            }
        }

        private void UiMessageBox_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            Activate();
        }

        private void Window_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                btn_no_Click(null, null);
            }
        }

        private void btn_yes_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.result = true;
            Close();
        }

        private void btn_no_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.result = false;
            Close();
        }
    }
}
