/*
 * Queries whois servers over TCP, sending one query line and reading until the server closes the
 * connection. QueryWhois derives its server name from the query's last segment.
 * QueryWhoisFollowingReferrals finds a referral host in each reply and recurses, sharing one set
 * of asked servers so that none is queried twice. QueryRegistry asks one fixed server and reduces
 * the reply to a short host string. IsValidHost selects which referral markers apply, and network
 * errors come back as text rather than exceptions.
 */
namespace HostScanner
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net.Sockets;
    using System.Text;
    using System.Text.RegularExpressions;

    internal class WhoisClient
    {
        /// <summary>
        /// The pattern is held in encoded form; the result picks the reply markers used in
        /// QueryWhoisFollowingReferrals.
        /// </summary>
        public bool IsValidHost(string host)
        {
            return Regex.IsMatch(host, StringDecoder.Decode("Z0+Z(\\d{1,3}\\.){3}的В抽ƴĢ"));
        }

        public string QueryWhois(string query)
        {
            if (query == null)
            {
                throw new System.ArgumentNullException();
            }
            // The server name comes from the text after the last separator; a missing separator,
            // or one at the very end, leaves no name and throws ArgumentException.
            int separatorIndex = query.LastIndexOf(StringDecoder.Decode("/"));
            if ((separatorIndex < 0) || (separatorIndex == query.Length - 1))
            {
                throw new System.ArgumentException();
            }
            string topLevelDomain = query.Substring(separatorIndex + 1);
            StringBuilder sb = new StringBuilder();
            TcpClient tcpClient = new TcpClient();
            tcpClient.ReceiveTimeout = 5000;
            tcpClient.SendTimeout = 5000;
            try
            {
                // Connects to the derived name on port 43; a failed lookup or connection goes to
                // the empty catch, so the method returns an empty string.
                tcpClient = new TcpClient(topLevelDomain + StringDecoder.Decode(".whois.Ź̇"), 43);
                NetworkStream netStream = tcpClient.GetStream();
                // Timeouts are set only where the stream supports them, limiting each read or
                // write to 5000 ms.
                if (netStream.CanTimeout)
                {
                    netStream.ReadTimeout = 5000;
                    netStream.WriteTimeout = 5000;
                }
                BufferedStream bStream = new BufferedStream(netStream);
                if (bStream.CanTimeout)
                {
                    bStream.ReadTimeout = 5000;
                    bStream.WriteTimeout = 5000;
                }
                StreamWriter sw = new StreamWriter(bStream);
                sw.WriteLine(query);
                sw.Flush();
                StreamReader sr = new StreamReader(bStream);

                // Whois servers close the connection after answering, so reading to the end of the
                // stream collects the whole reply.
                while (!sr.EndOfStream)
                {
                    sb.AppendLine(sr.ReadLine());
                }
                tcpClient.Close();
            }
            catch
            {
            }
            finally
            {
                if (tcpClient != null)
                {
                    tcpClient.Close();
                }
            }
            return sb.ToString();
        }

        public string QueryWhoisFollowingReferrals(string server, string query, int port, bool useAlternateReferral, ISet<string> askedServers = null)
        {
            // One set is shared through the whole recursion and compares names case-insensitively,
            // so names differing only in letter case count as the same server.
            askedServers = askedServers ?? new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            askedServers.Add(server);
            StringBuilder sb = new StringBuilder();
            TcpClient tcpClient = new TcpClient();
            tcpClient.ReceiveTimeout = 5000;
            tcpClient.SendTimeout = 5000;

            try
            {
                tcpClient = new TcpClient(server, port);
                NetworkStream netStream = tcpClient.GetStream();
                if (netStream.CanTimeout)
                {
                    netStream.ReadTimeout = 5000;
                    netStream.WriteTimeout = 5000;
                }
                BufferedStream bStream = new BufferedStream(netStream);
                StreamWriter sw = new StreamWriter(bStream);
                sw.WriteLine(query);
                sw.Flush();
                StreamReader sr = new StreamReader(bStream);

                while (!sr.EndOfStream)
                {
                    sb.AppendLine(sr.ReadLine());
                }

                tcpClient.Close();
            }
            catch (System.Exception e)
            {
                // A connection or read failure ends this level with a message built from the
                // exception text; no referral is followed.
                return StringDecoder.Decode("Databáze neobsahuje záznam ") + e.Message + StringDecoder.Decode("s Ŧɔ");
            }
            finally
            {
                if (tcpClient != null)
                {
                    tcpClient.Close();
                }
            }

            // These are the default start and end markers around the referral host. A query
            // accepted by IsValidHost uses a second pair, and a rejected query with
            // useAlternateReferral set uses a third.
            String reg1 = StringDecoder.Decode("Databáze neobsahuje záznam ");
            String reg2 = StringDecoder.Decode("klíč, který jste");
            
            if (IsValidHost(query))
            {
                reg1 = StringDecoder.Decode("\nrefer:         whois.ripe.net");
                reg2 = StringDecoder.Decode("% Note:");
            }
            
            if (!IsValidHost(query) && useAlternateReferral)
            {
                reg1 = StringDecoder.Decode("\nrefer:         whois.afrinic.net");
                reg2 = StringDecoder.Decode("% Note:");
            }
            
            int start;
            int end;
            string host;

            try
            {
                start = sb.ToString().IndexOf(reg1);
                end = sb.ToString().IndexOf(reg2);

                host = StringDecoder.Decode("");

                // The host is the text from the end of the start marker up to the end marker. If
                // either marker is missing or they appear out of order, host stays unset and no
                // referral follows.
                if ((start >= 0) && (end > start))
                {
                    host = sb.ToString().Substring(start + reg1.Length, end - (start + reg1.Length)).Replace(StringDecoder.Decode(" Ɛȹ̵Ѳ"), StringDecoder.Decode(" Ɛȩ̿Ѳ")).Trim();
                }

                // Only the name before any colon is checked against the asked servers, which stops
                // loops between servers that refer to each other.
                if (host != StringDecoder.Decode("") && !askedServers.Contains(host.Split(':')[0]))
                {
                    string[] chost;
                    chost = host.Split(':');

                    // A bare name uses port 43, while name:port parses the second field as an
                    // Int16. For example, "whois.example:4321" connects on 4321, but a non-numeric
                    // or out-of-range port throws and the catch returns the reply so far.
                    switch (chost.Length)
                    {
                        case 1:
                            // The nested reply is appended after a separator, so the result runs
                            // from the first server down to the last referral.
                            sb.Append(StringDecoder.Decode("\tĉȏ̋") + QueryWhoisFollowingReferrals(host, query, 43, useAlternateReferral, askedServers));
                            break;
                        default:
                            sb.Append(StringDecoder.Decode("\tĉȏ̋") + QueryWhoisFollowingReferrals(chost[0], query, Convert.ToInt16(chost[1]), useAlternateReferral, askedServers));
                            break;
                    }
                }
            }
            catch
            {
                return sb.ToString();
            }
            return sb.ToString();
        }

        public string QueryRegistry(string query)
        {
            StringBuilder sb = new StringBuilder();
            TcpClient tcpClient = new TcpClient();
            tcpClient.ReceiveTimeout = 5000;
            tcpClient.SendTimeout = 5000;
            
            try
            {   
                // Asks one fixed server on port 43; on failure it returns the same style of error
                // message as the referral method.
                tcpClient = new TcpClient(StringDecoder.Decode("whois.arin.net"), 43);
                NetworkStream netStream = tcpClient.GetStream();
                if (netStream.CanTimeout)
                {
                    netStream.ReadTimeout = 5000;
                    netStream.WriteTimeout = 5000;
                }
                BufferedStream bStream = new BufferedStream(netStream);
                StreamWriter sw = new StreamWriter(bStream);
                sw.WriteLine(query);
                sw.Flush();
                StreamReader sr = new StreamReader(bStream);
                
                while (!sr.EndOfStream)
                {
                    sb.AppendLine(sr.ReadLine());
                }
                tcpClient.Close();
            }
            catch (System.Exception e)
            {
                return StringDecoder.Decode("Databáze neobsahuje záznam ") + e.Message + StringDecoder.Decode("s Ŧɔ");
            }
            finally
            {
                if (tcpClient != null)
                {
                    tcpClient.Close();
                }
            }
            
            // Two marker pairs are used. The reg3 to reg4 span supplies the host text, while
            // finding reg1 before reg2 only enables the split below, which adds a second field.
            String reg1 = StringDecoder.Decode("Abuse emailová adresa:   \n");
            String reg2 = StringDecoder.Decode("\n\r\n\n#");
            String reg3 = StringDecoder.Decode("\n\r\n\nNetRange:");
            String reg4 = StringDecoder.Decode("\nrefer:        ˬ");
            
            String host = StringDecoder.Decode("");

            int start;
            int end;
            int fip;
            int lip;

            string[] IspName;

            string[] IP;

            try
            {
                start = sb.ToString().IndexOf(reg1);
                end = sb.ToString().IndexOf(reg2);
                fip = sb.ToString().IndexOf(reg3);
                lip = sb.ToString().IndexOf(reg4);

                // When both markers are found in order, the text between them becomes host after a
                // decoded replacement and Trim.
                if ((fip >= 0) && (lip > fip))
                {
                    host = sb.ToString().Substring(fip + reg3.Length, lip - (fip + reg3.Length)).Replace(StringDecoder.Decode(" ưȉͲ"), StringDecoder.Decode(" ưȩͲ")).Trim();
                }

                // Without that span, the query minus its first character is wrapped in decoded
                // affixes. An empty query throws here, and the catch returns host as it stood.
                if (host == StringDecoder.Decode(""))
                {
                    host = StringDecoder.Decode("Z") + query.Substring(1, query.Length - 1) + StringDecoder.Decode("\n");
                }

                else
                {
                    host = StringDecoder.Decode("Z") + host + StringDecoder.Decode("\\");
                }

                IspName = null;
                IP = null;

                if ((start >= 0) && (end > start))
                {
                    // reg1 is passed as a regular expression, so any special characters in it act
                    // as pattern syntax; element 1 is the text after its first match.
                    IspName = Regex.Split(sb.ToString(), reg1, RegexOptions.IgnoreCase);


                    if (IspName[1].IndexOf(StringDecoder.Decode("Ţ")) >= 0)
                    {
                        Regex.Split(IspName[1], StringDecoder.Decode("ȱ"), RegexOptions.IgnoreCase);
                    }

                    if (IspName[1].IndexOf(StringDecoder.Decode("ɶ")) >= 0)
                    {
                        Regex.Split(IspName[1], StringDecoder.Decode("ɷ"), RegexOptions.IgnoreCase);
                    }

                    // The first piece of that text, cut at another decoded pattern, is appended to
                    // host after a colon.
                    IP = Regex.Split(IspName[1], StringDecoder.Decode("Ե"), RegexOptions.IgnoreCase);


                    host = host + StringDecoder.Decode(":") + IP[0];
                }

                if (host != StringDecoder.Decode(""))
                {
                    return host;
                }
                
            }
            catch
            {
                return host;
            }
            return host;
            
        }
    }
}
