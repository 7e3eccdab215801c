// Stand-in for the app's web servers (stats feed, team data, images, sign-on profile).
// An HTTP/1.1 proxy on 127.0.0.1: plain requests come in absolute form, https comes as CONNECT
// and is served inside TLS with the given certificate. GET serves <data>/<host>/<path>; the
// sign-on profile keeps each ticket's posted vumark ids in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// Serves each accepted connection on its own background thread. Read parses one request line, the
/// headers and a Content-Length body; for CONNECT the connection is answered 200, wrapped in
/// server-side TLS 1.2 and read again, with the host taken from the CONNECT target. Answer rebuilds
/// the URI from the logged line and serves the matching file under the data folder. A POST to the
/// sign-on segments path instead merges the posted vumark_id entries into that ticket's list,
/// skipping empty and repeated ids, and replies with the whole list. A sign-on request without the
/// ticket header gets 401, a missing file 404, and each connection carries one request.
/// </summary>
static class Program
{
    const string SignOnHost = "signon.example";
    const string SegmentsPath = "/profile2/user/segments/";
    const string TicketHeader = "x-tellalia-ticket";

    static string dataDir;
    static X509Certificate2 certificate;
    static readonly Dictionary<string, List<string>> idsByTicket = new Dictionary<string, List<string>>();

    class Request
    {
        public string Method, Target;
        public Dictionary<string, string> Headers = new Dictionary<string, string>();
        public byte[] Body = new byte[0];
    }

    static int Main(string[] args)
    {
        int port = 0;
        string certFile = null, password = "";
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--port": port = int.Parse(args[i + 1]); break;
                case "--data": dataDir = Path.GetFullPath(args[i + 1]); break;
                case "--cert": certFile = args[i + 1]; break;
                case "--password": password = args[i + 1]; break;
                default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
            }
        }
        if (dataDir == null || certFile == null)
        {
            Console.Error.WriteLine("usage: StandInServer --port N --data DIR --cert FILE.pfx --password PASS");
            return 2;
        }
        certificate = new X509Certificate2(certFile, password);
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine("listening on 127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            new Thread(() => Handle(client)) { IsBackground = true }.Start();
        }
    }

    static void Handle(TcpClient client)
    {
        string line = "";
        using (client)
        {
            try
            {
                Stream stream = client.GetStream();
                Request request = Read(stream);
                if (request == null) return;
                line = request.Method + " " + request.Target;
                if (request.Method == "CONNECT")
                {
                    string host = request.Target.Split(':')[0];
                    Send(stream, "HTTP/1.1 200 Connection established\r\n\r\n");
                    var ssl = new SslStream(stream);
                    ssl.AuthenticateAsServer(certificate, false, SslProtocols.Tls12, false);
                    stream = ssl;
                    request = Read(stream);
                    if (request == null) return;
                    line = request.Method + " https://" + host + request.Target;
                }
                int status = Answer(stream, request, new Uri(line.Substring(line.IndexOf(' ') + 1)));
                Console.WriteLine(line + " " + status);
            }
            catch (Exception e)
            {
                Console.WriteLine(line + " error: " + e.Message);
            }
        }
    }

    static int Answer(Stream stream, Request request, Uri uri)
    {
        string host = uri.Host.ToLowerInvariant();
        string path = Uri.UnescapeDataString(uri.AbsolutePath);
        string file = Path.GetFullPath(Path.Combine(dataDir, host + path));
        bool signOn = host == SignOnHost && path.StartsWith(SegmentsPath, StringComparison.Ordinal);
        string ticket;
        request.Headers.TryGetValue(TicketHeader, out ticket);

        if (signOn && string.IsNullOrEmpty(ticket))
            return Reply(stream, 401, "text/plain", Encoding.UTF8.GetBytes("no ticket\n"));
        if (signOn && request.Method == "POST")
            return Reply(stream, 200, "application/json", Encoding.UTF8.GetBytes(Merge(ticket, request.Body)));
        if (!File.Exists(file))
            return Reply(stream, 404, "text/plain", Encoding.UTF8.GetBytes("not found\n"));
        return Reply(stream, 200, "application/octet-stream", File.ReadAllBytes(file));
    }

    static string Merge(string ticket, byte[] body)
    {
        var profile = JObject.Parse(Encoding.UTF8.GetString(body));
        lock (idsByTicket)
        {
            List<string> ids;
            if (!idsByTicket.TryGetValue(ticket, out ids))
                idsByTicket[ticket] = ids = new List<string>();
            foreach (JToken entry in profile["Entry"] ?? new JArray())
            {
                string id = (string)entry["Value"];
                if ((string)entry["Key"] == "vumark_id" && !string.IsNullOrEmpty(id) && !ids.Contains(id))
                    ids.Add(id);
            }
            return "{\"Entry\":[{\"Key\":\"vumark_id\",\"Values\":{\"Value\":" + JsonConvert.SerializeObject(ids) + "}}]}";
        }
    }

    static int Reply(Stream stream, int status, string type, byte[] body)
    {
        string reason = status == 200 ? "OK" : status == 401 ? "Unauthorized" : "Not Found";
        // Mono's client reads Proxy-Connection, not Connection, from a proxy's reply; without it
        // it would send its next request on this connection after we close it.
        Send(stream, "HTTP/1.1 " + status + " " + reason + "\r\nContent-Type: " + type + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\nProxy-Connection: close\r\n\r\n");
        stream.Write(body, 0, body.Length);
        stream.Flush();
        return status;
    }

    static void Send(Stream stream, string text)
    {
        byte[] bytes = Encoding.ASCII.GetBytes(text);
        stream.Write(bytes, 0, bytes.Length);
        stream.Flush();
    }

    static Request Read(Stream stream)
    {
        string line = ReadLine(stream);
        if (string.IsNullOrEmpty(line)) return null;
        string[] parts = line.Split(' ');
        var request = new Request { Method = parts[0], Target = parts.Length > 1 ? parts[1] : "/" };
        while (!string.IsNullOrEmpty(line = ReadLine(stream)))
        {
            int colon = line.IndexOf(':');
            if (colon > 0) request.Headers[line.Substring(0, colon).Trim().ToLowerInvariant()] = line.Substring(colon + 1).Trim();
        }
        string value;
        if (request.Headers.TryGetValue("expect", out value) && value.ToLowerInvariant() == "100-continue")
            Send(stream, "HTTP/1.1 100 Continue\r\n\r\n");
        if (request.Headers.TryGetValue("content-length", out value))
        {
            request.Body = new byte[int.Parse(value)];
            for (int read = 0, n; read < request.Body.Length; read += n)
                if ((n = stream.Read(request.Body, read, request.Body.Length - read)) == 0) throw new EndOfStreamException();
        }
        return request;
    }

    static string ReadLine(Stream stream)
    {
        var bytes = new List<byte>();
        int b;
        while ((b = stream.ReadByte()) != -1 && b != '\n')
            if (b != '\r') bytes.Add((byte)b);
        return b == -1 && bytes.Count == 0 ? null : Encoding.ASCII.GetString(bytes.ToArray());
    }
}
