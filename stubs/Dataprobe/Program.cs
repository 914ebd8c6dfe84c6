// Stand-in for Dataprobe units (iBoot PDU and ePowerCDU) on loopback addresses, not a real unit.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Dataprobe.StandIn
{
    static class Program
    {
        static int Main(string[] args)
        {
            string login = "admin:admin";
            var specs = new List<string>();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--login" && i + 1 < args.Length) login = args[++i];
                else specs.Add(args[i]);
            }
            if (specs.Count == 0)
            {
                Console.Error.WriteLine("usage: Dataprobe.StandIn KIND@ADDRESS[:PORT]... [--login user:password]  (KIND: pdu2 pdu1 cdu3 cdu1)");
                return 2;
            }
            var units = new List<StandInUnit>();
            try
            {
                foreach (var s in specs)
                {
                    int at = s.IndexOf('@');
                    if (at < 0) throw new ArgumentException("not KIND@ADDRESS[:PORT]: " + s);
                    string kind = s[..at], addr = s[(at + 1)..];
                    int port = 80, colon = addr.IndexOf(':');
                    if (colon >= 0)
                    {
                        port = int.Parse(addr[(colon + 1)..]);
                        addr = addr[..colon];
                    }
                    var u = new StandInUnit(kind, addr, port, login);
                    u.Start();
                    units.Add(u);
                    Console.WriteLine($"{kind} {u.Name} at {addr}:{port} (discovery on udp {addr}:9100, login {login})");
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                foreach (var u in units) u.Dispose();
                return 1;
            }
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
