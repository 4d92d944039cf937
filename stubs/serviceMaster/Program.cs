// Stand-in for the imaging centre's doctor service (IserviceMaster), which can't be had here.
// It hosts src/svcmaster's contract with the binding Global.GenerateEndpoint builds (binary
// message encoding over HTTP) and answers from a folder of tab-separated text:
//   doctors.txt  code, password, name
//   images.txt   id, doctor code, patient code, national code, first name, family, date, time,
//                report (1) or image (0), file name in the same folder
// Usage: serviceMaster.exe DATA_FOLDER [PORT]   (port 80 by default; under Mono: mono serviceMaster.exe ...)
// A GET of / on the same port answers 200, which is what Global.checkConnection looks for.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text.RegularExpressions;
using wpfDoctorApp.svcmaster;

namespace serviceMaster
{
    class Row
    {
        public long id;
        public string doctor, code, code_meli, f_name, f_family, date, time, file;
        public bool is_report;
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    class serviceMaster : IserviceMaster
    {
        string folder;
        List<string[]> doctors;
        List<Row> rows;

        public serviceMaster(string folder)
        {
            this.folder = folder;
            doctors = read("doctors.txt").ToList();
            rows = read("images.txt").Select(f => new Row
            {
                id = long.Parse(f[0]), doctor = f[1], code = f[2], code_meli = f[3], f_name = f[4], f_family = f[5],
                date = f[6], time = f[7], is_report = f[8] == "1", file = f[9]
            }).ToList();
        }

        IEnumerable<string[]> read(string name)
        {
            return File.ReadAllLines(Path.Combine(folder, name)).Where(l => l.Trim().Length > 0).Select(l => l.Split('\t'));
        }

        IEnumerable<Row> of(List<users> lstUsers)
        {
            return rows.Where(r => lstUsers.Any(u => u.code == r.doctor));
        }

        images image(Row r)
        {
            // A report's date carries its time, in the form of report_date_last.
            return new images
            {
                bytes = File.ReadAllBytes(Path.Combine(folder, r.file)),
                date = r.is_report ? r.date + " " + r.time : r.date,
                time = r.time,
                is_report = r.is_report,
                code_reserved = r.id.ToString()
            };
        }

        public Dictionary<string, byte[]> LoadMasterFile(Dictionary<string, string> dic_version)
        {
            throw new NotSupportedException("The updater's operation is not part of this stand-in.");
        }

        public string check_doctor(string code, string pass)
        {
            string[] d = doctors.FirstOrDefault(f => f[0] == code && f[1] == pass);
            return d == null ? "" : d[2];
        }

        public List<Patient> load_patients(List<users> lstUsers, string report_date_last)
        {
            List<Patient> list = of(lstUsers)
                .Where(r => !r.is_report && r.id > lstUsers.First(u => u.code == r.doctor).id)
                .OrderBy(r => r.id).Take(10)
                .Select(r => new Patient
                {
                    id = r.id, code = r.code, code_meli = r.code_meli, f_name = r.f_name, f_family = r.f_family,
                    doctor_code = r.doctor, date = r.date, time = r.time,
                    files = new List<images> { image(r) }
                }).ToList();
            foreach (Row r in of(lstUsers).Where(r => r.is_report && string.CompareOrdinal(r.date + " " + r.time, report_date_last) > 0))
            {
                images report = image(r);
                list.Add(new Patient { id = 0, code = r.code, date = report.date, files = new List<images> { report } });
            }
            return list;
        }

        public List<images> load_patient_Files(List<users> lstUsers, Patient _patient)
        {
            return of(lstUsers).Where(r => r.code == _patient.code).OrderBy(r => r.id).Select(image).ToList();
        }

        public List<Patient> search_patient_From_server(List<users> lstUsers, string search, string top)
        {
            // The rules of Global.search_patient: "-" is a code, 10 digits a national code, any
            // other text the name and family with spaces as wildcards.
            long n;
            Func<Row, bool> match = r => true;
            if (search.Contains("-"))
                match = r => r.code == search;
            else if (search.Length == 10 && long.TryParse(search, out n))
                match = r => r.code_meli == search;
            else if (search.Length > 0)
            {
                Regex name = new Regex(string.Join(".*", search.Split(' ').Select(Regex.Escape)), RegexOptions.IgnoreCase);
                match = r => name.IsMatch(r.f_name + " " + r.f_family);
            }
            return of(lstUsers).Where(r => !r.is_report && match(r))
                .GroupBy(r => r.code)
                .Select(g => g.OrderByDescending(r => r.id).First())
                .OrderByDescending(r => r.id).Take(int.Parse(top))
                .Select(r => new Patient
                {
                    id = r.id, code = r.code, code_meli = r.code_meli, f_name = r.f_name, f_family = r.f_family,
                    doctor_code = r.doctor, date = r.date, time = r.time, comment = "", addrtess_report = "",
                    is_have_report = rows.Any(x => x.is_report && x.code == r.code)
                }).ToList();
        }
    }

    class Program
    {
        static void Main(string[] args)
        {
            string port = args.Length > 1 ? args[1] : "80";

            BinaryMessageEncodingBindingElement encoding = new BinaryMessageEncodingBindingElement();
            encoding.ReaderQuotas.MaxArrayLength = int.MaxValue;
            HttpTransportBindingElement http = new HttpTransportBindingElement();
            http.MaxReceivedMessageSize = int.MaxValue;
            http.MaxBufferSize = int.MaxValue;

            ServiceHost host = new ServiceHost(new serviceMaster(args[0]));
            host.AddServiceEndpoint(typeof(IserviceMaster), new CustomBinding(encoding, http),
                "http://localhost:" + port + "/Doctor_app/serviceMaster.svc");
            host.Open();

            HttpListener root = new HttpListener();
            root.Prefixes.Add("http://+:" + port + "/");
            root.Start();
            Console.WriteLine("serviceMaster listening on port " + port);
            while (true)
            {
                HttpListenerContext context = root.GetContext();
                context.Response.StatusCode = 200;
                context.Response.Close();
            }
        }
    }
}
