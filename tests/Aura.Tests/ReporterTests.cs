using System.Net;
using System.Net.Sockets;
using System.Text;
using Aura.ViewModels;
using Cyrinia.LM;
using Cyrinia.LM.Enums;
using GUILib.Localization;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using Reporter;
using Xunit;

namespace Aura.Tests;

// Crash reports filed as Zendesk tickets, against a local stand-in of the Zendesk API
// (the AURA_REPORT_SERVER setting points the Reporter at it).
[Collection("licence edition")]
public class ReporterTests
{
    // a plain Zendesk API stand-in: uploads answer a token, requests answer a ticket id
    private sealed class ZendeskStandIn : IDisposable
    {
        private readonly HttpListener _listener = new();
        public string Url { get; }
        public List<string> Uploads { get; } = new();
        public JObject Ticket { get; private set; }

        public ZendeskStandIn()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = $"http://127.0.0.1:{port}";
            _listener.Prefixes.Add(Url + "/");
            _listener.Start();
            Task.Run(Serve);
        }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync(); }
                catch (Exception) { return; }
                string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                string answer;
                if (context.Request.Url.AbsolutePath == "/api/v2/uploads")
                {
                    Uploads.Add(context.Request.QueryString["filename"] + ":" + body);
                    answer = $"{{\"upload\":{{\"token\":\"token{Uploads.Count}\"}}}}";
                }
                else
                {
                    Ticket = JObject.Parse(body);
                    answer = "{\"request\":{\"id\":4711}}";
                }

                context.Response.StatusCode = (int)HttpStatusCode.Created;
                byte[] bytes = Encoding.UTF8.GetBytes(answer);
                context.Response.OutputStream.Write(bytes);
                context.Response.Close();
            }
        }

        public void Dispose() => _listener.Stop();
    }

    [Fact]
    public async Task SendReportFilesATicketWithTheLogAttached()
    {
        using var server = new ZendeskStandIn();
        Environment.SetEnvironmentVariable("AURA_REPORT_SERVER", server.Url);
        string logFile = Path.GetTempFileName();
        ILogger logger = FileLogger.Create<ReporterTests>(logFile);
        logger.LogInformation("slicing crashed");

        string id = await ReportSender.SendReport(new Report
        {
            Email = "user@example.org", Body = "It crashed.", Version = "1.2.3", LicenseId = "lic-1",
            MachineSN = "SN42", LogFile = logFile, Edition = "NEAT",
        }, logger);

        Assert.Equal("4711", id);
        Assert.Single(server.Uploads);
        Assert.StartsWith(Path.GetFileName(logFile) + ":", server.Uploads[0]);
        Assert.Contains("slicing crashed", server.Uploads[0]);
        JToken request = server.Ticket["request"];
        Assert.Equal("user@example.org", (string)request["requester"]["email"]);
        Assert.Equal("token1", (string)request["comment"]["uploads"][0]);
        Assert.Contains("Aura Version: 1.2.3", (string)request["comment"]["body"]);
        Assert.Contains(request["custom_fields"], f => (long)f["id"] == 10223605868687 && (string)f["value"] == "SN42");
    }

    [Fact]
    public async Task SendReportAnswersNoneWhenTheServerCannotBeReached()
    {
        string url;
        using (var server = new ZendeskStandIn()) { url = server.Url; }
        Environment.SetEnvironmentVariable("AURA_REPORT_SERVER", url);

        string id = await ReportSender.SendReport(new Report { Email = "user@example.org", Body = "x" },
            FileLogger.Create<ReporterTests>(Path.GetTempFileName()));

        Assert.Equal("NONE", id);
    }

    // the GUI's support tab: no ticket filed is a failure that keeps the message; a ticket clears it
    [Fact]
    public async Task SupportTabKeepsTheMessageUntilATicketIsFiled()
    {
        string url;
        using (var down = new ZendeskStandIn()) { url = down.Url; }
        Environment.SetEnvironmentVariable("AURA_REPORT_SERVER", url);
        var vm = new SendReportVM(new LicenseManager(), "2.6.2.7") { Email = "user@example.org", Body = "It crashed." };
        License.Edition = Edition.OPEN;
        async Task Send()
        {
            var sent = new TaskCompletionSource();
            vm.PropertyChanged += (_, e) => { if (e.PropertyName == nameof(vm.IsSending) && !vm.IsSending) sent.TrySetResult(); };
            vm.SendCommand.Execute();
            await sent.Task.WaitAsync(TimeSpan.FromSeconds(30));
        }

        await Send();
        Assert.Equal(LocalizationProvider.Instance.GetString("Support", "ReportFailed"), vm.Status);
        Assert.Equal("It crashed.", vm.Body);

        using var server = new ZendeskStandIn();
        Environment.SetEnvironmentVariable("AURA_REPORT_SERVER", server.Url);
        await Send();
        Assert.Equal(LocalizationProvider.Instance.GetString("Support", "ReportSent") + " 4711", vm.Status);
        Assert.Equal("", vm.Body);
    }
}
