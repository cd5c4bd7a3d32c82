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
            // kad se glavni prozor zatvori, petlja se prekida iz nje same, preko skrivenog prozora ove niti.
            Timer izlaz = new Timer { Interval = 100 };
            izlaz.Tick += delegate
            {
                izlaz.Stop();
                Form kraj = new Form();
                IntPtr prozor = kraj.Handle;
                kontekst.MainForm = kraj;
                kontekst.ExitThread();
            };
            prijava.Disposed += delegate { izlaz.Start(); };
            Application.Run(kontekst);
        }
    }
}
