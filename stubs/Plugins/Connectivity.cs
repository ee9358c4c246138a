// Stand-in for the Xam.Plugin.Connectivity plug-in (Plugin.Connectivity), which NuGet does not serve
// here: only the members the app calls. IsConnected is true while this machine has a network
// interface up and the phone's network switch is on; IsReachable makes a real connection attempt.
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static Connectivity Current { get; } = new Connectivity();
    }

    public class Connectivity
    {
        /// <summary>The phone's network switch; the phone stand-in turns it off and on.</summary>
        public bool NetworkSwitchOn { get; set; } = true;

        public bool IsConnected
        {
            get
            {
                return NetworkSwitchOn && NetworkInterface.GetAllNetworkInterfaces().Any(i =>
                    i.OperationalStatus == OperationalStatus.Up || i.NetworkInterfaceType == NetworkInterfaceType.Loopback);
            }
        }

        public async Task<bool> IsReachable(string host, int msTimeout = 5000)
        {
            if (!IsConnected)
                return false;
            var uri = host.Contains("://") ? new Uri(host) : new Uri("http://" + host);
            using (var client = new TcpClient())
            {
                try
                {
                    var connect = client.ConnectAsync(uri.Host, uri.Port);
                    return await Task.WhenAny(connect, Task.Delay(msTimeout)) == connect && client.Connected;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }
    }
}
