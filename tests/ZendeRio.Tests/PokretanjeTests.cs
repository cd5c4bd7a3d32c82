/*
 * Startup-level tests cover the password cipher round trip, the on-screen keyboard, the status
 * labels, the sound and message box, and a full run of the program's entry point that leaves
 * through the login form's cancel button.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Windows.Forms;
using Xunit;

namespace ZendeRio.Tests
{
    [Collection("ZendeRio")]
    public class PokretanjeTests
    {
        [Fact]
        public void StringCipherVracaTekstSamoIstomLozinkom()
        {
            var sifrat = StringCipher.Encrypt("lozinka baze", "tajna");
            Assert.NotEqual("lozinka baze", sifrat);
            Assert.Equal("lozinka baze", StringCipher.Decrypt(sifrat, "tajna"));
            // A wrong password may either throw CryptographicException, which is mapped to null
            // here, or yield other text; either way it must not return the plain text.
            string krivo;
            try { krivo = StringCipher.Decrypt(sifrat, "kriva"); }
            catch (CryptographicException) { krivo = null; }
            Assert.NotEqual("lozinka baze", krivo);
            // Text that is not valid cipher text must fail with FormatException rather than
            // decrypt.
            Assert.Throws<FormatException>(() => StringCipher.Decrypt("ENCRYPTED_ACCOUNT_PLACEHOLDER", "tajna"));
        }

        [Fact]
        public void TipkovnicaSeOtvaraIZatvara()
        {
            OnScreenKeyboard.Show();
            try { Assert.True(OnScreenKeyboard.IsOpen()); }
            finally { OnScreenKeyboard.Close(); }
            Assert.False(OnScreenKeyboard.IsOpen());
        }

        [Fact]
        public void StatusPokazujeWiFiServerIBateriju()
        {
            Ui.Run(d =>
            {
                using (var status = new Status())
                {
                    Assert.StartsWith("WiFi: ", Ui.Polje<Label>(status, "lblWiFi").Text);
                    Assert.Equal("Server 127.0.0.2: dostupan", Ui.Polje<Label>(status, "lblServer").Text);
                    Assert.StartsWith("Baterija: ", Ui.Polje<Label>(status, "lblBaterija").Text);
                }
            });
        }

        [Fact]
        public void PorukaSviraZvukIZatvaraSe()
        {
            var sat = Stopwatch.StartNew();
            Svirac.startaj(Properties.Resources.tada);
            // Playing the resource must return within ten seconds rather than blocking the test.
            Assert.True(sat.Elapsed < TimeSpan.FromSeconds(10));
            Ui.Run(d =>
            {
                MSG.ShowDialog("Probna poruka", Properties.Resources.beep, System.Drawing.Color.Blue, Properties.Resources.Information64, "Informacija");
                Assert.Equal("Informacija | Probna poruka", d.Zadnja);
            });
        }

        [Fact]
        public void ProgramSePokreceIIzlaziKrozPWR()
        {
            Ui.Run(d =>
            {
                // The entry point runs its own message loop, so the cancel click is scheduled on a
                // timer that fires inside that loop; the handler calls Stop first so it runs only
                // once.
                var otvori = new Timer { Interval = 200 };
                otvori.Tick += delegate
                {
                    otvori.Stop();
                    var prijava = Application.OpenForms.OfType<Prijava>().Single();
                    Ui.Polje<Button>(prijava, "btnOtkaziPrijavu").PerformClick();
                };
                otvori.Start();
                typeof(Prijava).Assembly.EntryPoint.Invoke(null, null);
                Assert.Empty(Application.OpenForms);
                Assert.Equal(1L, Convert.ToInt64(Baza.Lokalno("SELECT COUNT(*) FROM sys.servers WHERE data_source = '127.0.0.2'")));
            }, "Iziđi iz programa");
        }
    }
}
