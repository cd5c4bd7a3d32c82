/*
 * Drives the operator admin form without showing it. The test enables the operator group box
 * directly and fills the list. It adds an operator, then deletes it once the confirmation is
 * answered by the text passed to Ui.Run, checking both the list box and the local Operateri table.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ZendeRio.Tests
{
    [Collection("ZendeRio")]
    public class OperateriTests
    {
        [Fact]
        public void DodavanjeIBrisanjeOperatera()
        {
            Ui.Run(d =>
            {
                using (var o = new Operateri())
                {
                    // iza provjere administratorske lozinke (Prijava.ADM je vlasnikova tajna)
                    Ui.Polje<GroupBox>(o, "gbOperateri").Enabled = true;
                    Ui.Pozovi(o, "PopuniOperatere");
                    var popis = Ui.Polje<ListBox>(o, "lbOperateri");
                    Assert.Contains("ADMIN", popis.Items.Cast<string>());

                    Ui.Polje<TextBox>(o, "tbIme").Text = "MARKO";
                    Ui.Klik(o, "btnDodaj_Click");
                    Assert.Contains("MARKO", popis.Items.Cast<string>());
                    // The new row's Email must be null or empty; ISNULL maps null to the empty
                    // string the assertion expects.
                    Assert.Equal("", Baza.Lokalno("SELECT ISNULL(Email, '') FROM Operateri WHERE Ime = 'MARKO'"));

                    popis.SelectedItem = "MARKO";
                    Ui.Klik(o, "btnObrisi_Click");
                    Assert.Contains("Želite li obrisati operatera MARKO?", d.Zadnja);
                    Assert.DoesNotContain("MARKO", popis.Items.Cast<string>());
                    Assert.Equal(0, Baza.Lokalno("SELECT COUNT(*) FROM Operateri WHERE Ime = 'MARKO'"));
                }
            }, "Da, želim.");
        }
    }
}
