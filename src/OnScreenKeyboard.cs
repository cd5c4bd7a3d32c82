/*
 * Starts the Windows on-screen keyboard process at most once and kills it on request. The static
 * osk field holds the last started process, and IsOpen counts a missing or exited process as
 * closed.
 */
using System.Diagnostics;

namespace ZendeRio
{
    /// <summary>
    /// Windows tipkovnica na ekranu (osk.exe) za rad na tabletu.
    /// </summary>
    public static class OnScreenKeyboard
    {
        private static Process osk;

        public static void Show()
        {
            if (!IsOpen())
            {
                osk = Process.Start(new ProcessStartInfo("osk.exe") { UseShellExecute = false });
            }
        }

        public static void Close()
        {
            if (IsOpen())
            {
                osk.Kill();
                osk.WaitForExit();
            }
        }

        public static bool IsOpen()
        {
            return osk != null && !osk.HasExited;
        }
    }
}
