using System;
using System.Windows.Forms;

namespace ZendeRio
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Prijava prijava = new Prijava();
            ApplicationContext kontekst = new ApplicationContext(prijava);
            // Pod monom Application.Exit() iz modalnog prozora (PWR, Konfiguracija) ne prekida glavnu petlju:
            // kad se glavni prozor zatvori, izlaz se ponovi iz glavne petlje.
            Timer izlaz = new Timer { Interval = 100 };
            izlaz.Tick += delegate { Application.Exit(); };
            prijava.Disposed += delegate { kontekst.MainForm = null; izlaz.Start(); };
            Application.Run(kontekst);
        }
    }
}
