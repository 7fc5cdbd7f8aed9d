// Stand-in for the ad-price server MopubReceiver asks: a tiny loopback HTTP server, reached as the process's http proxy.
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

public static class PriceServer
{
    static TcpListener listener;
    static IWebProxy previousProxy;
    static string previousEnv;
    static string url;

    // Starts the server and points the process's http proxy at it; returns the proxy URL.
    public static string Start()
    {
        if (listener != null)
            return url;
        listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";
        previousProxy = HttpClient.DefaultProxy;
        previousEnv = Environment.GetEnvironmentVariable("http_proxy");
        HttpClient.DefaultProxy = new WebProxy(url);
        Environment.SetEnvironmentVariable("http_proxy", url);
        TcpListener own = listener;
        Task.Run(() => Accept(own));
        return url;
    }

    public static void Stop()
    {
        if (listener == null)
            return;
        listener.Stop();
        listener = null;
        HttpClient.DefaultProxy = previousProxy;
        Environment.SetEnvironmentVariable("http_proxy", previousEnv);
    }

    static void Accept(TcpListener own)
    {
        while (true)
        {
            TcpClient client;
            try
            {
                client = own.AcceptTcpClient();
            }
            catch (Exception)
            {
                return;
            }
            Task.Run(() => Answer(client));
        }
    }

    static void Answer(TcpClient client)
    {
        using (client)
        {
            try
            {
                client.ReceiveTimeout = client.SendTimeout = 5000;
                NetworkStream stream = client.GetStream();
                StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                // The request line carries the absolute URI when asked as a proxy, e.g. "GET http://host/path HTTP/1.1".
                string[] request = (reader.ReadLine() ?? "").Split(' ');
                for (int i = 0; i < 100 && !string.IsNullOrEmpty(reader.ReadLine()); i++)
                {
                }
                string target = request.Length > 1 ? request[1] : "/";
                string path = Uri.TryCreate(target, UriKind.Absolute, out Uri uri) ? uri.AbsolutePath : target;
                bool found = path.StartsWith("/api/getPlacementsPrice/", StringComparison.Ordinal);
                string body = found
                    ? File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "StubData", "placement_prices.txt")).Trim()
                    : "Not Found";
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                string head = "HTTP/1.1 " + (found ? "200 OK" : "404 Not Found") + "\r\nContent-Type: text/plain; charset=utf-8\r\n" +
                    "Content-Length: " + bytes.Length + "\r\nConnection: close\r\n\r\n";
                stream.Write(Encoding.ASCII.GetBytes(head));
                stream.Write(bytes);
            }
            catch (Exception)
            {
            }
        }
    }
}
