/*
 * Collects the machine's non-loopback IPv4 addresses, one line per address with its interface
 * description, then fetches a text page over HTTP and puts its body ahead of that list. Any
 * exception stops the work and returns whatever text was gathered up to that point.
 */
namespace HostScanner
{
    using System.IO;
    using System.Net;
    using System.Net.NetworkInformation;
    using System.Net.Sockets;
    using System.Text;

    internal class NetworkAddressFinder
    {
        public string GetAddressSummary()
        {
            string tRet = StringDecoder.Decode("");

            try
            {
                NetworkInterface[] nifaces = NetworkInterface.GetAllNetworkInterfaces();

                foreach (System.Net.NetworkInformation.NetworkInterface n in nifaces)
                {
                    // Interfaces of loopback type are skipped, so their addresses never appear in
                    // the list.
                    if (n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    {
                        /* IPv4 */
                        foreach (System.Net.NetworkInformation.UnicastIPAddressInformation ip in n.GetIPProperties().UnicastAddresses)
                        {
                            // Only IPv4 entries are kept; IPv6 addresses on the same interface are
                            // dropped.
                            if (ip.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                            {
                                tRet = tRet + ip.Address.ToString() + StringDecoder.Decode("\rģȸ̡") + n.Description + StringDecoder.Decode("\n");
                            }
                        }
                    }
                }

                /* get external IPv4 address */
                HttpWebRequest tRequest = (HttpWebRequest)WebRequest.Create(StringDecoder.Decode("http://checkip.dyndns.org/"));
                // GetResponse waits at most 3000 ms; a timeout throws and lands in the catch.
                tRequest.Timeout = 3000;

                HttpWebResponse tResponse = (HttpWebResponse)tRequest.GetResponse();
                Stream tStream = tResponse.GetResponseStream();
                Encoding tEncoding = Encoding.GetEncoding(StringDecoder.Decode("utf-8"));
                StreamReader tLoader = new StreamReader(tStream, tEncoding);
                // The body is prepended only after a full read succeeds, so a failed request still
                // leaves the local address list in the result.
                tRet = tLoader.ReadToEnd() + StringDecoder.Decode("\n") + tRet;
            }

            catch
            {

                return tRet;
            }
            return tRet;
        }
    }
}
