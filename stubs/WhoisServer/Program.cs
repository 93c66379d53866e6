// Stand-in whois server, for trying HostScanner's Referrals look-up on a machine that reaches no
// real whois server: it listens on 127.0.0.1 port 43, reads one query line, answers with every
// record of records.txt (beside it) one of whose values equals the query, case aside, and closes.
namespace WhoisServer
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;

    public static class Program
    {
        public static void Main()
        {
            Serve(Listen());
        }

        public static TcpListener Listen()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 43);
            listener.Start();
            return listener;
        }

        public static void Serve(TcpListener listener)
        {
            string[] records = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "records.txt"))
                .Replace("\r\n", "\n")
                .Split(new[] { "\n\n" }, StringSplitOptions.RemoveEmptyEntries)
                .Select(record => record.Trim('\n'))
                .ToArray();

            while (true)
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    NetworkStream stream = client.GetStream();
                    string query = (new StreamReader(stream).ReadLine() ?? "").Trim();
                    string[] matches = records
                        .Where(record => record.Split('\n').Any(line => line.Substring(line.IndexOf(':') + 1).Trim().Equals(query, StringComparison.OrdinalIgnoreCase)))
                        .ToArray();
                    string answer = matches.Length > 0
                        ? string.Join("\n\n", matches)
                        : "No match for \"" + query + "\".";
                    byte[] bytes = Encoding.UTF8.GetBytes(answer.Replace("\n", "\r\n") + "\r\n");
                    stream.Write(bytes, 0, bytes.Length);
                }
            }
        }
    }
}
