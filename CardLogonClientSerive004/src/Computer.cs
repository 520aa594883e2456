/*
 * Collects host identity: the machine name, the current user name, and an IP and MAC pair taken
 * from the first Ethernet adapter that has a unicast address.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;

namespace CardLogonClientSerive
{
    class Computer
    {
        public static NetworkInterface[] NetCardInfo()
        {
            return NetworkInterface.GetAllNetworkInterfaces();
            
        }
        /// <summary>
        /// Returns (IP, MAC) for the first adapter whose type is Ethernet and that has any unicast
        /// address. Other adapter types are skipped, and two empty strings come back if nothing
        /// matches.
        /// </summary>
        public static Tuple<string,string> GetMacByNetworkInterface() 
        {
            string Ip = "";
            string Mac = "";
            NetworkInterface[] NetCard = NetCardInfo();
            foreach (NetworkInterface netCard in NetCard)
            {
                if (netCard.NetworkInterfaceType.ToString().Equals("Ethernet", StringComparison.OrdinalIgnoreCase))
                {
                    IPInterfaceProperties IPinfo = netCard.GetIPProperties();
                    if (IPinfo.UnicastAddresses.Count > 0)
                    {
                        // This first listed address is kept when the adapter has no IPv4 address.
                        Ip = IPinfo.UnicastAddresses[0].Address.ToString();
                        // The first IPv4 address is preferred, as Windows lists IPv6 addresses first.
                        foreach (UnicastIPAddressInformation address in IPinfo.UnicastAddresses)
                        {
                            if (address.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                            {
                                Ip = address.Address.ToString();
                                break;
                            }
                        }
                        // PhysicalAddress.ToString gives the hex digits with no separators.
                        Mac = netCard.GetPhysicalAddress().ToString();
                        return new Tuple<string, string>(Ip,Mac);
                    }
                }
            }
            return new Tuple<string, string>(Ip, Mac);
        }
        public static string GetComputerName()
        {
            return System.Net.Dns.GetHostName();

        }
        public static string GetUserName()
        {
            try
            {
                return System.Environment.UserName;
            }
            catch
            {
                // Fixed fallback used when the user name cannot be read.
                return "unknow";
            }
        }
    }
}
