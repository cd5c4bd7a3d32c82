/*
 * Builds delivery documents on the main database and drives the transfer form that issues their
 * items. NoviDokument writes a header and its items, Ucitana loads the document through the
 * documents list, and Otvori selects it and runs a test body inside the modal form it opens.
 * Izdato reads issued quantities back from the local BOSkladisteS table. The tests cover which
 * form opens in each mode, scanning and its refusals, quantity edits, sorting and search, a
 * missing local database, and codes contained inside another item's barcode.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace ZendeRio.Tests
{
    [Collection("ZendeRio")]
    public class PrijenosnicaTests
    {
        /// <summary>
        /// Last document number handed out; Interlocked.Increment gives each call the next distinct
        /// number, so the first document is 601.
        /// </summary>
        static int zadnji = 600;

        /// <summary>Nova otpremnica (opcija 1, skladište 2) na glavnom serveru, sa stavkama.</summary>
        public static string NoviDokument(int kupac, params (string sifra, int kolicina)[] stavke)
        {
            int broj = Interlocked.Increment(ref zadnji);
            // One batch declares the current year once as @GK, inserts the header, then adds one
            // MOTPREMS row per item at price 1.5; with no items only the header is written. Codes
            // and quantities are pasted straight into the SQL text.
            Baza.Glavno($"DECLARE @GK int = YEAR(GETDATE()) INSERT INTO MOTPREM VALUES (1, @GK, 2, {broj}, {kupac}, 0, '') " + string.Concat(stavke.Select(s =>
                $"INSERT INTO MOTPREMS (BrojPoduzeca, GodinaKnj, BrojSklad, BrojOtprem, SifraMat, Količina, JedCijena, Cijena, Operater) VALUES (1, @GK, 2, {broj}, '{s.sifra}', {s.kolicina}, 1.5, 1.5, 'ERP') ")));
            return broj.ToString();
        }

        /// <summary>Učitava novu otpremnicu kroz popis dokumenata i vraća popis.</summary>
        public static (Dokumenti b, string broj) Ucitana(Dijalozi d, params (string sifra, int kolicina)[] stavke)
        {
            var broj = NoviDokument(3, stavke);
            // The list is loaded with option 0, customer "3" and the new number, matching the
            // customer NoviDokument was given.
            var b = DokumentiTests.Otvori();
            DokumentiTests.Ucitaj(b, d, 0, "3", broj);
            return (b, broj);
        }

        /// <summary>Odabire dokument na popisu i otvara ga (btnOtvori); rad se izvodi u otvorenom prozoru, koji se zatim zatvara.</summary>
        public static void Otvori(Dokumenti b, Dijalozi d, string broj, Action<Form> rad)
        {
            var dg = Ui.Polje<DataGridView>(b, "dgSpisak");
            var bs = Ui.Polje<BindingSource>(b, "bs");
            // Moves the BindingSource forward from position 0 until a grid row whose second cell
            // holds the number is present.
            for (bs.Position = 0; !dg.Rows.Cast<DataGridViewRow>().Any(r => (string)r.Cells[1].Value == broj); bs.Position++) { }
            var red = dg.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells[1].Value == broj);
            dg.CurrentCell = red.Cells[0];
            red.Selected = true;
            Exception greska = null;
            // The body is queued as a handler for the form once it opens. Its exception is caught
            // so the form still closes and the modal call can return, and the exception is
            // rethrown afterwards with its original stack trace.
            d.Dodaj((Action<Form>)(f =>
            {
                try { rad(f); }
                catch (Exception e) { greska = e; }
                // The body may already have closed or disposed the form, so Close is called only
                // while it is still open and visible.
                if (!f.IsDisposed && f.Visible) f.Close();
            }));
            Ui.Klik(b, "btnOtvori_Click");
            if (greska != null) ExceptionDispatchInfo.Capture(greska).Throw();
        }

        public static void Skeniraj(Form f, string kod)
        {
            Ui.Polje<TextBox>(f, "tbBC").Text = kod;
            // Scanning is simulated by filling the barcode box and sending Return to its key
            // handler.
            Ui.Pozovi(f, "tbBC_KeyDown", null, new KeyEventArgs(Keys.Return));
        }

        /// <summary>Skeniranje, spremanje količine i pretraga dok se lokalna baza ne može otvoriti: svaki javlja grešku veze.</summary>
        public static void IzdavanjeBezLokalneBaze(Form f, Dijalozi d, string sifra)
        {
            Kvar.BezLokalneBaze(f);
            Skeniraj(f, sifra);
            d.Ocekuj("Greška! | Greška pri povezivanju na lokalnu bazu!");
            Ui.Klik(f, "btnSpremi_Click");
            d.Ocekuj("Greška! | Greška pri povezivanju na lokalnu bazu!");
            // The search asks for its term through a prompt, which is answered by the queued
            // "trazi:" entry carrying the code.
            d.Dodaj("trazi:" + sifra);
            Ui.Klik(f, "btnPotraga_Click");
            d.Ocekuj("Greška! | Greška pri povezivanju na lokalnu bazu!");
        }

        /// <summary>
        /// The value is cast to int, so the row for that document and code must exist and hold a
        /// number.
        /// </summary>
        public static int Izdato(string broj, string sifra) => (int)Baza.Lokalno($"SELECT Izdato FROM BOSkladisteS WHERE BrojInt = {broj} AND SifraMat = '{sifra}'");

        /// <summary>
        /// Returns the first row whose first cell equals the code; it throws if the grid lacks that
        /// code.
        /// </summary>
        static DataGridViewRow Red(Form f, string mreza, string sifra) =>
            Ui.Polje<DataGridView>(f, mreza).Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells[0].Value == sifra);

        [Fact]
        public void OtvaranjeDokumentaPremaNacinuRada()
        {
            Ui.Run(d =>
            {
                var (b, broj) = Ucitana(d, ("A001", 2), ("A002", 1));
                Otvori(b, d, broj, f =>
                {
                    // Without tablet mode the list opens Prijenosnica, and with TabMode set it
                    // opens TPrijenosnica; each lists both items.
                    Assert.IsType<Prijenosnica>(f);
                    Assert.Equal(2, Ui.Polje<DataGridView>(f, "dgPrijenosnica").Rows.Count);
                });
                // TabMode is static, so it is reset in finally to keep later tests in desktop
                // mode.
                Prijava.TabMode = true;
                try
                {
                    Otvori(b, d, broj, f =>
                    {
                        Assert.IsType<TPrijenosnica>(f);
                        Assert.Equal(2, Ui.Polje<DataGridView>(f, "dgSpisak").Rows.Count);
                    });
                }
                finally { Prijava.TabMode = false; }
                Assert.True(b.Visible);
                Ui.Polje<DataGridView>(b, "dgSpisak").ClearSelection();
                Ui.Klik(b, "btnOtvori_Click");
                d.Ocekuj("Upozorenje! | Niste odabrali dokument za obradu!");
            });
        }

        [Fact]
        public void IzdavanjeSkeniranjemIOdbijanja()
        {
            Ui.Run(d =>
            {
                var (b, broj) = Ucitana(d, ("A001", 2), ("A002", 1));
                Otvori(b, d, broj, f =>
                {
                    // Trace: the first barcode issues one of the two A001, which colours that row
                    // purple; the lowercase code issues the second; the A002 row, still at zero of
                    // one, is then red.
                    Skeniraj(f, "2000000000011");
                    Assert.Equal(1, Izdato(broj, "A001"));
                    Assert.Equal(1, Red(f, "dgPrijenosnica", "A001").Cells[4].Value);
                    Assert.Equal(Color.Purple, Red(f, "dgPrijenosnica", "A001").DefaultCellStyle.ForeColor);
                    Skeniraj(f, "a001");
                    Assert.Equal(2, Izdato(broj, "A001"));
                    Assert.Equal(Color.Red, Red(f, "dgPrijenosnica", "A002").DefaultCellStyle.ForeColor);
                    // The next barcode is refused as exceeding the document and 999 as not being
                    // on it; the A001 count stays at 2.
                    Skeniraj(f, "3850001000011");
                    d.Ocekuj("Stop! | Pokušavate izdati više artikala nego je na računu!");
                    Skeniraj(f, "999");
                    d.Ocekuj("Stop! | Greška, ili artikal ne postoji na računu");
                    Assert.Equal(2, Izdato(broj, "A001"));
                    // The last A002 completes the document, and answering no to the closing
                    // question leaves the form open.
                    d.Dodaj("Ne, ne želim.");
                    Skeniraj(f, "2000000000035");
                    Assert.Equal(1, Izdato(broj, "A002"));
                    d.Ocekuj("Pitanje? | Svi artikli sa dokumenta su izdati!");
                    Assert.True(f.Visible);
                });
            });
        }

        [Fact]
        public void IzmjenaKolicineSortiranjeIPretraga()
        {
            Ui.Run(d =>
            {
                var (b, broj) = Ucitana(d, ("A001", 3), ("A003", 2));
                Otvori(b, d, broj, f =>
                {
                    var dg = Ui.Polje<DataGridView>(f, "dgPrijenosnica");
                    dg.CurrentCell = Red(f, "dgPrijenosnica", "A001").Cells[0];
                    Ui.Klik(f, "btnIzmijeni_Click");
                    Assert.True(Ui.Polje<GroupBox>(f, "gbEdit").Enabled);
                    Ui.Polje<NumericUpDown>(f, "nudKolicina").Value = 2;
                    Ui.Klik(f, "btnSpremi_Click");
                    Assert.Equal(2, Izdato(broj, "A001"));
                    Assert.Equal(2, Red(f, "dgPrijenosnica", "A001").Cells[4].Value);

                    // Checking Izdato puts A003, with nothing issued, first; a mouse-down on the
                    // already checked button reverses the order so that A001, with 2 issued,
                    // leads.
                    Ui.Polje<RadioButton>(f, "rbIzdato").Checked = true;
                    Assert.Equal("A003", dg.Rows[0].Cells[0].Value);
                    Ui.Pozovi(f, "rbIzdato_MouseDown", null, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
                    Assert.Equal("A001", dg.Rows[0].Cells[0].Value);

                    // The empty term is answered first and the repeated prompt is then cancelled,
                    // so the warning is checked as the second-to-last recorded message.
                    d.Dodaj("trazi:", "Otkaži");
                    Ui.Klik(f, "btnPotraga_Click");
                    Assert.Contains("Ako mislite naći neki pojam polje za pretragu ne smije biti prazno!", d.Poruke[d.Poruke.Count - 2]);
                    d.Dodaj("trazi:3850001000035");
                    Ui.Klik(f, "btnPotraga_Click");
                    Assert.Equal("A003", Ui.Polje<TextBox>(f, "tbSifra").Text);
                });
            });
        }

        [Fact]
        public void IzdavanjeBezLokalneBazeJavljaGresku()
        {
            Ui.Run(d =>
            {
                var (b, broj) = Ucitana(d, ("A001", 2));
                Otvori(b, d, broj, f =>
                {
                    IzdavanjeBezLokalneBaze(f, d, "A001");
                    Assert.True(f.Visible);
                });
                Assert.Equal(0, Izdato(broj, "A001"));
            });
        }

        [Fact]
        public void KodKojiJeDioTudegBarkodaPogadaSvojArtikal()
        {
            // B001 ima barkod 991234567, u kojem je i cijeli barkod artikla B002 (1234567)
            Baza.Glavno("INSERT INTO SIFMAT VALUES (1, 'B001', 'Kabel 10 m', '991234567', 'KABELI', NULL, NULL), (1, 'B002', 'Kabel 1 m', '1234567', 'KABELI', NULL, NULL)");
            Ui.Run(d =>
            {
                var (b, broj) = Ucitana(d, ("B001", 2), ("B002", 2));
                // The same document is opened once per mode. Each pass searches and scans 1234567,
                // which must resolve to B002 rather than to B001, whose barcode contains it, so
                // B002 ends at 2 and B001 at 0.
                foreach (var tablet in new[] { false, true })
                {
                    Prijava.TabMode = tablet;
                    try
                    {
                        Otvori(b, d, broj, f =>
                        {
                            d.Dodaj("trazi:1234567");
                            Ui.Klik(f, "btnPotraga_Click");
                            Assert.Equal("B002", Ui.Polje<TextBox>(f, "tbSifra").Text);
                            Skeniraj(f, "1234567");
                        });
                    }
                    finally { Prijava.TabMode = false; }
                }
                Assert.Equal(2, Izdato(broj, "B002"));
                Assert.Equal(0, Izdato(broj, "B001"));
            });
        }
    }
}
