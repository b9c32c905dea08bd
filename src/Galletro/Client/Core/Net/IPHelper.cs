/*
 * Resolves a server host string to an IPAddress for socket connections. GetIPv6 tags the host with
 * an address-family marker, and getIPType splits that marker off to choose the host text and
 * AddressFamily. GetIpAddress then parses the resulting text as a literal address or falls back to
 * a DNS lookup that prefers IPv6 results.
 */
using System.Text.RegularExpressions;
using System.Net;
using System.Net.Sockets;
using System;

namespace Galletro.Client.Core.Net
{
    public class IPHelper
    {
        public IPHelper()
        {
        }

        public static string GetIPv6(string mHost, string mPort)
        {
            // The port is not used; for host "example" this returns "example&&ipv4".
            string Newstr = mHost + "&&ipv4" ;
            return Newstr;
        }

        public static bool getIPType(string serverIp, string serverPorts, out string newServerIp, out AddressFamily mIPType)
        {
            mIPType = AddressFamily.InterNetwork;
            newServerIp = serverIp;

            try
            {
                string address = GetIPv6(serverIp, serverPorts);

                if (!string.IsNullOrEmpty(address))
                {
                    string[] fields = Regex.Split(address, "&&");
                    if (fields != null && fields.Length >= 2)
                    {
                        // With GetIPv6 as written the marker is always ipv4, so the outputs keep
                        // serverIp and InterNetwork.
                        string type = fields[1];

                        if (type == "ipv6")
                        {
                            newServerIp = fields[0];

                            // update the output type
                            mIPType = AddressFamily.InterNetworkV6;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogSystem.LogError(e);
                // False only when an exception was thrown; both outputs were already set to
                // serverIp and InterNetwork before the try.
                return false;
            }

            return true;
        }

        public static IPAddress GetIpAddress(string serverIp, int nPort)
        {
            string strIP = serverIp;
            string newServerIP = string.Empty;

            AddressFamily mIPType = AddressFamily.InterNetwork;
            if (getIPType(serverIp, nPort.ToString(), out newServerIP, out mIPType))
            {
                strIP = newServerIP;
            }

            IPAddress address = null;
            bool bOK = IPAddress.TryParse(strIP, out address);
            if (!bOK)
            {
                // Lookup failures throw from Dns.GetHostAddresses; an empty result returns null to
                // the caller.
                IPAddress[] addresses = System.Net.Dns.GetHostAddresses(strIP);
                if (addresses == null || addresses.Length <= 0)
                {
                    return null;
                }

                address = addresses[0];
                // Takes the first IPv6 address if there is one, otherwise keeps the first address
                // returned.
                for (int i = 0; i < addresses.Length; i++)
                {
                    if (addresses[i].AddressFamily == AddressFamily.InterNetworkV6)
                    {
                        address = addresses[i];
                        break;
                    }
                }
            }

            return address;
        }
    }
}
