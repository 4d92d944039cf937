/*
 * Starts the application according to how many command-line arguments it gets. With none, it
 * launches CheckUpdate.exe and shuts down. With more than one, it shuts down. With exactly one, it
 * hooks MyHandler for unhandled exceptions and shows MainWindow modally, storing it in
 * Global.Instance._main.
 */
using System;
using System.Linq;
using System.Windows;

namespace wpfDoctorApp
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {

        public App()
        {
            string[] arg = Environment.GetCommandLineArgs();
            // GetCommandLineArgs puts the executable path first, so a count of 1 means no
            // arguments were passed and 2 means exactly one.
            if (arg.Count() == 1)
            {
                System.Diagnostics.Process.Start("CheckUpdate.exe");
                Application.Current.Shutdown();
            }
            else if (arg.Count() > 2)
                Application.Current.Shutdown();


            else
            {
                var currentDomain = AppDomain.CurrentDomain;
                currentDomain.UnhandledException += new UnhandledExceptionEventHandler(MyHandler);
                try
                {
                    Global.Instance._main = new MainWindow();
                    Global.Instance._main.ShowDialog();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        static void MyHandler(object sender, UnhandledExceptionEventArgs args)
        {
            Exception e = (Exception)args.ExceptionObject;
            MessageBox.Show(e.Message);
            Console.WriteLine("MyHandler caught : " + e.Message);
            Console.WriteLine("Runtime terminating: {0}", args.IsTerminating);
        }
    }
}
