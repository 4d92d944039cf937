using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace wpfDoctorApp
{
    /// <summary>
    /// Shows one image of the patient screen. The wheel zooms at the pointer and a left-button
    /// drag pans; the right button is left to ui_patient for contrast and brightness.
    /// </summary>
    public partial class ImageViewControl : UserControl
    {
        Point origin;
        Point start;

        public ImageViewControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The image shown. The Image stays hidden until a source is given.
        /// </summary>
        public ImageSource ImagePath
        {
            get { return image.Source; }
            set
            {
                image.Source = value;
                image.Visibility = value == null ? Visibility.Hidden : Visibility.Visible;
            }
        }

        public void ResetPanZoom()
        {
            img_scale.ScaleX = 1;
            img_scale.ScaleY = 1;
            img_pan.X = 0;
            img_pan.Y = 0;
        }

        private void brd_view_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // The point under the pointer stays where it is: p * scale + pan does not change.
            Point p = e.GetPosition(image);
            double zoom = e.Delta > 0 ? 1.2 : 1 / 1.2;
            double scale = img_scale.ScaleX * zoom;
            img_pan.X += p.X * (img_scale.ScaleX - scale);
            img_pan.Y += p.Y * (img_scale.ScaleY - scale);
            img_scale.ScaleX = scale;
            img_scale.ScaleY = scale;
        }

        private void brd_view_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            start = e.GetPosition(brd_view);
            origin = new Point(img_pan.X, img_pan.Y);
            brd_view.CaptureMouse();
        }

        private void brd_view_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            brd_view.ReleaseMouseCapture();
        }

        private void brd_view_MouseMove(object sender, MouseEventArgs e)
        {
            if (!brd_view.IsMouseCaptured)
                return;
            Vector v = e.GetPosition(brd_view) - start;
            img_pan.X = origin.X + v.X;
            img_pan.Y = origin.Y + v.Y;
        }
    }
}
