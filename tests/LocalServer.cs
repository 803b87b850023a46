// A small HTTP server on 127.0.0.1 for the tests: answers GET and HEAD for the paths it holds (the
// query string is ignored), honours "Range: bytes=N-" with 206, and takes request lines that carry an
// absolute URL as a proxy does. While it lives, the process proxy setting points at it, so the
// program's http URLs reach it and nothing else; Dispose restores the setting.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

public sealed class LocalServer : IDisposable
{
    public readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
    /// <summary>"METHOD path[ range]" of each request, in order.</summary>
    public readonly List<string> requests = new List<string>();
    readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
    readonly IWebProxy oldClientProxy = HttpClient.DefaultProxy, oldWebProxy = WebRequest.DefaultWebProxy;

    public LocalServer()
    {
        listener.Start();
        var proxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
        HttpClient.DefaultProxy = proxy;
        WebRequest.DefaultWebProxy = proxy;
        Task.Run(Accept);
    }

    public void Add(string path, string text) => files[path] = Encoding.UTF8.GetBytes(text);

    async Task Accept()
    {
        while (true)
        {
            TcpClient client;
            try { client = await listener.AcceptTcpClientAsync(); } catch { return; }
            _ = Task.Run(() => Serve(client));
        }
    }

    void Serve(TcpClient client)
    {
        using (client)
        using (NetworkStream stream = client.GetStream())
        {
            var reader = new StreamReader(stream, Encoding.ASCII);
            string[] request = (reader.ReadLine() ?? "").Split(' ');
            if (request.Length < 2) return;
            string target = request[1], range = null, line;
            if (!target.StartsWith("/")) target = new Uri(target).PathAndQuery;
            string path = target.Split('?')[0];
            while (!string.IsNullOrEmpty(line = reader.ReadLine()))
            {
                if (line.StartsWith("Range:", StringComparison.OrdinalIgnoreCase)) range = line.Substring(6).Trim();
            }
            lock (requests) requests.Add(request[0] + " " + path + (range == null ? "" : " " + range));

            byte[] body = null;
            string head;
            lock (files) files.TryGetValue(path, out body);
            long start = range != null && range.StartsWith("bytes=") ? long.Parse(range.Substring(6).Split('-')[0]) : 0;
            if (body == null) { head = "404 Not Found"; body = new byte[0]; }
            else if (start >= body.Length && start > 0) { head = "416 Range Not Satisfiable"; body = new byte[0]; }
            else if (range != null)
            {
                head = "206 Partial Content\r\nContent-Range: bytes " + start + "-" + (body.Length - 1) + "/" + body.Length;
                body = body[(int)start..];
            }
            else head = "200 OK";
            byte[] bytes = Encoding.ASCII.GetBytes("HTTP/1.1 " + head + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
            stream.Write(bytes, 0, bytes.Length);
            if (request[0] != "HEAD") stream.Write(body, 0, body.Length);
        }
    }

    public void Dispose()
    {
        listener.Stop();
        HttpClient.DefaultProxy = oldClientProxy;
        WebRequest.DefaultWebProxy = oldWebProxy;
    }
}
