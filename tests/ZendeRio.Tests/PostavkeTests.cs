/*
 * Saves the configuration form into the config file inside a separate AppDomain and checks the
 * lines written: four plain settings, an encrypted password that decrypts back, and the tablet and
 * row-count settings. The original file contents are read first and written back in finally, after
 * the domain is unloaded, so later tests see the original configuration.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace ZendeRio.Tests
{
    [Collection("ZendeRio")]
    public class PostavkeTests
    {
        /// <summary>
        /// Spremanje završava s Application.Restart(), koji bi ponovo pokrenuo proces testova; zato se radi u zasebnoj
        /// AppDomain, u kojoj mono Restart odbija (nema ulaznog programa) nakon što su postavke već zapisane.
        /// </summary>
        static void Spremi()
        {
            // Any failure is kept as text and stored with SetData, so the calling domain reads it
            // with GetData instead of an exception crossing the domain boundary.
            string greska = null;
            var nit = new Thread(() =>
            {
                try
                {
                    Ui.Run(d =>
                    {
                        var k = new Konfiguracija();
                        // iza provjere administratorske lozinke: polja kako ih popunjava tbPass_KeyDown
                        Ui.Polje<GroupBox>(k, "gbKonfiguracija").Enabled = true;
                        Ui.Polje<TextBox>(k, "tbRemoteServer").Text = Prijava.RServer;
                        Ui.Polje<TextBox>(k, "tbLocalServer").Text = Prijava.LServer;
                        Ui.Polje<TextBox>(k, "tbBaza").Text = Prijava.RBaza;
                        Ui.Polje<TextBox>(k, "tbSQLUser").Text = Prijava.DBUSR;
                        Ui.Polje<TextBox>(k, "tbSQLPass").Text = StringCipher.Decrypt(Prijava.DBP, Prijava.CryptPass);
                        Ui.Polje<CheckBox>(k, "chbTablet").Checked = true;
                        Ui.Polje<NumericUpDown>(k, "nudRedova").Value = 12;
                        try { Ui.Klik(k, "btnSpremiKonfiguraciju_Click"); }
                        catch (TargetInvocationException e) when (e.InnerException is NotSupportedException) { }
                        Assert.Contains("Podaci su uspješno snimljeni u datoteku", string.Join(" / ", d.Poruke));
                    }, "Da, želim.");
                }
                catch (Exception e) { greska = e.ToString(); }
            });
            // Windows Forms needs a single-threaded apartment, so the form runs on its own STA
            // thread and the domain callback waits for it with Join.
            nit.SetApartmentState(ApartmentState.STA);
            nit.Start();
            nit.Join();
            AppDomain.CurrentDomain.SetData("greska", greska);
        }

        [Fact]
        public void SpremanjePostavkiUDatoteku()
        {
            var datoteka = Prijava.ConfigFile;
            var prije = File.ReadAllLines(datoteka);
            var domena = AppDomain.CreateDomain("postavke", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domena.DoCallBack(Spremi);
                Assert.Null(domena.GetData("greska"));
                var redovi = File.ReadAllLines(datoteka);
                Assert.Equal(new[] { "SERVER/127.0.0.2", "LOKALNI/127.0.0.2", "BAZA/ERP", "KORISNIK/zenderio" }, redovi.Take(4));
                Assert.StartsWith("PASS/", redovi[4]);
                // The password line must differ from the previous file's line, yet still decrypt
                // to zenderio.
                Assert.NotEqual(prije[4], redovi[4]);
                Assert.Equal("zenderio", StringCipher.Decrypt(redovi[4].Substring(5), Prijava.CryptPass));
                Assert.Equal(new[] { "TAB/1", "RED/12" }, redovi.Skip(5));
            }
            finally
            {
                AppDomain.Unload(domena);
                File.WriteAllLines(datoteka, prije);
            }
        }
    }
}
