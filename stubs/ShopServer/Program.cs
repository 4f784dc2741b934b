// Stand-in for the game's shop server: serves the files under site/ by request path on a loopback
// port, whatever the host name, so that http_proxy=http://127.0.0.1:PORT points the game's fixed
// shop address at it. Start: dotnet run --project stubs/ShopServer [-- PORT] (8080 by default).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

public static class ShopServer
{
    public static readonly string Root = Path.Combine(AppContext.BaseDirectory, "site");

    public static void Main(string[] args)
    {
        TcpListener listener = Start(args.Length > 0 ? int.Parse(args[0]) : 8080);
        Console.WriteLine("shop server on " + listener.LocalEndpoint + ", serving " + Root);
        Task.Delay(-1).Wait();
    }

    /// <summary>Listens on the loopback port (0 takes a free one) and answers each connection on a background task.</summary>
    public static TcpListener Start(int port)
    {
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Task.Run(async () =>
        {
            while (true)
            {
                TcpClient client;
                try { client = await listener.AcceptTcpClientAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Answer(client));
            }
        });
        return listener;
    }

    /// <summary>One GET per connection; the path of an absolute (proxy-style) URI is taken alone.</summary>
    static void Answer(TcpClient client)
    {
        using (client)
        using (NetworkStream stream = client.GetStream())
        {
            var reader = new StreamReader(stream, Encoding.ASCII);
            string[] request = (reader.ReadLine() ?? "").Split(' ');
            while (!string.IsNullOrEmpty(reader.ReadLine())) { }
            string target = request.Length > 1 ? request[1] : "/";
            string path = Uri.TryCreate(target, UriKind.Absolute, out Uri uri) ? uri.AbsolutePath : target.Split('?')[0];
            string file = Path.GetFullPath(Path.Combine(Root, Uri.UnescapeDataString(path).TrimStart('/')));
            bool found = file.StartsWith(Root + Path.DirectorySeparatorChar) && File.Exists(file);
            byte[] body = found ? File.ReadAllBytes(file) : Encoding.ASCII.GetBytes("not found");
            string head = (found ? "HTTP/1.1 200 OK" : "HTTP/1.1 404 Not Found") + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n";
            stream.Write(Encoding.ASCII.GetBytes(head));
            stream.Write(body);
        }
    }
}
