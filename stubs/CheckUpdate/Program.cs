// Stand-in for CheckUpdate.exe, the updater that App starts when wpfDoctorApp.exe is run with no
// argument, which is not in this source. It updates nothing: it starts wpfDoctorApp.exe from its
// own folder with the one argument that runs the program.
using System;
using System.Diagnostics;
using System.IO;

namespace CheckUpdate
{
    class Program
    {
        static void Main()
        {
            Process.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "wpfDoctorApp.exe"), "updated");
        }
    }
}
