// STAND-IN for the licence and update server, which cannot be had. It binds to 127.0.0.1 only
// (port from the first argument, default 5080; data folder from the second, default ./data):
// - POST api/v1/activate, api/v1/refresh, api/v1/unbind always refuse: the stand-in holds no
//   keys, so it answers an ActivationResponse with an error and never a licence;
// - GET api/v1/release returns the signed release envelope in data/release.envelope (empty body
//   when there is none);
// - GET download/{file} serves that file from the data folder.
// Start: dotnet run --project stubs/LicenseServer [-- PORT [DATA]]
using System.Net;
using System.Text;
using System.Text.Json;

namespace AthleticsManager.LicenseServer;

public sealed class StubServer : IDisposable
{
    private readonly HttpListener listener = new();
    private readonly string data;

    public StubServer(int port, string dataFolder)
    {
        data = Path.GetFullPath(dataFolder);
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Prefixes.Add($"http://localhost:{port}/");
        listener.Start();
        _ = Task.Run(Serve);
    }

    public static int Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
        using var server = new StubServer(port, args.Length > 1 ? args[1] : "data");
        Console.WriteLine($"Licence server stand-in on http://127.0.0.1:{port}/ (data: {server.data}); Ctrl+C stops it.");
        var stop = new ManualResetEventSlim();
        Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.Set(); };
        stop.Wait();
        return 0;
    }

    private async Task Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await listener.GetContextAsync(); }
            catch (Exception) { return; }
            try { Answer(context); }
            catch (Exception) { context.Response.StatusCode = 500; }
            finally { context.Response.Close(); }
        }
    }

    private void Answer(HttpListenerContext context)
    {
        var request = context.Request;
        string path = request.Url!.AbsolutePath.Trim('/');
        if (request.HttpMethod == "POST" && path is "api/v1/activate" or "api/v1/refresh" or "api/v1/unbind")
        {
            string error;
            try
            {
                using var reader = new StreamReader(request.InputStream, Encoding.UTF8);
                var body = JsonDocument.Parse(reader.ReadToEnd()).RootElement;
                bool hasKey = body.TryGetProperty("key", out var key) && !string.IsNullOrWhiteSpace(key.GetString());
                error = !hasKey ? "badRequest" : path == "api/v1/unbind" ? "notBound" : "unknownKey";
            }
            catch (Exception ex) when (ex is JsonException or InvalidOperationException)
            {
                error = "badRequest";
            }
            Write(context, "application/json", JsonSerializer.Serialize(new { error }));
        }
        else if (request.HttpMethod == "GET" && path == "api/v1/release")
        {
            string file = Path.Combine(data, "release.envelope");
            Write(context, "text/plain", File.Exists(file) ? File.ReadAllText(file) : "");
        }
        else if (request.HttpMethod == "GET" && path.StartsWith("download/", StringComparison.Ordinal))
        {
            string name = Path.GetFileName(Uri.UnescapeDataString(path["download/".Length..]));
            string file = Path.Combine(data, name);
            if (name.Length == 0 || !File.Exists(file)) { context.Response.StatusCode = 404; return; }
            using var source = File.OpenRead(file);
            context.Response.ContentLength64 = source.Length;
            source.CopyTo(context.Response.OutputStream);
        }
        else
        {
            context.Response.StatusCode = 404;
        }
    }

    private static void Write(HttpListenerContext context, string type, string text)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(text);
        context.Response.ContentType = type + "; charset=utf-8";
        context.Response.ContentLength64 = bytes.Length;
        context.Response.OutputStream.Write(bytes);
    }

    public void Dispose() => listener.Close();
}
