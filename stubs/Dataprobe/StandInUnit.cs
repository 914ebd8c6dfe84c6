// Stand-in for Dataprobe units (iBoot PDU and ePowerCDU) on loopback addresses, not a real unit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace Dataprobe.StandIn
{
    // One unit: UDP discovery on ADDRESS:9100 and HTTP on ADDRESS:PORT.
    // Lock States (lock (unit.States)) when changing it from another thread.
    public class StandInUnit : IDisposable
    {
        static readonly byte[] Hello = { 0x1B, 0x48, 0x45, 0x4C, 0x4C, 0x4F, 0x1B };
        const string Page = "<html><head><title>ePowerCDU status</title></head><body>";
        readonly string kind;
        readonly IPAddress ip;
        readonly int port;
        readonly HashSet<string> sessions = new HashSet<string>();
        UdpClient udp;
        HttpListener http;
        int requests;

        public string Name { get; }
        public List<string> Names { get; } = new List<string>();
        public List<bool> States { get; } = new List<bool>();
        public int Requests => Volatile.Read(ref requests);
        public string Login { get; set; }
        bool Pdu => kind.StartsWith("pdu");

        public StandInUnit(string kind, string address, int httpPort = 80, string login = "admin:admin")
        {
            int n = kind switch { "pdu2" or "pdu1" => 8, "cdu3" => 3, "cdu1" => 1, _ => 0 };
            if (n == 0) throw new ArgumentException("unknown kind " + kind + " (pdu2, pdu1, cdu3, cdu1)");
            ip = IPAddress.Parse(address);
            if (ip.AddressFamily != AddressFamily.InterNetwork) throw new ArgumentException("not IPv4: " + address);
            this.kind = kind;
            port = httpPort;
            Login = login;
            Name = "DP-" + kind + "-" + ip.GetAddressBytes()[3];
            for (int i = 1; i <= n; i++)
            {
                Names.Add(Pdu ? "Plug " + i : "Output " + i);
                States.Add(!Pdu || i % 2 == 1);
            }
        }

        public void Start()
        {
            Dispose();
            udp = new UdpClient(new IPEndPoint(ip, 9100));
            try
            {
                http = new HttpListener();
                http.Prefixes.Add($"http://{ip}:{port}/");
                http.Start();
            }
            catch
            {
                Dispose();
                throw;
            }
            var u = udp;
            new Thread(() => Discovery(u)) { IsBackground = true }.Start();
            var h = http;
            Task.Run(() => Serve(h));
        }

        public void Dispose()
        {
            udp?.Dispose();
            udp = null;
            try { http?.Close(); } catch { }
            http = null;
        }

        void Discovery(UdpClient u)
        {
            while (true)
            {
                try
                {
                    var from = new IPEndPoint(IPAddress.Any, 0);
                    if (u.Receive(ref from).AsSpan().SequenceEqual(Hello)) u.Send(Reply(), 55, from);
                }
                catch
                {
                    if (udp != u) return;
                }
            }
        }

        byte[] Reply()
        {
            var b = new byte[55];
            b[0] = (byte)(kind == "cdu3" ? 3 : kind == "cdu1" ? 11 : 8);
            Encoding.ASCII.GetBytes(Name).CopyTo(b, 1);
            ip.GetAddressBytes().CopyTo(b, 22);
            b[26] = (byte)port;
            b[27] = (byte)(port >> 8);
            new byte[] { 0, 0x50, 0xC2, 0, 0, ip.GetAddressBytes()[3] }.CopyTo(b, 28);
            // The firmware is always 1.2.3 and the MAC ends in the address's last byte, here and
            // in the v2 system and network answers. A real unit reports its own firmware version
            // and hardware address.
            Encoding.ASCII.GetBytes("1.2.3").CopyTo(b, 34);
            return b;
        }

        async Task Serve(HttpListener h)
        {
            while (true)
            {
                HttpListenerContext c;
                try { c = await h.GetContextAsync(); }
                catch
                {
                    if (!h.IsListening) return;
                    continue;
                }
                _ = Task.Run(() => Handle(c));
            }
        }

        void Handle(HttpListenerContext c)
        {
            var rq = c.Request;
            Interlocked.Increment(ref requests);
            string path = rq.Url.AbsolutePath;
            Console.WriteLine($"{Name} {rq.HttpMethod} {path}");
            int status;
            string body;
            try { (status, body) = Pdu ? Services(rq, path) : Cdu(rq, path); }
            catch (JsonException) { (status, body) = (400, null); }
            catch (Exception e) { (status, body) = (500, null); Console.WriteLine($"{Name} error {e.Message}"); }
            try
            {
                var rs = c.Response;
                rs.StatusCode = status;
                if (body != null)
                {
                    var bytes = Encoding.UTF8.GetBytes(body);
                    rs.ContentType = (Pdu ? "application/json" : "text/html") + "; charset=utf-8";
                    rs.ContentLength64 = bytes.Length;
                    rs.OutputStream.Write(bytes);
                }
                rs.Close();
            }
            catch { }
        }

        (int, string) Services(HttpListenerRequest rq, string path)
        {
            bool v2 = kind == "pdu2";
            string ver = v2 ? "/services/v2/" : "/services/v1/";
            if (!path.StartsWith(ver)) return (404, null);
            string op = rq.HttpMethod + " " + path[ver.Length..];
            if (op == "POST login")
            {
                var j = Read(rq);
                if (!Auth(Str(j, "username"), Str(j, "password")))
                    return Json(new { jsessionid = "", jsessionidIsValid = "false" });
                string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
                lock (sessions) sessions.Add(token);
                return Json(new { jsessionid = token, jsessionidIsValid = "true" });
            }
            if (v2)
            {
                if (op != "GET system" && op != "GET network" && op != "GET outlets" && op != "POST switch") return (404, null);
                string auth = rq.Headers["Authorization"] ?? "";
                if (!auth.StartsWith("Bearer ") || !Valid(auth[7..].Trim())) return (401, null);
                var mac = "00-50-c2-00-00-" + ip.GetAddressBytes()[3].ToString("x2");
                return op switch
                {
                    "GET system" => Json(new { sys_name = new { unitName = Name, rev_soft = "1.2.3" } }),
                    "GET network" => Json(new { eth = new { mac } }),
                    "GET outlets" => Json(new { sys_conf = new { outletConfig = Snapshot().Select((s, i) => new { label = Names[i], state = OnOff(s) }) } }),
                    _ => SwitchAnswer(Switch(Read(rq))),
                };
            }
            if (op == "POST switch")
            {
                var j = Read(rq);
                if (!Valid(Str(j, "jsessionid"))) return Json(new { jsessionidIsValid = "false", validateResult = "invalid session" });
                return SwitchAnswer(Switch(j));
            }
            if (op == "POST status")
            {
                var j = Read(rq);
                if (!Valid(Str(j, "jsessionid"))) return Json(new { jsessionidIsValid = "false" });
                var states = Snapshot();
                var outputState = new Dictionary<string, string>();
                var label = new Dictionary<string, string>();
                if (j.TryGetProperty("deletedList", out var list) && list.ValueKind == JsonValueKind.Array)
                    foreach (var e in list.EnumerateArray())
                        if (int.TryParse(e.ToString(), NumberStyles.None, null, out int n) && n >= 1 && n <= states.Length)
                        {
                            outputState["outlet" + n] = OnOff(states[n - 1]);
                            label["outlet" + n] = Names[n - 1];
                        }
                return Json(new { jsessionidIsValid = "true", outputState, secondParam = new { label } });
            }
            return (404, null);
        }

        (int, string) Cdu(HttpListenerRequest rq, string path)
        {
            if (rq.HttpMethod != "GET" || path != "/status.cgi") return (404, null);
            var q = rq.QueryString;
            if (!Auth(q["user"], q["pass"])) return (200, Page + "<p>Login refused</p></body></html>");
            int g = 0;
            if (q["group"] != null && (!int.TryParse(q["group"], NumberStyles.None, null, out g) || g > States.Count)) return (400, null);
            string m = q["switch"];
            if (m == "0" || m == "1")
                for (int i = 1; i <= States.Count; i++)
                    if (g == 0 || g == i) Set(i, m == "1");
            string summary = string.Join(",", Snapshot().Select(OnOff));
            return (200, Page + $"<span id=\"identity\">{Name}</span><span id=\"summary\">{summary}</span></body></html>");
        }

        string Switch(JsonElement j)
        {
            if (Str(j, "action") != "setState") return "bad action";
            string st = Str(j, "state");
            if (st != "on" && st != "off") return "bad state";
            var outlets = new List<int>();
            if (j.TryGetProperty("outlet", out var list) && list.ValueKind == JsonValueKind.Array)
                foreach (var e in list.EnumerateArray())
                {
                    string k = e.ValueKind == JsonValueKind.String ? e.GetString() : "";
                    if (!k.StartsWith("outlet") || !int.TryParse(k.AsSpan(6), NumberStyles.None, null, out int n) || n < 1 || n > States.Count)
                        return "no such outlet";
                    outlets.Add(n);
                }
            if (outlets.Count == 0) return "no such outlet";
            foreach (int n in outlets) Set(n, st == "on");
            return "ok";
        }

        static (int, string) SwitchAnswer(string result) =>
            Json(new { jsessionidIsValid = result == "ok" ? "true" : "false", validateResult = result });

        void Set(int n, bool on)
        {
            lock (States)
            {
                if (States[n - 1] == on) return;
                States[n - 1] = on;
            }
            Console.WriteLine($"{Name} outlet {n} {OnOff(on)}");
        }

        bool[] Snapshot()
        {
            lock (States) return States.ToArray();
        }

        bool Auth(string user, string pass)
        {
            var k = (Login ?? "").Split(':', 2);
            return user == k[0] && pass == (k.Length > 1 ? k[1] : "");
        }

        bool Valid(string token)
        {
            lock (sessions) return token != null && sessions.Contains(token);
        }

        static string OnOff(bool on) => on ? "on" : "off";

        static (int, string) Json(object o) => (200, JsonSerializer.Serialize(o));

        static JsonElement Read(HttpListenerRequest rq)
        {
            using var r = new StreamReader(rq.InputStream, Encoding.UTF8);
            var j = JsonDocument.Parse(r.ReadToEnd()).RootElement;
            if (j.ValueKind != JsonValueKind.Object) throw new JsonException();
            return j;
        }

        static string Str(JsonElement j, string name) =>
            j.TryGetProperty(name, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;
    }
}
