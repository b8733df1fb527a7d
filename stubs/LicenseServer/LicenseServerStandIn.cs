// Stand-in for the Lemon Squeezy licence API (the real host is never called here): an HTTP server on
// 127.0.0.1 at a free port that refuses every activation in the API's error form (HTTP 400, activated false).
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Stubs.LicenseServer;

public sealed class LicenseServerStandIn : IDisposable
{
    public const string RefusalMessage = "This license key was not found.";
    private readonly HttpListener _listener = new();

    public LicenseServerStandIn()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        BaseUrl = new Uri($"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/");
        probe.Stop();
        _listener.Prefixes.Add(BaseUrl.ToString());
        _listener.Start();
        _ = ServeAsync();
    }

    public Uri BaseUrl { get; }

    private async Task ServeAsync()
    {
        while (true)
        {
            HttpListenerContext context;
            try { context = await _listener.GetContextAsync(); }
            catch (Exception) when (!_listener.IsListening) { return; }

            var activate = context.Request.HttpMethod == "POST" && context.Request.Url?.AbsolutePath == "/v1/licenses/activate";
            var body = Encoding.UTF8.GetBytes(activate ? $"{{\"activated\":false,\"error\":\"{RefusalMessage}\"}}" : "{\"error\":\"Not found.\"}");
            context.Response.StatusCode = activate ? 400 : 404;
            context.Response.ContentType = "application/json";
            await context.Response.OutputStream.WriteAsync(body);
            context.Response.Close();
        }
    }

    public void Dispose() => _listener.Close();
}
