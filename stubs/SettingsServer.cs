// Stands in for the game's settings server: a loopback HTTP server that serves a folder's files by the name at the end of the path and answers every other request with 200, also as an HTTP proxy.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

public class SettingsServer
{
    readonly string folder;
    readonly TcpListener listener;

    public SettingsServer(string folder, int port = 0)
    {
        this.folder = folder;
        listener = new TcpListener(IPAddress.Loopback, port);
    }

    public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;
    public string Url => "http://127.0.0.1:" + Port + "/";

    public void Start()
    {
        listener.Start();
        Task.Run(Accept);
    }

    public void Stop() { listener.Stop(); }

    async Task Accept()
    {
        while (true)
        {
            TcpClient client;
            try { client = await listener.AcceptTcpClientAsync(); }
            catch (Exception) { return; }
            _ = Task.Run(() => Serve(client));
        }
    }

    // One request a connection. The request line is "GET /path HTTP/1.1" or, through a proxy,
    // "GET http://host/path HTTP/1.1": either way the file name is the path's last part.
    void Serve(TcpClient client)
    {
        using (client)
        using (NetworkStream stream = client.GetStream())
        using (StreamReader reader = new StreamReader(stream, Encoding.ASCII, false, 1024, true))
        {
            string[] requestLine = (reader.ReadLine() ?? "").Split(' ');
            while (!string.IsNullOrEmpty(reader.ReadLine())) { }
            string path = requestLine.Length > 1 ? requestLine[1].Split('?')[0] : "";
            string file = Path.Combine(folder, path.Substring(path.LastIndexOf('/') + 1));
            byte[] body = path.Length > 0 && File.Exists(file) ? File.ReadAllBytes(file) : new byte[0];
            byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
            stream.Write(head, 0, head.Length);
            stream.Write(body, 0, body.Length);
        }
    }
}
