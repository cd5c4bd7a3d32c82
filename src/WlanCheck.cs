using System.Linq;
using System.Net.NetworkInformation;

namespace WlanCheck
{
    /// <summary>
    /// Provjera bežične mreže i dostupnosti glavnog servera.
    /// </summary>
    public static class Wlan
    {
        /// <summary>
        /// Ime aktivnog bežičnog sučelja ili null ako ga nema.
        /// </summary>
        public static string Sucelje()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 && n.OperationalStatus == OperationalStatus.Up)
                .Select(n => n.Name)
                .FirstOrDefault();
        }

        /// <summary>
        /// Odgovara li server na ping.
        /// </summary>
        public static bool ServerDostupan(string server)
        {
            try
            {
                using (Ping ping = new Ping())
                {
                    return ping.Send(server, 2000).Status == IPStatus.Success;
                }
            }
            catch (PingException)
            {
                return false;
            }
        }
    }
}
