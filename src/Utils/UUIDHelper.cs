using System;
using System.Linq;
using System.Net.NetworkInformation;

namespace TELVAREN.BravaFen.Runner.Utils
{
    public static class UUIDHelper
    {
        /// <summary>
        /// This machine's id, the same on every run: the physical address of the first operational,
        /// non-loopback network adapter, else the machine name.
        /// </summary>
        public static string GetUniqueId()
        {
            NetworkInterface adapter = NetworkInterface.GetAllNetworkInterfaces()
                .FirstOrDefault(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback);
            return adapter != null ? adapter.GetPhysicalAddress().ToString() : Environment.MachineName;
        }
    }
}
