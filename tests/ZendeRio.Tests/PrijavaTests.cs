/*
 * Exercises the login form. The helpers either type an operator name and press Enter through the
 * preview-key handler, or type a password and click the login button. The tests cover a first
 * login that stores the typed password, the rejection of unknown operators and of wrong or empty
 * passwords, and that creating the form twice links the main server only once.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ZendeRio.Tests
{
    [Collection("ZendeRio")]
    public class PrijavaTests
    {
        static void Operater(Prijava p, string ime)
        {
            Ui.Polje<TextBox>(p, "txtOperater").Text = ime;
            Ui.Pozovi(p, "txtOperater_PreviewKeyDown", null, new PreviewKeyDownEventArgs(Keys.Enter));
        }

        static void Lozinka(Prijava p, string lozinka)
        {
            Ui.Polje<TextBox>(p, "txtLozinka").Text = lozinka;
            Ui.Klik(p, "btnPrijava_Click");
        }

        [Fact]
        public void PrvaPrijavaSpremaLozinkuIOtvaraPopisDokumenata()
        {
            Baza.Lokalno("INSERT INTO Operateri (Ime) VALUES ('PERO')");
            Ui.Run(d =>
            {
                var p = new Prijava();
                p.Show();
                Operater(p, "pero");
                // The typed operator name is normalised to upper case.
                Assert.Equal("PERO", Ui.Polje<TextBox>(p, "txtOperater").Text);
                Lozinka(p, "tajna");
                // An operator without a password gets the typed one saved into the Email column
                // after a notice and confirmation; a second identical login then opens the
                // documents list and hides the login form.
                Assert.Contains("Korisnik trenutno nema lozinku!", d.Poruke[0]);
                Assert.Contains("Uspješno dodana lozinka za Operatera PERO!", d.Zadnja);
                Assert.Equal("tajna", Baza.Lokalno("SELECT Email FROM Operateri WHERE Ime = 'PERO'"));
                Lozinka(p, "tajna");
                Assert.Single(Application.OpenForms.OfType<Dokumenti>());
                Assert.False(p.Visible);
            }, "Da, želim.");
        }

        [Fact]
        public void PrijavaOdbijaNepoznatogOperateraKrivuIPraznuLozinku()
        {
            Baza.Lokalno("INSERT INTO Operateri (Ime, Email) VALUES ('IVA', 'ivina')");
            Ui.Run(d =>
            {
                var p = new Prijava();
                p.Show();
                Operater(p, "NITKO");
                Assert.Equal("Upozorenje! | Operater NITKO ne postoji!", d.Zadnja);
                // An unknown operator name is cleared from the box.
                Assert.Equal("", Ui.Polje<TextBox>(p, "txtOperater").Text);
                Operater(p, "IVA");
                Lozinka(p, "kriva");
                Assert.Equal("Stop! | Lozinka nije ispravna!", d.Zadnja);
                Lozinka(p, "");
                Assert.Equal("Upozorenje! | Lozinka ne smije biti prazna!", d.Zadnja);
                Assert.Empty(Application.OpenForms.OfType<Dokumenti>());
            });
        }

        [Fact]
        public void PonovnoPokretanjeNeDodajeGlavniServerDvaput()
        {
            Ui.Run(d =>
            {
                for (int i = 0; i < 2; i++)
                    using (var p = new Prijava()) { p.Show(); }
                // After two forms have been shown, exactly one linked server with that address
                // exists and no message was raised.
                Assert.Equal(1L, Convert.ToInt64(Baza.Lokalno("SELECT COUNT(*) FROM sys.servers WHERE data_source = '127.0.0.2' AND is_linked = 1")));
                Assert.Empty(d.Poruke);
            });
        }
    }
}
