/*
 * A patient screen that fills the name, family, national-code and comment boxes from a service
 * Patient object and lists that patient's images down the side. Once the control is loaded, it
 * reads the local image records. It downloads the patient's files from the service when any local
 * file or the report path is missing, then builds one thumbnail per image plus a report entry.
 * Double-clicking a thumbnail shows it in img_xray, where a right-button drag changes contrast and
 * brightness. The same file list feeds the copy, open-folder, send and invert actions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using wpfDoctorApp.svcmaster;
using System.IO;
using System.Windows.Markup;
using System.Diagnostics;
using System.Windows.Media.Effects;
using System.ServiceModel;

namespace wpfDoctorApp
{
    /// <summary>
    /// Interaction logic for ui_patient.xaml
    /// </summary>
    public partial class ui_patient : UserControl 
    {
        private wpfDoctorApp.svcmaster.Patient _patient { set; get; }

        /// <summary>
        /// Not read or written anywhere in this control.
        /// </summary>
        Point origin;
        /// <summary>
        /// Pointer position when the right button went down on img_xray; each MouseMove measures
        /// the drag from here.
        /// </summary>
        Point start;

        /// <summary>
        /// Contrast and brightness worked out during the current drag; they are copied back to the
        /// patient on right-button release.
        /// </summary>
        private double LastContrastX { get; set; }
        private double LastContrastY { get; set; }
        public ui_patient(wpfDoctorApp.svcmaster.Patient patient)
        {
            InitializeComponent();
            _patient = patient;
            txt_name.Text = _patient.f_name;
            txt_family.Text = _patient.f_family;
            txt_code_melli.Text = _patient.code_meli;
            txt_comment.Text = _patient.comment;
            // Image loading waits for Loaded so that FindResource and the named children are
            // ready.
            this.Loaded += Ui_patient_Loaded;
        }

        private void Ui_patient_Loaded(object sender, RoutedEventArgs e)
        {
            // Local records come first; the service is called only if they are incomplete.
            _patient.files = Global.Instance.load_images(_patient.id, _patient.code_meli);
            List<images> lst = new List<images>();

            // Any one gap triggers a full reload from the service: no records, an empty path, a
            // path whose file is gone, or no report path.
            if (_patient.files == null || _patient.files.Count == 0 ||
                _patient.files.Where(m => string.IsNullOrEmpty(m.address)).Count() > 0 ||
                _patient.files.Where(m => !File.Exists(m.address)).Count() > 0 ||
                string.IsNullOrEmpty(_patient.addrtess_report)
                )
            {
                IserviceMasterClient svc = null;
                try
                {
                    svc = new IserviceMasterClient(Global.Instance.binding, Global.Instance.endpoint);
                    // The request Patient carries only the code, so the service looks the patient
                    // up by code.
                    lst = svc.load_patient_Files(Global.Instance.lstusers, new Patient { code = _patient.code });
                    svc.Close();
                }
                catch (Exception ss)
                {
                    svc?.Abort();
                    MessageBox.Show(ss.Message);
                    // A failed download sends the user back to the main page and skips building
                    // the thumbnails.
                    Global.Instance._main.btn_back_MainPage_Click(null,null);
                    return;
                }
                

                foreach (var itm in lst)
                {
                    // Files go under address_default\year\month\patientCode, using today's date
                    // rather than the image date. CreateDirectory does nothing if the folder
                    // already exists.
                    string folder = Global.Instance.address_default + "\\" + DateTime.Now.Year + "\\" + DateTime.Now.Month + "\\" + _patient.code;
                    Directory.CreateDirectory(folder);
                    string name_file = itm.code_reserved;
                    // A report image is named Report_<patientCode>, and other images use their
                    // code_reserved.
                    if(itm.is_report)
                    {
                        name_file = "Report_" + _patient.code;
                    }

                    bool is_add = false;
                    // New database rows are added only when there were no local records; otherwise
                    // the existing records are passed with is_add false.
                    if (_patient.files.Count == 0)
                        is_add = true;

                    Global.Instance.addPatientTodb(_patient, _patient.id, folder + "\\" + name_file + ".jpg", itm.is_report, itm.date, itm.time, is_add);
              
                    itm.address = folder + "\\" + name_file + ".jpg";
          

                    // A file already on disk is not overwritten, but its record and address are
                    // still set above.
                    if (!File.Exists(folder + "\\" + name_file + ".jpg"))
                    {
                        using (FileStream file = new FileStream(folder + "\\" + name_file + ".jpg", FileMode.Create, FileAccess.Write))
                        {
                            file.Write(itm.bytes, 0, itm.bytes.Length);
                        }
                        itm.address = folder + "\\" + name_file + ".jpg";
                    }
                }

             
                    // The list shown is the downloaded non-report images. The report path is taken
                    // only when exactly one report came back; with zero or several, the earlier
                    // value is kept.
                    _patient.files = lst.Where(m => !m.is_report).ToList();
                    if (lst.Count(m => m.is_report) == 1)
                        _patient.addrtess_report = lst.FirstOrDefault(m => m.is_report).address;
                
                // The report is appended as the last thumbnail, so it always comes after the
                // images.
                _patient.files.Add(new images { address = _patient.addrtess_report, date = "گزارش" });
            
            }
            else
            {
                
                _patient.files.Add(new images { address = _patient.addrtess_report, date = "گزارش" });
            }

            Brush normalBrush = this.FindResource("LinearGradientBrushNormal") as Brush;
            Brush normalBorderBrush =
        this.FindResource("LinearGradientBorderBackground") as Brush;

          
            // Each image uses two grid rows, a 150-pixel card and a 5-pixel gap. The card goes in
            // the first of the pair (Count - 2): the first item uses rows 0/1 and sits in row 0,
            // the second uses rows 2/3 and sits in row 2.
            foreach (var itm in _patient.files)
            {
                grd_images.RowDefinitions.Add(new RowDefinition { Height = new GridLength(150) });
                grd_images.RowDefinitions.Add(new RowDefinition { Height = new GridLength(5) });

                Border b = new Border
                {
                    BorderThickness = new Thickness(1),
                    CornerRadius = new CornerRadius(1),
                    Padding = new Thickness(1),
                    BorderBrush = normalBrush,
                    Background = normalBorderBrush
                };

              

                StackPanel sp = new StackPanel();
                b.Child = sp;

                TextBlock tb = new TextBlock
                {
                    Text = itm.date,
                    FontFamily = new System.Windows.Media.FontFamily("b yekan"),
                    FontSize = 15,
                    TextAlignment = System.Windows.TextAlignment.Center,
                    VerticalAlignment = System.Windows.VerticalAlignment.Top
                };
                sp.Children.Add(tb);


                Image _img = new Image
                {
                    VerticalAlignment = System.Windows.VerticalAlignment.Bottom
                };
                sp.Children.Add(_img);
              
                grd_images.Children.Add(b);
                Grid.SetRow(b, grd_images.RowDefinitions.Count - 2);

                if (!string.IsNullOrEmpty(itm.address) && File.Exists(itm.address))
                {
                  
                    _img.Source = LoadImage(itm.address);
                    _img.MouseLeftButtonDown += (ss, es) =>
                    {
                        // Only a double click opens the image. It also resets pan/zoom and the
                        // stored contrast and brightness to 0, so the next drag starts from a
                        // neutral picture.
                        if (es.ClickCount == 2)
                        {
                            img_xray.ImagePath = _img.Source;
                            img_xray.ResetPanZoom();
                            _patient.LastContrastX = 0;
                            _patient.LastContrastY = 0;
                            img_xray.image.Effect = new BrightContrastEffect { Contrast = 0, Brightness = 0 };
                        }
                    };
                
                }
                else if((string.IsNullOrEmpty(itm.address) || !File.Exists(itm.address)) 
                  )
                {
                    // When the file is missing, only the first matching cause is reported: no
                    // storage path, then no doctor, then free space below 104857600 (100 × 1024 ×
                    // 1024), then no connection.
                    if (string.IsNullOrEmpty(Global.Instance.address_default))
                    {
                        Global.Instance._main.setConnection("آدرس فضای ذخیره سازی مشخص نمی باشد.", "#FFF35E5E");
                    }
                    else if (Global.Instance.lstusers.Count == 0)
                    {
                        Global.Instance._main.setConnection("دکتر تعریف نشده است.", "#FFF35E5E");
                    }
                    else if (Global.Instance._main.GetTotalFreeSpace(Global.Instance.address_default) < 104857600)
                    {
                        Global.Instance._main.setConnection(" فضای ذخیره سازی پر شده است.", "#FFF35E5E");
                    }
                    else if (!Global.Instance.checkConnection())
                    {
                        Global.Instance._main.setConnection("اتصال اینترنت قطع است.", "#FFF35E5E");
                    }

                    // The file does not exist here, so LoadImage returns null and the card shows
                    // only its date text.
                    _img.Source = LoadImage(itm.address);
                    _img.MouseLeftButtonDown += (ss, es) =>
                    {
                        if (es.ClickCount == 2)
                        {
                            img_xray.ImagePath = _img.Source;
                            img_xray.ResetPanZoom();
                            _patient.LastContrastX = 0;
                            _patient.LastContrastY = 0;
                            img_xray.image.Effect = new BrightContrastEffect { Contrast = 0, Brightness = 0 };
                        }
                    };
                }
            }

            // These handlers are attached once, after the thumbnails are built, and drive the
            // right-button contrast drag.
            img_xray.MouseRightButtonUp += Img_xray_MouseRightButtonUp;
            img_xray.MouseRightButtonDown += Img_xray_MouseRightButtonDown;
            img_xray.MouseMove += Img_xray_MouseMove;

        }

        private void Img_xray_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The drag starts from the values committed at the end of the previous drag.
            start = e.GetPosition(this.img_xray);
            LastContrastX = _patient.LastContrastX;
            LastContrastY = _patient.LastContrastY;

        }

        private void Img_xray_MouseMove(object sender, MouseEventArgs e)
        {

            
            if (e.RightButton == MouseButtonState.Pressed)
            {   
                // The offset is start minus current, so dragging right or down makes it negative
                // and raises the value.
                Vector speed = start - e.GetPosition(this.img_xray);
                float left = (float)speed.X;
                float top = (float)speed.Y;

                // One full image width of drag moves contrast by 0.8, and one full height moves
                // brightness by 0.5. Example: width 800 and an 80-pixel drag right gives 80 / (800
                // / 0.8) = 0.08 added to contrast.
                LastContrastX = _patient.LastContrastX - left / (img_xray.image.ActualWidth / 0.8);
                LastContrastY = _patient.LastContrastY - top / (img_xray.image.ActualHeight / 0.5);
                img_xray.image.Effect = new BrightContrastEffect { Contrast = LastContrastX, Brightness = LastContrastY };
            }
        }

        private void Img_xray_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Commits the drag result so the next drag and a reopen build on it; a double-click
            // resets it to 0.
            _patient.LastContrastX = LastContrastX;
            _patient.LastContrastY = LastContrastY;
        }

        /// <summary>
        /// Returns null for a null, empty or missing path.
        /// </summary>
        private BitmapImage LoadImage(string imageData)
        {
            if (imageData == null || imageData.Length == 0 || !File.Exists(imageData)) return null;
            var image = new BitmapImage();
            using (FileStream stream = new FileStream(imageData, FileMode.Open, FileAccess.Read))
            {
                image.BeginInit();
                image.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
                // OnLoad decodes the whole file during EndInit, so the stream can be closed at the
                // end of the using block without the file staying locked.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
                // Freezing makes the bitmap read-only, so it can be shared by the thumbnail and
                // img_xray.
                image.Freeze();
            }
            return image;
        }



        private void btn_save_Click(object sender, RoutedEventArgs e)
        {
            List<string> msg = new List<string>();
            if (txt_name.Text.Length == 0)
            {
                msg.Add("نام بیمار را وارد نمایید");
            }
            if (txt_family.Text.Length == 0)
            {
                msg.Add("فامیل بیمار را وارد نمایید");
            }
            // Only the length is checked, so any 10 characters are accepted.
            if (txt_code_melli.Text.Length != 10 )
            {
                msg.Add("کد ملی 10 رقمی است. تکمیل کنید");
            }
          

            if (msg.Count == 0)
            {
                _patient.f_name = txt_name.Text;
                _patient.f_family = txt_family.Text;
                _patient.code_meli = txt_code_melli.Text;
                // A null comment is stored as an empty string.
                _patient.comment = txt_comment.Text ?? "";

                Global.Instance.updatePatientTodb(_patient);
            }
            else
            {
                // All validation messages are shown together, one per line.
                uiMessageBox ui = new uiMessageBox("خطا", string.Join(Environment.NewLine, msg), 0);
                ui.Owner = Global.Instance._main;
                ui.Show();
            }
        }

        private void btn_Copy_address_Click(object sender, RoutedEventArgs e)
        {
            // Uses the folder of the first entry, which is the folder every downloaded image was
            // written to.
            Clipboard.SetText(Path.GetDirectoryName(_patient.files.First().address));
            uiMessageBox ui = new uiMessageBox("کپی", "آدرس فضای ذخیره سازی گرافی ها در کلیپ بورد ذخیره گردید.", 3);
            ui.Show();

        }

        private void btn_open_folder_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("explorer.exe", Path.GetDirectoryName(_patient.files.First().address));
        }

        private void btn_telegram_Click(object sender, RoutedEventArgs e)
        {
            var keyName = @"Software\Classes\tg\DefaultIcon";

            using (var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(keyName))

            {
                if (key != null && key.GetValue("") != null)
                {
                    // The registry value is an icon path of the form path,index. The code keeps
                    // the text before the first comma and drops its first character, the opening
                    // quote.
                    string appPath = key.GetValue("").ToString().Split(',')[0].Remove(0, 1);
                    Process p = new Process();
                    p.StartInfo.FileName = appPath;
                    // Each address is quoted so paths with spaces stay single arguments; the
                    // report entry is included too.
                    p.StartInfo.Arguments = "-sendpath " + string.Join(" ", _patient.files.Select(m => "\"" + m.address + "\""));
                    p.Start();
                    return;
                }
                else
                {
                    MessageBox.Show("Telegram not found");
                }
            }
        }

        private void btn_link_Click(object sender, RoutedEventArgs e)
        {
            // The link puts the patient code and the first user's code after the query mark,
            // separated by a comma.
            Clipboard.SetText("https://viewer.example/?" + _patient.code + "," + Global.Instance.lstusers.First().code);
        }


        private void btn_invert_Click(object sender, RoutedEventArgs e)
        {
            // Acts only while the viewer image is visible.
            if(img_xray.image.Visibility == System.Windows.Visibility.Visible)
            {
                img_xray.ImagePath =  Invert(img_xray.ImagePath as BitmapSource);
            }
        }
        /// <summary>
        /// Converting to Bgra32 first gives 4 bytes per pixel in B, G, R, A order for the loop
        /// below.
        /// </summary>
        public BitmapSource Invert(BitmapSource source)
        {
            // The format conversion means every pixel layout is handled the same way.
            source = new FormatConvertedBitmap(source, PixelFormats.Bgra32, null, 0);

            //calculate stride of source
            int stride = (source.PixelWidth * source.Format.BitsPerPixel + 7) / 8;

            //create data array to hold source pixel data
            int length = stride * source.PixelHeight;
            // Stride is rounded up to whole bytes. Example: width 3 at 32 bits is (96 + 7) / 8 =
            // 12 bytes per row.
            byte[] data = new byte[length];

            //copy source image pixels to the data array
            source.CopyPixels(data, stride, 0);

            //iterate over byte array to calculate inverted RGB values
            for (int i = 0; i < length; i += 4)
            {
                // Only the three colour bytes are flipped; the alpha byte at i + 3 is left as it
                // is, so transparency is unchanged. Inverting twice restores the original.
                data[i] = (byte)(255 - data[i]); //Blue
                data[i + 1] = (byte)(255 - data[i + 1]); //Green
                data[i + 2] = (byte)(255 - data[i + 2]); //Red
            }

            //create a new BitmapSouce from the inverted pixel buffer
            return BitmapSource.Create(
                source.PixelWidth, source.PixelHeight,
                source.DpiX, source.DpiY, source.Format,
                null, data, stride);
        }

        private void btn_filter_Click(object sender, RoutedEventArgs e)
        {
            // Opening is skipped while the popup is already shown; the popup takes the button's
            // width and is anchored to it. The copy and share buttons below follow the same
            // pattern.
            if (!popfilter.IsOpen)
            {
                popfilter.Width = (sender as Button).ActualWidth;
                popfilter.PlacementTarget = (sender as Button);
                popfilter.IsOpen = true;
            }
        }

  

        private void btn_Copy_Click(object sender, RoutedEventArgs e)
        {
            if (!popcopy.IsOpen)
            {
                popcopy.Width = (sender as Button).ActualWidth;
                popcopy.PlacementTarget = (sender as Button);
                popcopy.IsOpen = true;
            }
        }

        private void btn_share_Click(object sender, RoutedEventArgs e)
        {
            if (!popshare.IsOpen)
            {
                popshare.Width = (sender as Button).ActualWidth;
                popshare.PlacementTarget = (sender as Button);
                popshare.IsOpen = true;
            }
        }

        private void btn_email_Click(object sender, RoutedEventArgs e)
        {
            // The subject is escaped because it holds the patient's name. The body reuses the link
            // format of btn_link, and %0A%0A adds two line breaks before the closing line.
            string mailto = "mailto:?subject=" + Uri.EscapeDataString(_patient.f_name + " " + _patient.f_family) + "&body=https://viewer.example/?" + _patient.code + "," + Global.Instance.lstusers.First().code
                + "%0A%0A رادیولوژی دکتر نمونه";
            // Starting a mailto URI hands it to the system's default mail handler.
            Process.Start(mailto);
        }
    }
}
