// Stand-in for the game's servers, which are not part of this project: one HttpListener on 127.0.0.1,
// at a free port, serving a folder. POST /startup answers the folder's startup.json with "{base}"
// replaced by this server's address; POST /verify checks a login, POST /charge makes an order, POST
// /log keeps what it is sent (Logs); any GET answers the folder's file (query ignored), or 404.
using System;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;

public class GameServer : IDisposable
{
    private readonly HttpListener m_listener = new HttpListener();
    private readonly string m_folder;
    private int m_lastOrder;

    /// <summary>The bodies of the POSTs to /log, in order.</summary>
    public readonly ConcurrentQueue<string> Logs = new ConcurrentQueue<string>();

    public GameServer(string folder)
    {
        m_folder = folder;
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        m_listener.Prefixes.Add(Url + "/");
        m_listener.Start();
        new Thread(Serve) { IsBackground = true }.Start();
    }

    /// <summary>The base address, such as http://127.0.0.1:40123 (no trailing slash).</summary>
    public string Url { get; private set; }

    private void Serve()
    {
        while (m_listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = m_listener.GetContext();
            }
            catch (Exception)
            {
                return;
            }
            ThreadPool.QueueUserWorkItem(_ => Handle(context));
        }
    }

    private void Handle(HttpListenerContext context)
    {
        string path = context.Request.Url.AbsolutePath;
        byte[] body = null;
        try
        {
            if (context.Request.HttpMethod == "POST")
            {
                string form = new StreamReader(context.Request.InputStream).ReadToEnd();
                string answer = Answer(path, form, HttpUtility.ParseQueryString(form));
                body = answer == null ? null : Encoding.UTF8.GetBytes(answer);
            }
            else
            {
                string file = Path.Combine(m_folder, Uri.UnescapeDataString(path).TrimStart('/'));
                body = File.Exists(file) ? File.ReadAllBytes(file) : null;
            }
            context.Response.StatusCode = body == null ? 404 : 200;
            if (body != null)
            {
                context.Response.OutputStream.Write(body, 0, body.Length);
            }
            context.Response.Close();
        }
        catch (Exception)
        {
            context.Response.Abort();
        }
    }

    private string Answer(string path, string form, NameValueCollection fields)
    {
        switch (path)
        {
            case "/startup":
                string startup = Path.Combine(m_folder, "startup.json");
                return File.Exists(startup) ? File.ReadAllText(startup).Replace("{base}", Url) : null;
            case "/verify":
                string user = string.IsNullOrEmpty(fields["uid"]) ? fields["token"] : fields["uid"];
                if (string.IsNullOrEmpty(fields["token"]))
                {
                    return "ret=1";
                }
                return "ret=0&account=" + fields["platform"] + "_" + user + "&access_token=" + Guid.NewGuid().ToString("N");
            case "/charge":
                if (string.IsNullOrEmpty(fields["uid"]))
                {
                    return "code=1";
                }
                return "code=0&order_id=" + Interlocked.Increment(ref m_lastOrder) + "&order_time=" + DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            case "/log":
                Logs.Enqueue(form);
                return "ok";
            default:
                return null;
        }
    }

    public void Dispose()
    {
        m_listener.Close();
    }
}
