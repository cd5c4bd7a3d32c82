using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZendeRio.Tests
{
    /// <summary>
    /// Okolina testova: postavke programa (configOvSkl.ini u $HOME, koji test.sh postavlja na privremenu mapu)
    /// i zamjena za SQL Server sa svježom mapom podataka na 127.0.0.2.
    /// </summary>
    public class Okolina : IDisposable
    {
        public static string Korijen;
        readonly Process server;
        readonly string podaci;

        public Okolina()
        {
            // Climbs from the test binary folder until an ancestor holds sql/BAZA.sql. If none
            // does, GetDirectoryName eventually returns null and Path.Combine throws, so the
            // fixture fails.
            Korijen = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(Korijen, "sql", "BAZA.sql"))) Korijen = Path.GetDirectoryName(Korijen);
            var postavke = File.ReadAllLines(Path.Combine(Korijen, "src", "configOvSkl.ini")).Select(l => l.Replace("127.0.0.1", "127.0.0.2"));
            // The program reads its settings from the Personal folder, which the class summary
            // says is $HOME. Each fixture overwrites the file there.
            File.WriteAllLines(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\configOvSkl.ini", postavke);
            // A new folder for every fixture, so the server rebuilds its databases from the
            // scripts in sql instead of reusing old state.
            podaci = Path.Combine(Path.GetTempPath(), "zenderio-sql-" + Guid.NewGuid().ToString("N"));
            // Runs the server from its Debug build output, so that project has to be built before
            // the tests run.
            server = Process.Start(new ProcessStartInfo("dotnet",
                $"\"{Path.Combine(Korijen, "stubs", "SqlServer", "bin", "Debug", "net10.0", "SqlServer.dll")}\" --address 127.0.0.2 --data \"{podaci}\" --scripts \"{Path.Combine(Korijen, "sql")}\"")
            { UseShellExecute = false });
            // Polls port 1433 every 100 ms. The exception filter stops matching at i = 300, about
            // 30 seconds, and the 301st failure then fails the fixture.
            for (int i = 0; ; i++)
            {
                try { using (new TcpClient("127.0.0.2", 1433)) break; }
                catch (SocketException) when (i < 300) { Thread.Sleep(100); }
            }
        }

        public void Dispose()
        {
            // Kill and wait before deleting, so the server no longer has files in the data folder
            // open.
            server.Kill();
            server.WaitForExit();
            Directory.Delete(podaci, true);
        }
    }

    /// <summary>
    /// This name must match [Collection("ZendeRio")] on each test class. All of them then share one
    /// Okolina, and because parallelization is off they run one after another.
    /// </summary>
    [CollectionDefinition("ZendeRio")]
    public class ZendeRioKolekcija : ICollectionFixture<Okolina> { }

    /// <summary>
    /// Pokreće tijela testova u jednoj STA niti s WinForms porukama, kao program (mono veže dio WinFormsa za prvu nit prozora).
    /// </summary>
    public static class Ui
    {
        /// <summary>
        /// Test bodies are queued here and run in order by the single UI thread.
        /// </summary>
        static readonly System.Collections.Concurrent.BlockingCollection<Action> poslovi = new System.Collections.Concurrent.BlockingCollection<Action>();

        static Ui()
        {
            // One thread serves the whole run, so every form of every test is created on the same
            // thread.
            var nit = new Thread(() =>
            {
                // kao Application.Run u programu: rezultati pozadinskih poslova vraćaju se u nit prozora
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                foreach (var posao in poslovi.GetConsumingEnumerable()) posao();
            }) { IsBackground = true };
            nit.SetApartmentState(ApartmentState.STA);
            nit.Start();
        }

        /// <summary>
        /// The strings in odgovori answer modal dialogs in the order they appear.
        /// </summary>
        public static void Run(Action<Dijalozi> tijelo, params string[] odgovori)
        {
            Exception greska = null;
            var gotovo = new ManualResetEventSlim();
            poslovi.Add(() =>
            {
                using (var d = new Dijalozi(odgovori))
                {
                    // The exception is caught on the UI thread and rethrown below with its
                    // original stack trace.
                    try { tijelo(d); }
                    catch (Exception e) { greska = e; }
                }
                // Forms left open are disposed so the next test starts with an empty OpenForms.
                // ToList is needed because disposing changes that collection.
                foreach (var f in Application.OpenForms.Cast<Form>().ToList()) f.Dispose();
                gotovo.Set();
            });
            // After a timeout the body may still hold the UI thread, and later Run calls wait
            // behind it.
            if (!gotovo.Wait(120000)) throw new TimeoutException("Test nije završio za 2 minute.");
            if (greska != null) ExceptionDispatchInfo.Capture(greska).Throw();
        }

        /// <summary>
        /// Pumps messages while waiting, so dialog timers and posted continuations keep running. It
        /// must be called on the UI thread.
        /// </summary>
        public static void Cekaj(Func<bool> uvjet)
        {
            var kraj = DateTime.Now.AddSeconds(60);
            while (!uvjet())
            {
                if (DateTime.Now > kraj) throw new TimeoutException("Uvjet nije ispunjen za 60 sekundi. " + Dijalozi.Zadnji?.Poruke.Count + " poruka: " + string.Join(" / ", Dijalozi.Zadnji?.Poruke ?? new List<string>()) + ". Prozori: " + string.Join(", ", Application.OpenForms.Cast<Form>().Select(f => f.Name + "/" + f.Text)));
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Finds fields of any visibility. If the name is wrong, GetField returns null and GetValue
        /// throws NullReferenceException.
        /// </summary>
        public static T Polje<T>(object o, string ime) =>
            (T)o.GetType().GetField(ime, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);

        public static object Pozovi(object o, string ime, params object[] argumenti) =>
            o.GetType().GetMethod(ime, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(o, argumenti);

        /// <summary>
        /// Calls an event handler directly with a null sender, without the button.
        /// </summary>
        public static void Klik(object forma, string ime) => Pozovi(forma, ime, null, EventArgs.Empty);

        public static void Tipka(object forma, string ime, Keys tipka) => Pozovi(forma, ime, null, new KeyEventArgs(tipka));
    }

    /// <summary>
    /// Odgovara na modalne prozore (MSG, Prompt, PromptDel, fltPretraga, PWR) iz WinForms timera i bilježi njihove tekstove.
    /// MSG se zatvara; ostalima se pritišće gumb sa sljedećim tekstom iz reda odgovora ("trazi:X" upisuje X u pretragu).
    /// </summary>
    public class Dijalozi : IDisposable
    {
        public readonly List<string> Poruke = new List<string>();
        readonly Queue<object> odgovori;
        readonly HashSet<Form> vidjeni = new HashSet<Form>();
        /// <summary>
        /// A WinForms timer, so Tick runs on the UI thread that owns the dialogs.
        /// </summary>
        readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };

        /// <summary>
        /// Static so that Cekaj can report the messages of the test that is currently running.
        /// </summary>
        public static Dijalozi Zadnji;

        public Dijalozi(IEnumerable<string> odgovori)
        {
            Zadnji = this;
            this.odgovori = new Queue<object>(odgovori);
            timer.Tick += delegate
            {
                // odgovara samo najgornjem modalnom prozoru, kao korisnik
                var f = Application.OpenForms.Cast<Form>().LastOrDefault(x => x.Modal && x.Visible);
                // vidjeni keeps a dialog from being answered again on every tick.
                if (f != null && !vidjeni.Contains(f)) Odgovori(f);
            };
            timer.Start();
        }

        public void Dodaj(params object[] novi) { foreach (var o in novi) odgovori.Enqueue(o); }

        public string Zadnja => Poruke.LastOrDefault() ?? "";

        /// <summary>
        /// Depth-first, with each parent before its children. Text order in Poruke follows this
        /// order.
        /// </summary>
        static IEnumerable<Control> Sve(Control c) => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(Sve(x)));

        void Odgovori(Form f)
        {
            vidjeni.Add(f);
            var kontrole = Sve(f).ToList();
            var gumbi = kontrole.OfType<Button>().ToList();
            // Joins label and textbox texts with " | ", for example "Informacija | Probna poruka".
            // Ocekuj compares against this string.
            Poruke.Add(string.Join(" | ", kontrole.Where(c => c is Label || c is TextBox).Select(c => c.Text).Where(t => t != "")));
            var zatvori = gumbi.FirstOrDefault(b => b.Text == "Zatvori poruku");
            // Message boxes are recognised by this button and closed without taking an answer from
            // the queue.
            if (zatvori != null) { Kasnije(() => zatvori.PerformClick()); return; }
            // With no answers left the dialog is just closed.
            if (odgovori.Count == 0) { f.Close(); return; }
            var sljedeci = odgovori.Dequeue();
            if (sljedeci is Action<Form> rad) { Kasnije(() => rad(f)); return; }
            // A queued item that is neither Action<Form> nor string throws InvalidCastException
            // here.
            var odgovor = (string)sljedeci;
            if (odgovor.StartsWith("trazi:"))
            {
                // The 6 characters of "trazi:" are skipped. "trazi:" alone types an empty search.
                kontrole.OfType<TextBox>().First().Text = odgovor.Substring(6);
                Kasnije(() =>
                {
                    gumbi.First().PerformClick();
                    // If the search form stays open, for example after an empty search is refused,
                    // the next tick answers it again with the next queued item.
                    if (!f.IsDisposed && f.Visible) vidjeni.Remove(f);
                });
                return;
            }
            // If no button has this text, First throws inside the timer callback.
            Kasnije(() => gumbi.First(b => b.Text == odgovor).PerformClick());
        }

        /// <summary>
        /// Pritisak gumba ili rad u prozoru ide iz vlastitog jednokratnog timera: monov timer ne okida ponovo dok mu traje Tick,
        /// pa bi poruka koju pritisak otvori ostala bez odgovora.
        /// </summary>
        static void Kasnije(Action posao)
        {
            var t = new System.Windows.Forms.Timer { Interval = 10 };
            // Stopped and disposed before posao runs, so a modal loop started by posao cannot fire
            // this timer again.
            t.Tick += delegate { t.Stop(); t.Dispose(); posao(); };
            t.Start();
        }

        public void Dispose()
        {
            // Stopping the timer keeps it from answering the next test's dialogs.
            timer.Stop();
            timer.Dispose();
        }
    }

    public static class Provjera
    {
        /// <summary>Zadnji prikazani prozor s porukom počinje zadanim tekstom (zaglavlje | poruka).</summary>
        public static void Ocekuj(this Dijalozi d, string pocetak)
        {
            // A prefix match, so just the header or "header | message" both work.
            if (!d.Zadnja.StartsWith(pocetak)) throw new Xunit.Sdk.XunitException($"Očekivana poruka '{pocetak}', a zadnja je '{d.Zadnja}'.");
        }
    }

    /// <summary>Kvarovi okoline kakve korisnik zatekne: nedostupna lokalna baza, glavni server čije se ime ne razrješava.</summary>
    public static class Kvar
    {
        /// <summary>Veza prozora na lokalnu bazu vodi na adresu na kojoj nitko ne sluša.</summary>
        public static void BezLokalneBaze(Form f) =>
            Ui.Polje<SqlConnection>(f, "konl").ConnectionString = Prijava.konlText.Replace("127.0.0.2", "127.0.0.3").Replace("timeout=10", "timeout=1");

        /// <summary>Rad dok se ime glavnog servera ne može razriješiti (oznaka dulja od 63 znaka odbija se bez upita DNS-u).</summary>
        public static void BezGlavnogServera(Action rad)
        {
            var stari = Prijava.RServer;
            // A 64-character label is over the 63-character limit, and .invalid is a reserved
            // top-level domain.
            Prijava.RServer = new string('x', 64) + ".invalid";
            try { rad(); }
            finally { Prijava.RServer = stari; }
        }
    }

    /// <summary>Upiti za provjeru stanja baza kroz isti SQL Server kao i program.</summary>
    public static class Baza
    {
        public static object Lokalno(string sql) => Skalar(Prijava.konlText, sql);
        public static object Glavno(string sql) => Skalar(Prijava.konrText, sql);

        static object Skalar(string konekcija, string sql)
        {
            using (var kon = new SqlConnection(konekcija))
            {
                kon.Open();
                // Each call opens its own connection. ExecuteScalar returns the first column of
                // the first row, or null when there are no rows.
                return new SqlCommand(sql, kon).ExecuteScalar();
            }
        }
    }
}
