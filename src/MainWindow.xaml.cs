/*
 * Main window of a WPF desktop app: it shows a home grid of buttons, opens pages in a detail grid
 * and polls a web service in the background. Open pages are kept in Global.Instance.lstuiCall as a
 * stack with the newest at index 0, and its CollectionChanged handler switches the back button and
 * returns to the home grid when the stack empties. On load the window prepares the local database,
 * users and settings, then starts masterTimer. That timer checks storage, users and the
 * connection, saves downloaded patient images under the storage root, records them through Global,
 * and restarts itself after a delay shown by an arc animation and a countdown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Timers;
using System.Reflection;
using wpfDoctorApp.UiSetting;
using wpfDoctorApp.svcmaster;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Media;

namespace wpfDoctorApp
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Polling timer. Its Elapsed handler runs on a thread-pool thread, so every UI change
        /// inside it goes through Dispatcher.Invoke.
        /// </summary>
        private System.Timers.Timer _timer_Master { get; set; }
        /// <summary>
        /// Seconds until the next poll. Each poll resets it: 60 on a setup problem, 10 with no
        /// connection or after an error, and time_period * 60 after a fetch.
        /// </summary>
        int Master_check_internet_access = 10;

        public MainWindow()
        {
         
            InitializeComponent();
            this.Loaded += MainWindow_Loaded;

            // The collection and its handler must exist before any page button is clicked, because
            // every page is pushed onto this list.
            Global.Instance.lstuiCall = new ObservableCollection<UIElement>();
            Global.Instance.lstuiCall.CollectionChanged += LstuiCall_CollectionChanged;
            Global.Instance.webSer5viceAddress = "http://doctor-service.example/Doctor_app/serviceMaster.svc";
            // The endpoint is generated from the address set on the line before, so these two
            // calls keep this order.
            Global.Instance.GenerateEndpoint();
            txt_version.Content = "Version: " + Assembly.GetEntryAssembly().GetName().Version.ToString();
        }

        #region :: Method & Function ::
        /// <summary>
        /// Every push, pop or clear lands here. Once the stack is empty, the home grid comes back
        /// and the detail grid is emptied.
        /// </summary>
        private void LstuiCall_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (Global.Instance.lstuiCall.Count == 0)
            {
                btn_back_MainPage.Visibility = Visibility.Hidden;

                grdMastr.Visibility = Visibility.Visible;
                grdDetail.Children.Clear();
            }
            else
                btn_back_MainPage.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// db.sqlite is a relative path, so it is checked in the process's current directory.
        /// read_setting must run before masterTimer, which reads time_period.
        /// </summary>
        void MainWindow_Loaded(Object sender, RoutedEventArgs e)
        {
            if (!File.Exists(@"db.sqlite"))
            {
                Global.Instance.CreateDefaultDb();
            }

            Global.Instance.getUsers();//بارگذاری کاربران
            Global.Instance.read_setting();
            masterTimer();

            
            Activate();
        }
        /// <summary>
        /// Can be called from the timer thread. The color is an ARGB hex string parsed by
        /// BrushConverter, such as "#FFF35E5E".
        /// </summary>
        public void setConnection(string command, string color)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                txt_connect.Text = command;
                txt_connect.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom(color);
            }));
        }
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // While a page is open the scale is left as it is.
            if (Global.Instance.lstuiCall.Count > 0)
                return;

            // Fits the home grid to the shorter side minus a 200 px margin. For example, in a
            // 1200x900 window the height is shorter, so (900 - 200) / 448.75 ≈ 1.56. Only a
            // negative result, from a side under 200 px, falls back to 1.
            double newScale = 1;
            if (ActualWidth > ActualHeight)
            {
                newScale = (ActualHeight - 200) / 448.75; //420+28.75
            }
            else
            {
                newScale = (ActualWidth - 200) / 420;
            }

            if (newScale < 0)
                newScale = 1;

            grd_main_scale.ScaleX = newScale;
            grd_main_scale.ScaleY = newScale;
        }

        /// <summary>
        /// Each page button follows the same steps: hide the home grid, show the new page alone and
        /// push it to index 0 of the stack.
        /// </summary>
        private void Button_Sick_Click(object sender, RoutedEventArgs e)
        {
            grdMastr.Visibility = Visibility.Hidden;
            grdDetail.Children.Clear();

            ui_Patient_Finder _item = new ui_Patient_Finder();
            _item.Tag = this;
            grdDetail.Children.Add(_item);
            Global.Instance.lstuiCall.Insert(0, _item);
        }

        public void btn_back_MainPage_Click(object sender, RoutedEventArgs e)
        {
            // The back button is visible only while the stack has entries, so index 0 exists. When
            // the stack empties, the CollectionChanged handler restores the home grid. Otherwise
            // the next page down is shown.
            Global.Instance.lstuiCall.RemoveAt(0);
            grdDetail.Children.Clear();

            if (Global.Instance.lstuiCall.Count > 0)
                grdDetail.Children.Add(Global.Instance.lstuiCall[0]);

        }

        private void Button_users_Click(object sender, RoutedEventArgs e)
        {
            grdMastr.Visibility = Visibility.Hidden;
            grdDetail.Children.Clear();

            uiUserList _item = new uiUserList();
            _item.Tag = this;
            grdDetail.Children.Add(_item);
            Global.Instance.lstuiCall.Insert(0, _item);
        }

        private void Button_setting_Click(object sender, RoutedEventArgs e)
        {
            grdMastr.Visibility = Visibility.Hidden;
            grdDetail.Children.Clear();

            uiSetting _item = new uiSetting();
            _item.Tag = this;
            grdDetail.Children.Add(_item);
            Global.Instance.lstuiCall.Insert(0, _item);
        }
        private void masterTimer()
        {
            Master_check_internet_access = Global.Instance.time_period;
            #region :: Story Board Loading ::
            // Sweeps the arc's EndAngle through a full 360 degrees, from -90 to 270, over the wait
            // period. Its Duration is set again before each Begin, so this first value is replaced
            // on the first poll.
            DoubleAnimation _sb_spinner = new DoubleAnimation(-90, 270, new Duration(new TimeSpan(0, 0, Master_check_internet_access)));
            Storyboard.SetTarget(_sb_spinner, _Arc);
            Storyboard.SetTargetProperty(_sb_spinner, new PropertyPath(Arc.EndAngleProperty));
            Storyboard sb = new Storyboard();
            sb.Children.Add(_sb_spinner);

            // Counts txt_counter down by one each tick. Its 1000 ms interval is set just before it
            // is started.
            System.Timers.Timer _timer_coiunter = new System.Timers.Timer();
            _timer_coiunter.Elapsed += delegate (object s1, ElapsedEventArgs args1)
            {
                this.Dispatcher.Invoke(new Action(() => { txt_counter.Text = (Convert.ToInt32(txt_counter.Text) - 1).ToString(); }));
            };
            #endregion

            _timer_Master = new System.Timers.Timer();
            // The first poll runs 2 seconds after start. Later intervals come from
            // Master_check_internet_access.
            _timer_Master.Interval = 2000;
            _timer_Master.Elapsed += delegate (object s, ElapsedEventArgs args)
            {
                // Stopping first keeps a slow fetch from overlapping the next Elapsed. The timer
                // is started again only at the end of this handler.
                _timer_Master.Stop();

                this.Dispatcher.Invoke(new Action(() =>
                {
                    _timer_coiunter.Stop();
                    sb.Stop();
                }));
                // The checks run in order and the first failing one wins: storage path, defined
                // users, free space, connection.
                if (String.IsNullOrEmpty(Global.Instance.address_default))
                {
                    setConnection("آدرس فضای ذخیره سازی مشخص نمی باشد.", "#FFF35E5E");
                    Master_check_internet_access = 60;
                }
                else if (Global.Instance.lstusers.Count == 0)
                {
                    setConnection("دکتر تعریف نشده است.", "#FFF35E5E");
                    Master_check_internet_access = 60;
                }
                else if (GetTotalFreeSpace(Global.Instance.address_default) < 100 * 1024 * 1024)
                {
                    setConnection(" فضای ذخیره سازی پر شده است.", "#FFF35E5E");
                    Master_check_internet_access = 60;
                }
                else
                {
                    if (!Global.Instance.checkConnection())
                    {
                        setConnection("اتصال اینترنت قطع است.", "#FFF35E5E");
                        Master_check_internet_access = 10;
                    }
                    else
                    {
                        setConnection("درحال واکشی اطلاعات", "#FF93EA93");

                        try
                        {
                            IserviceMasterClient _svc = new IserviceMasterClient(Global.Instance.binding, Global.Instance.endpoint);
                            List<Patient> _lst = _svc.load_patients(Global.Instance.lstusers, Global.Instance.report_date_last);
                            _svc.Close();

                            // For example, time_period = 5 gives 300 seconds, unless the batch
                            // rule below lowers it.
                            Master_check_internet_access = Global.Instance.time_period * 60;

                            setConnection("واکشی اطلاعات کامل شد", "#FF93EA93");

                            #region :: Store Data ::
                            foreach (Patient item in _lst)
                            {
                                // Patients with a positive id have every file saved under
                                // root\year\month\code. A file is named code_reserved.jpg, or
                                // Report_code.jpg for a report. FileMode.Create overwrites an
                                // existing file with the same name.
                                if (item.id > 0)
                                {
                                    string _patient_dir = Global.Instance.address_default + @"\" + DateTime.Now.Year + @"\" + DateTime.Now.Month + @"\" + item.code;
                                    // Skips any code whose folder would resolve outside the
                                    // storage root, such as one containing "..\".
                                    if (!IsInsideFolder(Global.Instance.address_default, _patient_dir))
                                        continue;
                                    Directory.CreateDirectory(_patient_dir);
                                    foreach (images _img in item.files)
                                    {
                                        string _file_name = _img.code_reserved;
                                        if (_img.is_report)
                                            _file_name = "Report_" + item.code;
                                        if (!IsInsideFolder(Global.Instance.address_default, _patient_dir + @"\" + _file_name + ".jpg"))
                                            continue;
                                        using (FileStream file2 = new FileStream(_patient_dir + @"\" + _file_name + ".jpg", FileMode.Create, System.IO.FileAccess.Write))
                                        {
                                            file2.Write(_img.bytes, 0, _img.bytes.Length);
                                        }
                                        Global.Instance.addPatientTodb(item, item.id, _patient_dir + @"\" + _file_name + ".jpg", _img.is_report, _img.date, _img.time, false);
                                        // Single throws unless exactly one user has this
                                        // doctor_code. The catch then turns that into a 10-second
                                        // retry.
                                        Global.Instance.lstusers.Single(m => m.code == item.doctor_code).id = item.id;
                                    }
                                }
                                else
                                {
                                    // CHECK FOR REPORT ADD
                                    if (Global.Instance.isExistPatientForReport(new Patient { code = item.code }))
                                    {
                                        // A patient with no positive id is handled only when it
                                        // already exists locally for a report. Its first file is
                                        // then stored as the report image.
                                        string _patient_dir = Global.Instance.address_default + @"\" + DateTime.Now.Year + @"\" + DateTime.Now.Month + @"\" + item.code;
                                        if (!IsInsideFolder(Global.Instance.address_default, _patient_dir)
                                            || !IsInsideFolder(Global.Instance.address_default, _patient_dir + @"\Report_" + item.code + ".jpg"))
                                            continue;
                                        Directory.CreateDirectory(_patient_dir);

                                        using (FileStream file2 = new FileStream(_patient_dir + @"\Report_" + item.code + ".jpg", FileMode.Create, System.IO.FileAccess.Write))
                                        {
                                            file2.Write(item.files[0].bytes, 0, item.files[0].bytes.Length);
                                        }
                                        Global.Instance.addPatientTodb(item, item.id, _patient_dir + @"\Report_" + item.code + ".jpg", true, item.date, "", false);
                                    }
                                }
                            }
                            // A batch of 10 or more patients shortens the wait to 60 seconds,
                            // overriding the longer period set after the fetch.
                            if (_lst.Count >= 10)
                            {
                                Master_check_internet_access = 60;
                            }
                            #endregion
                        }
                        catch (Exception ex)
                        {
                            // The fetch, a file write or a lookup failed. The handler goes on, so the timer
                            // starts again and the next check comes in 10 seconds.
                            setConnection(ex.Message, "#FFF35E5E");
                            Master_check_internet_access = 10;
                        }
                    }
                }
                this.Dispatcher.Invoke(new Action(() =>
                {
                    // Refreshes the patient finder's results after each poll, but only when it is
                    // the last entry in the stack and its search box is empty.
                    if (Global.Instance.lstuiCall.Count > 0 && Global.Instance.lstuiCall.Last() as ui_Patient_Finder != null && (Global.Instance.lstuiCall.Last() as ui_Patient_Finder).txt_search.Text == "")
                    {
                        (Global.Instance.lstuiCall.Last() as ui_Patient_Finder).btn_search_Click(null, null);
                    }
                    // Restarts the arc and the countdown so both span the wait that was just
                    // chosen.
                    _sb_spinner.Duration = new Duration(new TimeSpan(0, 0, Master_check_internet_access));
                    _timer_coiunter.Interval = 1000;
                    sb.Begin();

                    _timer_coiunter.Start();
                    txt_counter.Text = Master_check_internet_access.ToString();
                }));

                _timer_Master.Interval = Master_check_internet_access * 1000;
                _timer_Master.Start();
            };

            _timer_Master.Start();
        }
        /// <summary>
        /// Resolves both paths and tests the prefix, ignoring case. The trailing separator keeps
        /// "D:\Data2" from matching a base of "D:\Data". For example, "D:\Data\5\..\..\x" resolves
        /// to "D:\x" and is rejected.
        /// </summary>
        private static bool IsInsideFolder(string baseDir, string path)
        {
            string fullBase = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Matches the drive whose name equals the path's root, so "D:\Data" matches "D:\". A path
        /// whose root matches no ready drive returns -1.
        /// </summary>
        public Int64 GetTotalFreeSpace(string driveName)
        {
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                if (drive.IsReady && string.Equals(drive.Name, Path.GetPathRoot(driveName), StringComparison.OrdinalIgnoreCase))
                {
                    return drive.TotalFreeSpace;
                }
            }
            return -1;
        }
        #endregion

        #region :: Event Handler ::
        private void Button_help_Click(object sender, RoutedEventArgs e)
        {
            grdMastr.Visibility = Visibility.Hidden;
            grdDetail.Children.Clear();

            uiHelp _item = new uiHelp();
            _item.Tag = this;
            grdDetail.Children.Add(_item);
            Global.Instance.lstuiCall.Insert(0, _item);
        }

        #endregion
    }


}
