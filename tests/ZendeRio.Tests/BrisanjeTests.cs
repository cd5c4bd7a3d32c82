/*
 * Two deletion tests run in the shared ZendeRio collection. One loads a document with two items
 * and calls the form's BrisanjeDokumenta directly, past the password prompt. It checks that both
 * the header and the items are removed and that a repeated call only warns. The other seeds an old
 * and a recent document and presses the configuration form's delete button. It checks that only
 * the document dated 20 days back disappears.
 */
using System;
using System.Windows.Forms;
using Xunit;
using static ZendeRio.Tests.PrijenosnicaTests;

namespace ZendeRio.Tests
{
    [Collection("ZendeRio")]
    public class BrisanjeTests
    {
        [Fact]
        public void BrisanjeDokumentaSaStavkama()
        {
            Ui.Run(d =>
            {
                // Ucitana comes from PrijenosnicaTests through the static import and gives the
                // form and the document's BrojInt.
                var (b, broj) = Ucitana(d, ("A001", 1), ("A002", 1));
                // The document's local Broj is read back so the deletion gets the same numbers the
                // form would pass.
                var lokalni = Baza.Lokalno($"SELECT Broj FROM BOSkladiste WHERE BrojInt = {broj}").ToString();
                // iza provjere lozinke u PromptDel (Prijava.ADM/ADS su vlasnikove tajne): brisanje koje slijedi
                Ui.Pozovi(b, "BrisanjeDokumenta", "1", broj, lokalni, DateTime.Now.Year.ToString(), "2", "3");
                d.Ocekuj("Informacija | Uspješno pobrisan 1 dokument sa 2 stavki.");
                Assert.Equal(0, Baza.Lokalno($"SELECT COUNT(*) FROM BOSkladiste WHERE BrojInt = {broj}"));
                Assert.Equal(0, Baza.Lokalno($"SELECT COUNT(*) FROM BOSkladisteS WHERE BrojInt = {broj}"));
                // The rows are already gone, so the same call must now end in the warning instead
                // of a success message.
                Ui.Pozovi(b, "BrisanjeDokumenta", "1", broj, lokalni, DateTime.Now.Year.ToString(), "2", "3");
                d.Ocekuj("Upozorenje! | Dokument iz nekog razloga nije mogao biti obrisan.");
            });
        }

        [Fact]
        public void BrisanjeDokumenataStarijihOd14Dana()
        {
            // Seeds 701, dated 20 days back with two items, and 702, dated 2 days back with one
            // item, straight into the local database before the UI starts.
            Baza.Lokalno("DECLARE @GK int = YEAR(GETDATE()) INSERT INTO BOSkladiste VALUES " +
                         "(1, 701, 1, @GK, 19, 3, DATEADD(DAY, -20, GETDATE()), '', 'Stari', 1, 0, 'ADMIN', 1), (1, 702, 2, @GK, 19, 3, DATEADD(DAY, -2, GETDATE()), '', 'Novi', 1, 0, 'ADMIN', 1) " +
                         "INSERT INTO BOSkladisteS (BrojPoduzeca, BrojInt, Broj, GodinaKnj, OdSkl, ZaSkl, SifraMat, Količina, Izdato) VALUES " +
                         "(1, 701, 1, @GK, 19, 3, 'A001', 1, 0), (1, 701, 1, @GK, 19, 3, 'A002', 1, 0), (1, 702, 2, @GK, 19, 3, 'A001', 1, 0)");
            // The single queued answer "Da, želim." is the button Dijalozi presses on the first
            // modal prompt that has no "Zatvori poruku" button.
            Ui.Run(d =>
            {
                using (var k = new Konfiguracija())
                {
                    // iza provjere administratorske lozinke
                    Ui.Polje<GroupBox>(k, "gbKonfiguracija").Enabled = true;
                    Ui.Klik(k, "btnObrisi_Click");
                    d.Ocekuj("Informacija | Uspješno pobrisano 1 dokumenata.");
                }
                Assert.Equal(0, Baza.Lokalno("SELECT COUNT(*) FROM BOSkladisteS WHERE BrojInt = 701"));
                Assert.Equal(0, Baza.Lokalno("SELECT COUNT(*) FROM BOSkladiste WHERE BrojInt = 701"));
                // The recent document keeps its item, which shows the age limit and not just
                // "delete everything".
                Assert.Equal(1, Baza.Lokalno("SELECT COUNT(*) FROM BOSkladisteS WHERE BrojInt = 702"));
            }, "Da, želim.");
        }
    }
}
