using System.IO;
using System.Media;

namespace ZendeRio
{
    /// <summary>
    /// Svira WAV melodiju iz resursa do kraja.
    /// </summary>
    public static class Svirac
    {
        public static void startaj(Stream melodija)
        {
            using (SoundPlayer svirac = new SoundPlayer(melodija))
            {
                svirac.PlaySync();
            }
        }
    }
}
