/*
 * Sends support requests and file attachments to a Zendesk server. AnonymousApiClient serves as
 * the library's IZendeskApiClient and creates HttpClients whose handler chain logs through
 * LoggingHandler. AnonymousRequestResource and the library's AttachmentsResource send their calls
 * through those clients. An upload yields a token, and a request is posted as JSON under a
 * "request" key, with the sender's name and email.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http;
using System.Threading.Tasks;
using System;
using ZendeskApi.Client;
using ZendeskApi.Client.Models;
using System.Net.Http.Json;
using System.Diagnostics.CodeAnalysis;

namespace Reporter.AnonymousApi;

/// <summary>
/// Serialized as the requester object with "name" and "email" keys, so the request names its sender
/// directly.
/// </summary>
public class Requester
{
    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("email")]
    public string Email { get; set; }

    public Requester(string name, string email)
    {
        Name = name;
        Email = email;
    }
}


public class AnonymousRequest : Request
{
    [JsonProperty("requester")]
    public Requester Requester { get; set; }
}

class RequestCreateAnonymousRequest
{
    public RequestCreateAnonymousRequest(AnonymousRequest request)
    {
        Request = request;
    }

    [JsonProperty("request")]
    public AnonymousRequest Request { get; set; }
}

public class AnonymousRequestResource : ZendeskApi.Client.Resources.RequestsResource
{
    public AnonymousRequestResource(IZendeskApiClient apiClient, ILogger logger) : base(apiClient, logger) { }

    /// <summary>
    /// Posts the wrapped request to api/v2/requests, passing Created as the expected status. It
    /// returns the Request from the response, or null when the response object is null.
    /// </summary>
    public async Task<Request> CreateAsync(AnonymousRequest request, CancellationToken cancellationToken = default)
    {
        var result = await CreateAsync<
            ZendeskApi.Client.Responses.RequestResponse,
            RequestCreateAnonymousRequest>(
            "api/v2/requests",
            new RequestCreateAnonymousRequest(request),
            "create-request",
            HttpStatusCode.Created,
            nameof(CreateAsync),
            cancellationToken);

        return result?.Request;
    }
}



public class AnonymousApiClient : IZendeskApiClient
{
    private readonly Func<HttpMessageHandler> _httpMessageHandlerFactory;
    private ILogger _logger;

    public AnonymousApiClient(ILogger logger)
    {
        // Each factory call builds a fresh HttpClientHandler, so every HttpClient gets its own
        // handler chain. Gzip and deflate are set only where the handler supports them.
        _httpMessageHandlerFactory = () =>
        {
            var innerHandler = new HttpClientHandler();

            if (innerHandler.SupportsAutomaticDecompression)
            {
                innerHandler.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            }

            return innerHandler;
        };

        _logger = logger;

    }

    public HttpClient CreateClient(string resource = null)
    {
        // the setting AURA_REPORT_SERVER points the reports at another Zendesk server (a local one in tests)
        string uri = Environment.GetEnvironmentVariable("AURA_REPORT_SERVER") ?? "https://belmetohelp.zendesk.com";
        return CreateClientImpl(uri, resource);
    }

    public HttpClient CreateServiceStatusClient()
    {
        const string uri = "https://status.zendesk.com";
        return CreateClientImpl(uri);
    }

    /// <summary>
    /// With uri U and resource "/attachments/", the trim gives "attachments", the slash is added
    /// back, and the base becomes U/attachments/. A null or empty resource gives U/. The trailing
    /// slash makes relative paths append rather than replace the last segment. Each client also
    /// gets a five-second timeout.
    /// </summary>
    public HttpClient CreateClientImpl(string uri, string resource = null)
    {
        resource = resource?.Trim('/');

        if (!string.IsNullOrEmpty(resource))
        {
            resource = resource + "/";
        }

        var httpClient = new HttpClient(new LoggingHandler(_httpMessageHandlerFactory(), _logger))
        {
            BaseAddress = new Uri(uri + "/" + resource),
            DefaultRequestHeaders =
                {
                    Accept = { new MediaTypeWithQualityHeaderValue("application/json") }
                },
            Timeout = new TimeSpan(0, 0, 5)
        };

        return httpClient;
    }

    /// <summary>
    /// Returns the token from the upload response, or null after logging any exception from the
    /// upload. Opening the file sits outside the try, so an exception from OpenRead reaches the
    /// caller.
    /// </summary>
    public async Task<string> UploadAttachment(string path, ILogger logger, CancellationToken ct = default)
    {
        using FileStream stream = System.IO.File.OpenRead(path);

        ZendeskApi.Client.Resources.AttachmentsResource resource = new(this, logger);

        try
        {
            return (await resource.UploadAsync(System.IO.Path.GetFileName(path), stream, null, ct)).Token;
        }
        catch (Exception e)
        {
            logger.LogException(e);
        }

        return null;
    }
}
