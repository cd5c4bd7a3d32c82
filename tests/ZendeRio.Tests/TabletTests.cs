/*
 * Runs the transfer flow in tablet mode, where the list opens TPrijenosnica, reusing the
 * PrijenosnicaTests and ZavrsetakTests helpers. One test issues, sorts, searches and completes a
 * document in the background. The other checks that link and local-database failures keep the item
 * already issued.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static ZendeRio.Tests.PrijenosnicaTests;
using static ZendeRio.Tests.ZavrsetakTests;

namespace ZendeRio.Tests
{
    [Collection("ZendeRio")]
    public class TabletTests
    {
        [Fact]
        public void IzdavanjeSlaganjePretragaIZavrsetakNaTabletu()
        {
            Ui.Run(d =>
            {
                var (b, broj) = Ucitana(d, ("A001", 1), ("A003", 1));
                Prijava.TabMode = true;
                try
                {
                    Otvori(b, d, broj, f =>
                    {
                        var dg = Ui.Polje<DataGridView>(f, "dgSpisak");
                        Skeniraj(f, "3850001000035");
                        Assert.Equal(1, Izdato(broj, "A003"));
                        Skeniraj(f, "A003");
                        // Each item is on the document only once, so a second A003 is over the
                        // quantity.
                        d.Ocekuj("Stop! | Pokušavate izdati više artikala nego je na računu!");

                        Ui.Klik(f, "tsmiDobavljac_Click");
                        Assert.Equal(1, ((TPrijenosnica)f).OSelect);
                        // A header click on column 4 sorts that column descending, which puts A003
                        // first.
                        Ui.Pozovi(f, "dgSpisak_ColumnHeaderMouseClick", dg, new DataGridViewCellMouseEventArgs(4, -1, 0, 0, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)));
                        Assert.Equal("A003", dg.Rows[0].Cells[0].Value);
                        Assert.Equal(SortOrder.Descending, dg.Columns[4].HeaderCell.SortGlyphDirection);

                        d.Dodaj("trazi:2000000000011");
                        Ui.Klik(f, "btnPotraga_Click");
                        Assert.Equal("A001", Ui.Polje<TextBox>(f, "tbSifra").Text);

                        // Two confirmations are queued for the completion questions. Completion
                        // runs on the bgwZavrsi worker, so Ui.Cekaj waits until the worker is idle
                        // and an information message has been recorded.
                        d.Dodaj("Da, želim.", "Da, želim.");
                        var radnik = Ui.Polje<System.ComponentModel.BackgroundWorker>(f, "bgwZavrsi");
                        Skeniraj(f, "A001");
                        Assert.Contains(d.Poruke, p => p.StartsWith("Pitanje? | Svi artikli sa dokumenta su izdati!"));
                        Ui.Cekaj(() => !radnik.IsBusy && d.Zadnja.StartsWith("Informacija"));
                        d.Ocekuj("Informacija | Gotovo izdavanje robe." + Environment.NewLine + "Razlika nema.");
                    });
                }
                finally { Prijava.TabMode = false; }
                // Completion marks the header note as Završen and leaves both item rows in
                // MOTPREMS.
                Assert.Equal("Završen", Baza.Glavno($"SELECT Napomena FROM MOTPREM WHERE BrojOtprem = {broj}"));
                Assert.Equal(2, Baza.Glavno($"SELECT COUNT(*) FROM MOTPREMS WHERE BrojOtprem = {broj}"));
            });
        }

        [Fact]
        public void TabletJavljaKvaroveVezaIZadrzavaStareStavke()
        {
            Ui.Run(d =>
            {
                var (b, broj) = Ucitana(d, ("A003", 2));
                Prijava.TabMode = true;
                try
                {
                    Otvori(b, d, broj, f =>
                    {
                        Skeniraj(f, "A003");
                        // After one A003 is issued, a failed transfer and a missing local database
                        // must not change the count, so it stays at 1.
                        NeuspjehPrijenosaZadrzavaStareStavke(f, d, broj);
                        IzdavanjeBezLokalneBaze(f, d, "A003");
                    });
                }
                finally { Prijava.TabMode = false; }
                Assert.Equal(1, Izdato(broj, "A003"));
            });
        }
    }
}
