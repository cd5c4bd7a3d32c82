/*
 * Tests of the Dokumenti form cover loading documents from the main server into the local
 * BOSkladiste tables, refusing invalid or repeated loads, and paging the document list. Otvori
 * opens the login form first and then the list, as the program does. Ucitaj fills the storage,
 * customer and number fields and clicks load, then pumps messages until the background load has
 * reported. Results are checked through recorded dialog texts, private form fields read by
 * reflection, and Baza queries against both databases.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ZendeRio.Tests
{
    [Collection("ZendeRio")]
    public class DokumentiTests
    {
        /// <summary>Učitava dokument s glavnog servera kao operater: skladište iz popisa, kupac, broj.</summary>
        public static void Ucitaj(Dokumenti b, Dijalozi d, int skladiste, string kupac, string broj)
        {
            Ui.Polje<ComboBox>(b, "cbSkladiste").SelectedIndex = skladiste;
            Ui.Polje<TextBox>(b, "tbKupac").Text = kupac;
            Ui.Polje<TextBox>(b, "tbUcitajRacun").Text = broj;
            // Counting messages first lets the wait end only after this load adds a new dialog
            // text and bgwUcitaj is idle again, so the caller can read d.Zadnja right away.
            int prije = d.Poruke.Count;
            Ui.Klik(b, "btnUcitajRacun_Click");
            var radi = Ui.Polje<BackgroundWorker>(b, "bgwUcitaj");
            Ui.Cekaj(() => d.Poruke.Count > prije && !radi.IsBusy);
        }

        /// <summary>Kao program: prijava (koja pri učitavanju dodaje glavni server kao linked server), pa popis dokumenata.</summary>
        public static Dokumenti Otvori()
        {
            new Prijava().Show();
            var b = new Dokumenti("ADMIN");
            b.Show();
            return b;
        }

        /// <summary>
        /// Looks in the form's dtInit table, the rows the list is built from, for a row whose Račun
        /// equals broj.
        /// </summary>
        static bool NaPopisu(Dokumenti b, string broj) => Ui.Polje<DataTable>(b, "dtInit").Rows.Cast<DataRow>().Any(r => (string)r["Račun"] == broj);

        [Fact]
        public void UcitavanjeDokumenataSvihVrsta()
        {
            Ui.Run(d =>
            {
                var b = Otvori();
                // Index 0 of cbSkladiste, customer "3", document 101. The asserts below check the
                // local header, its items and that the main-server row is marked "U izradi".
                Ucitaj(b, d, 0, "3", "101");
                Assert.Equal("Informacija | Gotovo učitavanje dokumenta broj: 101 za 3", d.Zadnja);
                Assert.True(NaPopisu(b, "101"));
                Assert.Equal("Kupac d.o.o.", Baza.Lokalno("SELECT Opis2 FROM BOSkladiste WHERE BrojInt = 101"));
                Assert.Equal(3, Baza.Lokalno("SELECT Količina FROM BOSkladisteS WHERE BrojInt = 101 AND SifraMat = 'A001'"));
                // Barcodes of one item are stored space-separated, with a trailing space after the
                // last one.
                Assert.Equal("3850001000028 2000000000028 2000000000035 ", Baza.Lokalno("SELECT BarCode FROM BOSkladisteS WHERE BrojInt = 101 AND SifraMat = 'A002'"));
                Assert.Equal(2, Baza.Lokalno("SELECT RedniBroj FROM BOSkladisteS WHERE BrojInt = 101 AND SifraMat = 'A002'"));
                Assert.Equal("U izradi", Baza.Glavno("SELECT Napomena FROM MOTPREM WHERE BrojOtprem = 101"));

                // Each further storage index loads from a different main-server table (ROTPREM,
                // MPRIMOP, MOtpremDiskont), and each marks its source row "U izradi".
                Ucitaj(b, d, 3, "3", "201");
                Assert.Equal("U izradi", Baza.Glavno("SELECT Narudžba FROM ROTPREM WHERE BrojOtprem = 201"));
                Ucitaj(b, d, 4, "5", "301");
                Assert.Equal("U izradi", Baza.Glavno("SELECT Opis FROM MPRIMOP WHERE BrojPrimop = 301"));
                Ucitaj(b, d, 5, "4", "401");
                Assert.Equal("U izradi", Baza.Glavno("SELECT Napomena FROM MOtpremDiskont WHERE BrojOtprem = 401"));
                // After the last load the list shows 401 but not 101, so it follows the storage
                // currently selected.
                Assert.True(NaPopisu(b, "401"));
                Assert.False(NaPopisu(b, "101"));
                Assert.Equal("Ljekarna Centar", Baza.Lokalno("SELECT Opis2 FROM BOSkladiste WHERE BrojInt = 401"));
                // Each tuple gives a document number, the Opcija expected for its storage kind,
                // and its item count.
                foreach (var (broj, opcija, stavki) in new[] { (201, 2, 1), (301, 3, 1), (401, 4, 1) })
                {
                    Assert.Equal(opcija, Baza.Lokalno($"SELECT Opcija FROM BOSkladiste WHERE BrojInt = {broj}"));
                    Assert.Equal(stavki, Baza.Lokalno($"SELECT COUNT(*) FROM BOSkladisteS WHERE BrojInt = {broj}"));
                }
            });
        }

        [Fact]
        public void UcitavanjeOdbijaPraznoNepostojeceUIzradiIProknjizeno()
        {
            // Seeds 111 with one item and 112 with none. The two differ in the sixth value, and
            // the test expects 112 to be reported as proknjižen.
            Baza.Glavno("DECLARE @GK int = YEAR(GETDATE()) INSERT INTO MOTPREM VALUES (1, @GK, 2, 111, 3, 0, ''), (1, @GK, 2, 112, 3, 1, '') " +
                        "INSERT INTO MOTPREMS (BrojPoduzeca, GodinaKnj, BrojSklad, BrojOtprem, SifraMat, Količina) VALUES (1, @GK, 2, 111, 'A003', 1)");
            Ui.Run(d =>
            {
                var b = Otvori();
                // With an empty customer the click is refused at once, so the last message can be
                // read without Ucitaj's wait.
                Ui.Polje<TextBox>(b, "tbKupac").Text = "";
                Ui.Polje<TextBox>(b, "tbUcitajRacun").Text = "111";
                Ui.Klik(b, "btnUcitajRacun_Click");
                Assert.Equal("Stop! | Morate unijeti šifru kupca i broj računa!", d.Zadnja);
                Ucitaj(b, d, 0, "3", "999");
                Assert.Equal("Stop! | Dokument broj: 999 za 3 ne postoji u udaljenoj bazi!", d.Zadnja);
                // Kvar.BezGlavnogServera makes the main server name unresolvable, so the load must
                // report no connection instead of throwing.
                Kvar.BezGlavnogServera(() => Ucitaj(b, d, 0, "3", "111"));
                Assert.Equal("Greška! | Niste povezani na udaljeni server!", d.Zadnja);
                Ucitaj(b, d, 0, "3", "112");
                Assert.Equal("Stop! | Dokument broj: 112 za 3 je proknjižen!", d.Zadnja);
                // The first valid load of 111 succeeds. The second is refused as already in
                // progress, and only one local header exists afterwards.
                Ucitaj(b, d, 0, "3", "111");
                Assert.StartsWith("Informacija | Gotovo", d.Zadnja);
                Ucitaj(b, d, 0, "3", "111");
                Assert.Equal("Stop! | Dokument broj: 111 za 3 je već u izradi!", d.Zadnja);
                Assert.Equal(1, Baza.Lokalno("SELECT COUNT(*) FROM BOSkladiste WHERE BrojInt = 111"));
            });
        }

        [Fact]
        public void PopisIdeStranicamaIDesniKlikPokazujeZavrsene()
        {
            // Four local documents are seeded for one storage. 121 is dated yesterday and 122
            // today. 123 differs in the two flag values. 124 is from the previous year.
            Baza.Lokalno("DECLARE @GK int = YEAR(GETDATE()) INSERT INTO BOSkladiste VALUES " +
                         "(1, 121, 1, @GK, 17, 3, DATEADD(DAY, -1, GETDATE()), '', 'A', 1, 0, 'ADMIN', 1), (1, 122, 1, @GK, 17, 4, GETDATE(), '', 'B', 1, 0, 'ADMIN', 1), " +
                         "(1, 123, 1, @GK, 17, 5, GETDATE(), '', 'C', 0, 1, 'ADMIN', 1), (1, 124, 1, @GK - 1, 17, 6, GETDATE(), '', 'D', 1, 0, 'ADMIN', 1)");
            Ui.Run(d =>
            {
                // BrojRedova is a static shared by every test, so it is restored in finally. Set
                // to 1, it makes each page of tabele hold one row.
                var stari = Prijava.BrojRedova;
                Prijava.BrojRedova = 1;
                try
                {
                    var b = Otvori();
                    Ui.Polje<ComboBox>(b, "cbSkladiste").SelectedIndex = 1;
                    // 121 and 122 fill two one-row pages, with the newer 122 first. 123 and 124
                    // are not in the default view.
                    Assert.Equal(2, Ui.Polje<BindingList<DataTable>>(b, "tabele").Count);
                    Assert.Equal("122", Ui.Polje<DataGridView>(b, "dgSpisak").Rows[0].Cells[1].Value);
                    // A right click on the storage label switches OSelect to 1. The single page
                    // then holds only 123, so 124 from the previous year stays out of this view
                    // too.
                    Ui.Pozovi(b, "lblSkladiste_MouseUp", null, new MouseEventArgs(MouseButtons.Right, 1, 0, 0, 0));
                    Assert.Equal(1, b.OSelect);
                    Assert.Equal("123", Ui.Polje<DataTable>(b, "dtInit").Rows[0]["Račun"]);
                    Assert.Single(Ui.Polje<BindingList<DataTable>>(b, "tabele"));
                }
                finally { Prijava.BrojRedova = stari; }
            });
        }
    }
}
