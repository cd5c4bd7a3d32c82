/*
 * Checks that the shutdown, restart and logoff buttons each reach the ExitWindowsEx call with the
 * right mode and flags, by capturing the lines that call writes to standard output.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Xunit;

namespace ZendeRio.Tests
{
    [Collection("ZendeRio")]
    public class PWRTests
    {
        [DllImport("libc")] static extern int dup(int fd);
        [DllImport("libc")] static extern int dup2(int fd, int fd2);

        [Fact]
        public void TipkeUredajaStizuDoWindowsPoziva()
        {
            var izlaz = Path.GetTempFileName();
            using (var datoteka = File.Open(izlaz, FileMode.Open, FileAccess.Write, FileShare.ReadWrite))
            {
                // Standard output is saved with dup and descriptor 1 is replaced by the temp file,
                // so anything written to it lands in the file; the finally block restores the
                // saved descriptor even if a click throws.
                int stdout = dup(1);
                dup2((int)datoteka.SafeFileHandle.DangerousGetHandle(), 1);
                try
                {
                    Ui.Run(d =>
                    {
                        using (var pwr = new PWR())
                        {
                            Ui.Klik(pwr, "btnUgasi_Click");
                            Ui.Klik(pwr, "btnRestart_Click");
                            Ui.Klik(pwr, "btnLogoff_Click");
                        }
                    });
                }
                finally { dup2(stdout, 1); }
            }
            // The file is read only after its handle is closed and output is restored, and it is
            // deleted before the assertions run.
            var ispis = File.ReadAllText(izlaz);
            File.Delete(izlaz);
            Assert.Contains("ExitWindowsEx: shutdown (flags 0x1)", ispis);
            Assert.Contains("ExitWindowsEx: restart (flags 0x2)", ispis);
            Assert.Contains("ExitWindowsEx: logoff (flags 0x0)", ispis);
        }
    }
}
