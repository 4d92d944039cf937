using System.Collections.Generic;
using System.IO;
using System.Linq;
using wpfDoctorApp;
using wpfDoctorApp.svcmaster;
using Xunit;

// Global.Instance keeps one connection to db.sqlite in the working directory for the whole
// process, so every test shares the database made here once, as MainWindow_Loaded makes it.
public class FirstStart
{
    public int time_period, users;
    public string address_default, report_date_last;

    /// <summary>
    /// Later tests change these settings, and xUnit does not fix test order. The first-start values
    /// are therefore captured here, once, before any test runs.
    /// </summary>
    public FirstStart()
    {
        // The old file must go before Global.Instance is first touched, so the database is built
        // fresh. File.Delete does not throw when the file is missing.
        File.Delete("db.sqlite");
        Global.Instance.CreateDefaultDb();
        Global.Instance.getUsers();
        Global.Instance.read_setting();
        time_period = Global.Instance.time_period;
        address_default = Global.Instance.address_default;
        report_date_last = Global.Instance.report_date_last;
        users = Global.Instance.lstusers.Count;
    }
}

public class GlobalTests : IClassFixture<FirstStart>
{
    readonly FirstStart first;
    /// <summary>
    /// This is the same singleton and connection in every test. Each test therefore uses its own
    /// patient and doctor codes so they do not collide.
    /// </summary>
    Global g = Global.Instance;

    public GlobalTests(FirstStart first)
    {
        this.first = first;
    }

    Patient patient(string code, string code_meli, string f_name, string f_family, string doctor_code = "")
    {
        return new Patient { code = code, code_meli = code_meli, f_name = f_name, f_family = f_family, doctor_code = doctor_code };
    }

    long rowid(string code)
    {
        // Single throws unless exactly one patient has this code.
        return g.search_patient(code, "").Single().id;
    }

    [Fact]
    public void First_start_seeds_the_settings()
    {
        Assert.Equal(10, first.time_period);
        Assert.Equal("", first.address_default);
        Assert.Equal("2020-01-01 00:00:00", first.report_date_last);
        Assert.Equal(0, first.users);
    }

    [Fact]
    public void Settings_saved_are_read_back()
    {
        g.register_setting("15", "/tmp/storage");
        g.read_setting();
        Assert.Equal(15, g.time_period);
        Assert.Equal("/tmp/storage", g.address_default);
    }

    [Fact]
    public void Doctor_added_once_then_edited_by_code()
    {
        g.getUsers();
        Assert.Equal("", g.registerDoctor(new users { id = 0, code = "D-add", pass = "p1", name = "n1" }));
        g.getUsers();
        // A doctor registered with id 0 is stored with id 560129, as this assertion expects.
        Assert.Equal(560129, g.lstusers.Single(m => m.code == "D-add").id);
        Assert.Equal("کد نظام پزشکی تکراری است.", g.registerDoctor(new users { id = 0, code = "D-add", pass = "p", name = "n" }));

        // A non-zero id takes the edit path. The same code must not be reported as a duplicate
        // here.
        Assert.Equal("", g.registerDoctor(new users { id = 560129, code = "D-add", pass = "p2", name = "n2" }));
        g.getUsers();
        users d = g.lstusers.Single(m => m.code == "D-add");
        Assert.Equal("p2", d.pass);
        Assert.Equal("n2", d.name);
    }

    [Fact]
    public void Doctor_deleted_leaves_the_others()
    {
        g.getUsers();
        g.registerDoctor(new users { id = 0, code = "D-del", pass = "p", name = "n" });
        g.registerDoctor(new users { id = 0, code = "D-keep", pass = "p", name = "n" });
        g.deleteDoctor(new users { code = "D-del" });
        g.getUsers();
        Assert.DoesNotContain(g.lstusers, m => m.code == "D-del");
        Assert.Contains(g.lstusers, m => m.code == "D-keep");
    }

    [Fact]
    public void Sync_stores_each_image_once_and_advances_the_doctor()
    {
        g.getUsers();
        g.registerDoctor(new users { id = 0, code = "D-sync", pass = "p", name = "n" });
        Patient p = patient("S-1", "1111111111", "sync", "image", "D-sync");
        g.addPatientTodb(p, 700001, "/s/700001.jpg", false, "2026-12-01", "09:00:00");
        // Same image id twice: the second call must not add a second image.
        g.addPatientTodb(p, 700001, "/s/700001.jpg", false, "2026-12-01", "09:00:00");
        g.addPatientTodb(p, 700002, "/s/700002.jpg", false, "2026-12-02", "10:00:00");

        Patient found = g.search_patient("S-1", "").Single();
        Assert.Equal("2026-12-02", found.date);
        Assert.Equal(new[] { "/s/700001.jpg", "/s/700002.jpg" }, g.load_images(found.id, "").Select(m => m.address));
        g.getUsers();
        // Each synced image moves the doctor's id on to that image's id.
        Assert.Equal(700002, g.lstusers.Single(m => m.code == "D-sync").id);

        // The patient screen's fetch passes isnew, which leaves the doctor's last id alone.
        g.addPatientTodb(p, 700003, "/s/700003.jpg", false, "2026-12-03", "11:00:00", true);
        g.getUsers();
        Assert.Equal(700002, g.lstusers.Single(m => m.code == "D-sync").id);
        Assert.Equal(3, g.load_images(found.id, "").Count);
    }

    [Fact]
    public void Sync_stores_a_report_for_a_known_patient()
    {
        g.addPatientTodb(patient("R-1", "2222222222", "report", "patient"), 700101, "/r/700101.jpg", false, "2026-12-01", "09:00:00");
        // A report is only stored for a patient already in the database.
        Assert.True(g.isExistPatientForReport(new Patient { code = "R-1" }));
        Assert.False(g.isExistPatientForReport(new Patient { code = "R-unknown" }));

        // A report has id 0. Its date carries the time, and its time is empty. That date becomes
        // report_date_last.
        g.addPatientTodb(new Patient { code = "R-1" }, 0, "/r/Report_R-1.jpg", true, "2026-12-04 08:30:00", "");
        Patient found = g.search_patient("R-1", "").Single();
        Assert.Equal("/r/Report_R-1.jpg", found.addrtess_report);
        Assert.True(found.is_have_report);
        g.read_setting();
        Assert.Equal("2026-12-04 08:30:00", g.report_date_last);
    }

    [Fact]
    public void Local_search_rules()
    {
        g.addPatientTodb(patient("Q-1", "3333333333", "ali reza", "karimi"), 700201, "/q/1.jpg", false, "2026-12-01", "09:00:00");
        g.addPatientTodb(patient("Q-2", "4444444444", "sara", "karimi"), 700202, "/q/2.jpg", false, "2026-12-01", "09:00:00");

        // 10 digits: the national code, which the row carries on to the patient screen.
        Patient byMeli = g.search_patient("3333333333", "").Single();
        Assert.Equal("Q-1", byMeli.code);
        Assert.Equal("3333333333", byMeli.code_meli);
        // With "-": the code.
        Assert.Equal("sara", g.search_patient("Q-2", "").Single().f_name);
        // Other text: name and family, spaces as wildcards.
        Assert.Equal("Q-1", g.search_patient("ali kar", "").Single().code);
        Assert.Equal(2, g.search_patient("karimi", "").Count);
        // Ten characters that are not all digits are a name.
        Assert.Empty(g.search_patient("3333333x33", ""));
        // Empty: every patient, newest first, cut by the limit clause.
        Assert.True(g.search_patient("", "").Count >= 2);
        // The second argument is raw clause text such as "limit 1". Empty means no limit.
        Assert.Equal("Q-2", g.search_patient("", "limit 1").Single().code);
    }

    [Fact]
    public void Patient_images_by_rowid_and_by_national_code()
    {
        g.addPatientTodb(patient("I-1", "5555555555", "img", "one"), 700301, "/i/1.jpg", false, "2026-12-01", "09:00:00");
        g.addPatientTodb(patient("I-2", "5555555555", "img", "two"), 700302, "/i/2.jpg", false, "2026-12-02", "09:00:00");

        Assert.Equal(new[] { "/i/1.jpg" }, g.load_images(rowid("I-1"), "").Select(m => m.address));
        Assert.Equal(new[] { "/i/1.jpg", "/i/2.jpg" }, g.load_images(rowid("I-1"), "5555555555").Select(m => m.address));
        // Nine digits are not a national code, so only the patient's own image comes back.
        Assert.Single(g.load_images(rowid("I-1"), "555555555"));
    }

    [Fact]
    public void Patient_saved_is_found_again()
    {
        g.addPatientTodb(patient("U-1", "6666666666", "old", "name"), 700401, "/u/1.jpg", false, "2026-12-01", "09:00:00");
        Patient p = g.search_patient("U-1", "").Single();
        p.f_name = "new";
        p.f_family = "family";
        p.code_meli = "7777777777";
        p.comment = "checked";
        g.updatePatientTodb(p);

        Patient found = g.search_patient("7777777777", "").Single();
        Assert.Equal("U-1", found.code);
        Assert.Equal("new", found.f_name);
        Assert.Equal("family", found.f_family);
        Assert.Equal("checked", found.comment);
    }

    [Fact]
    public void Patient_deleted_by_code_with_its_images()
    {
        g.addPatientTodb(patient("X-1", "8888888888", "gone", "patient"), 700501, "/x/1.jpg", false, "2026-12-01", "09:00:00");
        g.addPatientTodb(patient("X-2", "9999999999", "kept", "patient"), 700502, "/x/2.jpg", false, "2026-12-01", "09:00:00");
        // The rowid is read before the delete, while the search can still find the patient.
        long id = rowid("X-1");

        // A server search's row carries the service's id, so the code is what counts.
        g.deletePatient(new Patient { id = 560130, code = "X-1" });
        Assert.Empty(g.search_patient("X-1", ""));
        Assert.Empty(g.load_images(id, ""));
        Assert.Single(g.search_patient("X-2", ""));
    }
}
