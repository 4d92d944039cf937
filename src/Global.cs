/*
 * Keeps one shared object that holds the app's local SQLite store (db.sqlite) and its service
 * connection settings. CreateDefaultDb builds the four tables on first run, and getUsers opens the
 * shared connection. Every other query runs on that one connection and expects it to be open
 * already. Settings are read from three fixed rows into properties, and patient records are
 * written, searched and deleted through patient and patient_address, joined by the patient's
 * rowid. GenerateEndpoint turns webSer5viceAddress into the binding and endpoint that other code
 * uses.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text;
using wpfDoctorApp.svcmaster;
using System.Data.SQLite;
using System.Windows;
using System.Windows.Controls;
using System.Reflection;
using System.Net;

namespace wpfDoctorApp
{
    public class Global
    {
        /// <summary>
        /// Created on first read of Instance and then returned on every later read, so all callers
        /// share the same connection and cached lists.
        /// </summary>
        private static Global _intance;
        public static Global Instance
        {
            get
            {
                if (_intance == null)
                    _intance = new Global();
                return _intance;
            }
        }
        public MainWindow _main { get; set; }
        public ObservableCollection<UIElement> lstuiCall { get; set; }
        /// <summary>
        /// binding and endpoint are filled only by GenerateEndpoint.
        /// </summary>
        public CustomBinding binding { get; set; }
        public EndpointAddress endpoint { get; set; }
        public string webSer5viceAddress { get; set; }

        public IserviceMasterClient _svc { get; set; }
        /// <summary>
        /// Filled by getUsers, and read by registerDoctor for its duplicate-code check and for the
        /// new id.
        /// </summary>
        public List<users> lstusers { get; set; }


        /// <summary>
        /// time_period, address_default and report_date_last mirror setting rows 1, 2 and 3, as
        /// loaded by read_setting.
        /// </summary>
        public int time_period { get; set; }
        public string address_default { get; set; }
        public string report_date_last { get; set; }
        /// <summary>
        /// Opens m_dbConnection and leaves it open, so later methods can query without opening it
        /// again.
        /// </summary>
        public void CreateDefaultDb()
        {
            SQLiteConnection.CreateFile("db.sqlite");
            m_dbConnection.Open();
            // read_setting reads the setting rows by position, so ids 1, 2 and 3 must all exist in
            // this order.
            string sql = @" create table patient (code_meli TEXT, code TEXT, f_name TEXT,f_family  TEXT,addrtess_report Text,comment text);
                                create table patient_address (id_patient bigint,id  bigint,address  TEXT,date text,time time);
                                create table setting (id  int,value TEXT);
                                create table users (code TEXT,pass text,name text,id_last_fetch bigint);
                                insert into setting(id,value) values (1,'10');--time
                                insert into setting(id,value) values (2,'');--address picture default
                                insert into setting(id,value) values (3,'2020-01-01 00:00:00');--report_date_last
";
            SQLiteCommand command = new SQLiteCommand(sql, m_dbConnection);
            command.ExecuteNonQuery();
        }


        /// <summary>
        /// One connection for the whole app. It is opened by CreateDefaultDb or getUsers, and no
        /// method here closes it.
        /// </summary>
        private SQLiteConnection m_dbConnection = new SQLiteConnection("Data Source=db.sqlite;Version=3;");
        /// <summary>
        /// Replaces lstusers each time it is called. A user's id is filled from column 3,
        /// id_last_fetch, not from a rowid.
        /// </summary>
        public void getUsers()
        {
            lstusers = new List<users>();
            if (m_dbConnection.State != System.Data.ConnectionState.Open)
                m_dbConnection.Open();

            string sql = @" select name,code,pass,id_last_fetch from  users";
            SQLiteCommand command = new SQLiteCommand(sql, m_dbConnection);
            using (SQLiteDataReader rdr = command.ExecuteReader())
            {
                while (rdr.Read())
                {
                    lstusers.Add(new users()
                    {
                        id = rdr.GetInt64(3),
                        name = rdr.GetString(0),
                        code = rdr.GetString(1),
                        pass = rdr.GetString(2)
                    });
                }
            }
        }
        /// <summary>
        /// Reads the three setting rows in id order and takes value by position. With the default
        /// rows, '10' gives time_period = 10. A value that isn't a number makes Convert.ToInt32
        /// throw a FormatException.
        /// </summary>
        public void read_setting()
        {
            string sql = @" select id,value from  setting order by id ASC";
            SQLiteCommand command = new SQLiteCommand(sql, m_dbConnection);
            using (SQLiteDataReader rdr = command.ExecuteReader())
            {

                rdr.Read();
                time_period = Convert.ToInt32(rdr.GetString(1));

                rdr.Read();
                address_default = rdr.GetString(1);

                rdr.Read();
                report_date_last = rdr.GetString(1);
            }
            // An empty row 3 falls back to the same start timestamp that CreateDefaultDb seeds.
            if (string.IsNullOrEmpty(report_date_last))
                report_date_last = "2020-01-01 00:00:00";
        }
        /// <summary>
        /// Only the database rows change. time_period and address_default keep their old values
        /// until read_setting runs again.
        /// </summary>
        public void register_setting(string time, string address)
        {
            string sql = @"update setting set value=@time where id=1;
                            update setting set value=@address where id=2;";
            SQLiteCommand command = new SQLiteCommand(sql, m_dbConnection);
            command.Parameters.Add(new SQLiteParameter("@time", time));
            command.Parameters.Add(new SQLiteParameter("@address", address));
            command.ExecuteNonQuery();
        }
        /// <summary>
        /// Binary message encoding over HTTP, with size and pool limits raised to about
        /// int.MaxValue and all four timeouts at 20 minutes. webSer5viceAddress must be set before
        /// this call.
        /// </summary>
        public void GenerateEndpoint()
        {

            BinaryMessageEncodingBindingElement messageEncodingElement = new BinaryMessageEncodingBindingElement();
            messageEncodingElement.MaxReadPoolSize = int.MaxValue;
            messageEncodingElement.MaxWritePoolSize = int.MaxValue;
            messageEncodingElement.MaxSessionSize = 2147483646;
            messageEncodingElement.ReaderQuotas.MaxArrayLength = 2147483646;

            HttpTransportBindingElement httpBindingElement = new HttpTransportBindingElement();
            httpBindingElement.MaxReceivedMessageSize = int.MaxValue;
            httpBindingElement.MaxBufferSize = int.MaxValue;
            binding = new CustomBinding(messageEncodingElement, httpBindingElement);
            binding.CloseTimeout = new TimeSpan(0, 20, 0);
            binding.OpenTimeout = new TimeSpan(0, 20, 0);
            binding.ReceiveTimeout = new TimeSpan(0, 20, 0);
            binding.SendTimeout = new TimeSpan(0, 20, 0);

            endpoint = new EndpointAddress(webSer5viceAddress);
        }
        /// <summary>
        /// Tests reachability only. The stream is opened and disposed without being read, and any
        /// exception gives false.
        /// </summary>
        public bool checkConnection()
        {
            try
            {
                using (var client = new WebClient())
                using (var stream = client.OpenRead("http://imaging-service.example"))
                {
                    return true;
                }
            }
            catch
            {
                return false;
            }

        }
        public Uri Get(string respurcePath)
        {
            string key = string.Format("pack://application:,,,/{0};component/{1}", Assembly.GetExecutingAssembly().GetName().Name, respurcePath);
            return new Uri(key);
        }
        /// <summary>
        /// An id of 0 means a new user, and any other id updates the row with the same code. An
        /// empty string means success, and a non-empty string is a message for the user. lstusers
        /// must already be loaded by getUsers.
        /// </summary>
        public string registerDoctor(users _d)
        {
            if (_d.id == 0)
            {
                // The duplicate check is made against the cached lstusers, not the table.
                if (lstusers.Count(m => m.code == _d.code) > 0)
                    return "کد نظام پزشکی تکراری است.";
                // This id is set only on the passed object. The insert does not store it, and the
                // user is not added to lstusers.
                _d.id = Instance.lstusers.Count + 1;
                string sql = @"insert into users(code,pass,name,id_last_fetch) values(@code,@pass,@name,560129)";
                SQLiteCommand command = new SQLiteCommand(sql, m_dbConnection);
                command.Parameters.Add(new SQLiteParameter("@code", _d.code));
                command.Parameters.Add(new SQLiteParameter("@pass", _d.pass));
                command.Parameters.Add(new SQLiteParameter("@name", _d.name));

                command.ExecuteNonQuery();
                return "";
            }
            else
            {
                // Matches on code, so this path can change pass and name but not code.
                string sql = @"update users set pass=@pass,name=@name where code=@code";
                SQLiteCommand command = new SQLiteCommand(sql, m_dbConnection);
                command.Parameters.Add(new SQLiteParameter("@code", _d.code));
                command.Parameters.Add(new SQLiteParameter("@pass", _d.pass));
                command.Parameters.Add(new SQLiteParameter("@name", _d.name));
                command.ExecuteNonQuery();
                return "";
            }
        }
        public void deleteDoctor(users _d)
        {
            // Removes the row by code only. lstusers keeps the user until getUsers runs again.
            string sql = @"delete from users where code=@code";
            SQLiteCommand command = new SQLiteCommand(sql, m_dbConnection);
            command.Parameters.Add(new SQLiteParameter("@code", _d.code));
            command.ExecuteNonQuery();
        }
        /// <summary>
        /// In the normal path, adds the patient row if its code is new, then links one image row to
        /// that patient. With isreport, it only sets the patient's report address. isnew decides
        /// whether the lines that begin with "--" run.
        /// </summary>
        public void addPatientTodb(Patient _d, long id, string address, bool isreport, string date, string time, bool isnew = false)
        {
            // Both inserts are guarded, so calling again with the same code and id adds nothing.
            // The second insert takes the patient's rowid from the code, so it must run after the
            // first.
            string sql = @"INSERT INTO patient (code_meli, code , f_name ,f_family,addrtess_report,comment) select @code_meli,@code,@fname,@family,'',''
                            WHERE NOT EXISTS (SELECT 1 FROM patient WHERE code = @code);
insert into patient_address (id_patient,id,address,date,time) select rowid,@id,@address,@date,@time from patient where code=@code and NOT EXISTS (SELECT 1 FROM patient_address WHERE id = @id) ;
-- update users set id_last_fetch=@id where code=@code_doc
";
            if (isreport)
            {
                // Without isnew, the setting update on row 3 also runs, but only when the date is
                // longer than 3 characters. The cached report_date_last is changed whatever the
                // date is.
                sql = @"update patient set addrtess_report=@address where code=@code;
 -- update setting set value=@date where id=3 and length(@date)>3;";
                Instance.report_date_last = date;
            }
            // Strips every "--" in the SQL text, which turns the commented statement into live
            // SQL. Any other "--" added to these strings would be stripped as well.
            if (!isnew)
                sql = sql.Replace("--", "");
            SQLiteCommand command = new SQLiteCommand(sql, m_dbConnection);
            // The report statement uses only @code, @address and, when live, @date, so the
            // insert-only parameters are skipped.
            if (!isreport)
            {
                command.Parameters.Add(new SQLiteParameter("@code_meli", _d.code_meli));
                command.Parameters.Add(new SQLiteParameter("@fname", _d.f_name));
                command.Parameters.Add(new SQLiteParameter("@family", _d.f_family));
                command.Parameters.Add(new SQLiteParameter("@code_doc", _d.doctor_code));
                command.Parameters.Add(new SQLiteParameter("@id", id));
            }
            command.Parameters.Add(new SQLiteParameter("@time", time));
            command.Parameters.Add(new SQLiteParameter("@code", _d.code));
            command.Parameters.Add(new SQLiteParameter("@address", address));
            command.Parameters.Add(new SQLiteParameter("@date", date));

            command.ExecuteNonQuery();
        }
        public void updatePatientTodb(Patient _d)
        {
            // Finds the row by rowid (_d.id, as search_patient fills it). code is not changed
            // here.
            string sql = @"update patient set f_name=@fname, code_meli=@code_meli, f_family=@family,comment=@comment where rowid=@id";
            SQLiteCommand command = new SQLiteCommand(sql, m_dbConnection);
            command.Parameters.Add(new SQLiteParameter("@code_meli", _d.code_meli));
            command.Parameters.Add(new SQLiteParameter("@fname", _d.f_name));
            command.Parameters.Add(new SQLiteParameter("@family", _d.f_family));
            command.Parameters.Add(new SQLiteParameter("@comment", _d.comment));
            command.Parameters.Add(new SQLiteParameter("@id", _d.id));
            command.ExecuteNonQuery();
        }
        /// <summary>
        /// Matches by code, since rows from a server search carry the service's ids. Image files
        /// stay on disk.
        /// </summary>
        public void deletePatient(Patient _d)
        {
            // The address rows are removed first, because their subquery finds the patient's rowid
            // through the patient row that the next statement deletes.
            string sql = @"delete from patient_address where id_patient in (select rowid from patient where code=@code);
                            delete from patient where code=@code;";
            SQLiteCommand command = new SQLiteCommand(sql, m_dbConnection);
            command.Parameters.Add(new SQLiteParameter("@code", _d.code));
            command.ExecuteNonQuery();
        }
        /// <summary>
        /// Returns one row per patient that has at least one image row; the inner join leaves out
        /// patients with none. s picks the filter, and top is pasted after ORDER BY as raw SQL, for
        /// example "limit 50".
        /// </summary>
        public List<Patient> search_patient(string s, string top)
        {
            List<Patient> list = new List<Patient>();
            string where = "";
            // Later checks win. A 10-digit number matches code_meli exactly, any text with "-"
            // matches code exactly, and other text is a name search. An empty s adds no filter.
            if (!string.IsNullOrEmpty(s))
            {
                where = "where (a.f_name || ' ' || a.f_family) Like '%'||@str||'%'";
                if (s.Length == 10)
                {
                    long i;

                    if (long.TryParse(s, out i))
                    {
                        where = "where code_meli=@str";
                    }
                }
                if (s.Contains("-"))
                {
                    where = "where code=@str";
                }
            }
            // max(date) and max(time) are each taken on their own over the patient's image rows.
            // Rows are ordered newest patient first by rowid.
            string sql = string.Format(@" select  code_meli , code , f_name ,f_family  ,addrtess_report,max(date),max(time),comment,a.rowid from  patient a
join patient_address b on a.rowid=b.id_patient
{1}
group by code_meli , code , f_name ,f_family  ,addrtess_report
order by a.rowid DESC {0} "
                , top, where);
            SQLiteCommand command = new SQLiteCommand(sql, m_dbConnection);
            // Spaces become wildcards, so "ali reza" searches '%ali%reza%' and matches first and
            // family names across the joining space.
            command.Parameters.Add(new SQLiteParameter("@str", s.Replace(' ', '%')));
            using (SQLiteDataReader rdr = command.ExecuteReader())
            {
                while (rdr.Read())
                {
                    list.Add(new Patient()
                    {
                        id = rdr.GetInt32(8),
                        f_name = rdr.GetString(2),
                        f_family = rdr.GetString(3),
                        code = rdr.GetString(1),
                        code_meli = rdr.GetString(0),
                        date = rdr.GetString(5),
                        time = rdr.GetString(6),
                        is_have_report = !string.IsNullOrEmpty(rdr.GetString(4)),
                        comment = rdr.GetString(7),
                        addrtess_report = rdr.GetString(4)
                    });
                }
            }
            return list;
        }
        /// <summary>
        /// Runs the same query on the same local tables as search_patient. The only difference is
        /// that code_meli is left unset on the results.
        /// </summary>
        public List<Patient> search_patient_From_server(string s, string top)
        {
            List<Patient> list = new List<Patient>();
            string where = "";
            if (!string.IsNullOrEmpty(s))
            {
                where = "where (a.f_name || ' ' || a.f_family) Like '%'||@str||'%'";
                if (s.Length == 10)
                {
                    long i;

                    if (long.TryParse(s, out i))
                    {
                        where = "where code_meli=@str";
                    }
                }
                if (s.Contains("-"))
                {
                    where = "where code=@str";
                }
            }
            string sql = string.Format(@" select  code_meli , code , f_name ,f_family  ,addrtess_report,max(date),max(time),comment,a.rowid from  patient a
join patient_address b on a.rowid=b.id_patient
{1}
group by code_meli , code , f_name ,f_family  ,addrtess_report
order by a.rowid DESC {0} "
                , top, where);
            SQLiteCommand command = new SQLiteCommand(sql, m_dbConnection);
            command.Parameters.Add(new SQLiteParameter("@str", s.Replace(' ', '%')));
            using (SQLiteDataReader rdr = command.ExecuteReader())
            {
                while (rdr.Read())
                {
                    list.Add(new Patient()
                    {
                        id = rdr.GetInt32(8),
                        f_name = rdr.GetString(2),
                        f_family = rdr.GetString(3),
                        code = rdr.GetString(1),
                        date = rdr.GetString(5),
                        time = rdr.GetString(6),
                        is_have_report = !string.IsNullOrEmpty(rdr.GetString(4)),
                        comment = rdr.GetString(7),
                        addrtess_report = rdr.GetString(4)
                    });
                }
            }
            return list;
        }
        /// <summary>
        /// True as soon as one patient row has this code.
        /// </summary>
        public bool isExistPatientForReport(Patient p)
        {
            string sql = @" select 1 from patient where code=@code";
            SQLiteCommand command = new SQLiteCommand(sql, m_dbConnection);
            command.Parameters.Add(new SQLiteParameter("@code", p.code));
            using (SQLiteDataReader rdr = command.ExecuteReader())
            {
                while (rdr.Read())
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Returns the image rows of patient id, in insert order by rowid. When codemeli is exactly
        /// 10 characters long, it also returns rows of every other patient with that code_meli who
        /// has an image row. For example, two patient rows that share one code_meli give the images
        /// of both.
        /// </summary>
        public List<images> load_images(long id, string codemeli)
        {
            List<images> list = new List<images>();
            string sql = @" select address,date,time from patient_address where id_patient=@id
or (id_patient in (select b.rowid from patient_address a join patient b on a.id_patient=b.rowid where b.code_meli=@codemeli and length(@codemeli)=10 ))
order by rowid


 
";
            SQLiteCommand command = new SQLiteCommand(sql, m_dbConnection);
            command.Parameters.Add(new SQLiteParameter("@id", id));
            command.Parameters.Add(new SQLiteParameter("@codemeli", codemeli));
            using (SQLiteDataReader rdr = command.ExecuteReader())
            {
                while (rdr.Read())
                {
                    list.Add(new images()
                    {
                        address = rdr.GetString(0),
                        date = rdr.GetString(1),
                        time = rdr.GetString(2)
                    });
                }
            }
            return list;
        }
    }
}
