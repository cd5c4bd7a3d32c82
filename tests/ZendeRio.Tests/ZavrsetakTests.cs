/*
 * UI tests for finishing an issue document, driven through the form's private handlers and checked
 * against the local and main databases. Each test loads a document, opens it, scans items and
 * triggers finishing. Scripted dialog answers are added before each click. The tests then wait for
 * the background worker and assert on the shown messages and database rows.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static ZendeRio.Tests.PrijenosnicaTests;

namespace ZendeRio.Tests
{
    [Collection("ZendeRio")]
    public class ZavrsetakTests
    {
        /// <summary>
        /// Raises the finish button's mouse-up handler directly with right-button event arguments
        /// instead of clicking.
        /// </summary>
        public static void Zavrsi(Form f) => Ui.Pozovi(f, "btnZavrsi_MouseUp", null, new MouseEventArgs(MouseButtons.Right, 1, 0, 0, 0));

        /// <summary>
        /// Finishing runs on the bgwZavrsi worker, so both conditions are needed: the worker being
        /// idle and the message count passing poruka. Otherwise an assertion could run before the
        /// result message is recorded.
        /// </summary>
        public static void CekajZavrsetak(Form f, Dijalozi d, int poruka)
        {
            var radnik = Ui.Polje<System.ComponentModel.BackgroundWorker>(f, "bgwZavrsi");
            Ui.Cekaj(() => !radnik.IsBusy && d.Poruke.Count > poruka);
        }

        /// <summary>
        /// Završetak dokumenta (A003, 2 komada) bez glavnog servera, pa sa stavkom koju glavni server ne primi
        /// (šifra mu je obavezna): dokument ostaje nezavršen, a stare stavke na glavnom serveru ostaju.
        /// </summary>
        public static void NeuspjehPrijenosaZadrzavaStareStavke(Form f, Dijalozi d, string broj)
        {
            Kvar.BezGlavnogServera(() => Zavrsi(f));
            d.Ocekuj("Upozorenje! | Niste povezani sa glavnim serverom!");
            // Clears the item code locally so the row the main server receives has no code.
            Baza.Lokalno($"UPDATE BOSkladisteS SET SifraMat = NULL WHERE BrojInt = {broj}");
            d.Dodaj("Da, želim.");
            int prije = d.Poruke.Count;
            Zavrsi(f);
            // prije + 1 waits for at least one message raised after this click, not earlier ones.
            CekajZavrsetak(f, d, prije + 1);
            Assert.Contains(d.Poruke, p => p.StartsWith("Greška! | Desila se greška prilikom upisivanja novih podataka!"));
            Assert.Equal(2m, Baza.Glavno($"SELECT Količina FROM MOTPREMS WHERE BrojOtprem = {broj}"));
            // Restores the item code so the caller can keep finishing the same document
            // afterwards.
            Baza.Lokalno($"UPDATE BOSkladisteS SET SifraMat = 'A003' WHERE BrojInt = {broj}");
        }

        [Fact]
        public void ZavrsetakDokumentaPrenosiIzdanoNaGlavniServer()
        {
            Ui.Run(d =>
            {
                // Ordered 2 × A001 and 1 × A002; scanning A001 once issues 1 of 3, hence the
                // reported difference of 2 pieces.
                var (b, broj) = Ucitana(d, ("A001", 2), ("A002", 1));
                Otvori(b, d, broj, f =>
                {
                    Skeniraj(f, "A001");
                    d.Dodaj("Da, želim.");
                    int prije = d.Poruke.Count;
                    Zavrsi(f);
                    Assert.Contains("Isti se razlikuje u: 2 komada.", d.Zadnja);
                    CekajZavrsetak(f, d, prije + 1);
                    d.Ocekuj("Informacija | Gotovo izdavanje robe." + Environment.NewLine + "Razlika ima.");
                    Assert.True(f.IsDisposed || !f.Visible);
                });
                Assert.Equal("Završen", Baza.Glavno($"SELECT Napomena FROM MOTPREM WHERE BrojOtprem = {broj}"));
                // Only the issued A001 line is left on the main server; the unissued A002 line is
                // gone.
                Assert.Equal(1, Baza.Glavno($"SELECT COUNT(*) FROM MOTPREMS WHERE BrojOtprem = {broj}"));
                Assert.Equal(1m, Baza.Glavno($"SELECT Količina FROM MOTPREMS WHERE BrojOtprem = {broj} AND SifraMat = 'A001'"));
                Assert.Equal("ADMIN", Baza.Glavno($"SELECT Operater FROM MOTPREMS WHERE BrojOtprem = {broj}"));
                Assert.Equal(true, Baza.Lokalno($"SELECT Zavrsena FROM BOSkladiste WHERE BrojInt = {broj}"));
                // Reloading the list must show the finished document among its rows.
                Ui.Pozovi(b, "lblSkladiste_MouseUp", null, new MouseEventArgs(MouseButtons.Right, 1, 0, 0, 0));
                Assert.Contains(Ui.Polje<System.Data.DataTable>(b, "dtInit").Rows.Cast<System.Data.DataRow>(), r => (string)r["Račun"] == broj);
            });
        }

        [Fact]
        public void ZavrsetakOdbijaNeizdanoKnjizenoINepostojece()
        {
            Ui.Run(d =>
            {
                var (b, broj) = Ucitana(d, ("A003", 2));
                Otvori(b, d, broj, f =>
                {
                    Zavrsi(f);
                    d.Ocekuj("Stop! | Niste izdali niti jedan artikal!");
                    Skeniraj(f, "A003");
                    NeuspjehPrijenosaZadrzavaStareStavke(f, d, broj);

                    // Flagging the main header as booked must block finishing even with a
                    // confirmed prompt.
                    Baza.Glavno($"UPDATE MOTPREM SET Knjižen = 1 WHERE BrojOtprem = {broj}");
                    d.Dodaj("Da, želim.");
                    int prije = d.Poruke.Count;
                    Zavrsi(f);
                    CekajZavrsetak(f, d, prije + 1);
                    d.Ocekuj("Stop! | Dokument na udaljenom serveru je knjižen!");

                    // With the main header deleted, finishing is refused and the form stays open.
                    Baza.Glavno($"DELETE FROM MOTPREM WHERE BrojOtprem = {broj}");
                    d.Dodaj("Da, želim.");
                    prije = d.Poruke.Count;
                    Zavrsi(f);
                    CekajZavrsetak(f, d, prije + 1);
                    d.Ocekuj("Stop! | Dokument ne postoji na udaljenom serveru!");
                    Assert.True(f.Visible);
                });
                // After both refusals, the main server still holds the original quantity of 2, and
                // the local document remains unfinished.
                Assert.Equal(2m, Baza.Glavno($"SELECT Količina FROM MOTPREMS WHERE BrojOtprem = {broj}"));
                Assert.Equal(false, Baza.Lokalno($"SELECT Zavrsena FROM BOSkladiste WHERE BrojInt = {broj}"));
            });
        }
    }
}
