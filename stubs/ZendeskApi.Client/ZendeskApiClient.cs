// Stand-in for the ZendeskApi.Client library (not served by any registry): the client interface,
// the ticket models and the two resources the Reporter calls. The resources send JSON and file
// uploads over HTTP to the base address of the client that IZendeskApiClient.CreateClient gives,
// and read the server's JSON answers.

using System.Net;
using System.Net.Http.Headers;
using System.Text;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using ZendeskApi.Client.Models;

namespace ZendeskApi.Client
{
    public interface IZendeskApiClient
    {
        HttpClient CreateClient(string resource = null);
    }

    public class ZendeskRequestException : Exception
    {
        public ZendeskRequestException(string message) : base(message) { }
    }
}

namespace ZendeskApi.Client.Models
{
    public class Request
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("subject")]
        public string Subject { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("comment")]
        public TicketComment Comment { get; set; }

        [JsonProperty("custom_fields")]
        public CustomFields CustomFields { get; set; }

        [JsonProperty("via")]
        public Via Via { get; set; }
    }

    public class Via
    {
        [JsonProperty("channel")]
        public string Channel { get; set; }

        [JsonProperty("source")]
        public ViaSource Source { get; set; }
    }

    public class ViaSource
    {
        [JsonProperty("from")]
        public object From { get; set; }
    }

    public class TicketComment
    {
        [JsonProperty("body")]
        public string Body { get; set; }

        [JsonProperty("via")]
        public Via Via { get; set; }

        [JsonProperty("uploads")]
        public List<string> Uploads { get; set; } = new();

        public void AddAttachmentToComment(string token) => Uploads.Add(token);
    }

    public class CustomField
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("value")]
        public object Value { get; set; }
    }

    /// <summary>Custom ticket fields, set by field id; sent as a list of id/value pairs.</summary>
    public class CustomFields : List<CustomField>
    {
        public object this[long id]
        {
            get => Find(f => f.Id == id)?.Value;
            set
            {
                RemoveAll(f => f.Id == id);
                Add(new CustomField { Id = id, Value = value });
            }
        }
    }

    public class Upload
    {
        [JsonProperty("token")]
        public string Token { get; set; }
    }
}

namespace ZendeskApi.Client.Responses
{
    public class RequestResponse
    {
        [JsonProperty("request")]
        public Request Request { get; set; }
    }

    public class UploadResponse
    {
        [JsonProperty("upload")]
        public Upload Upload { get; set; }
    }
}

namespace ZendeskApi.Client.Resources
{
    public class RequestsResource
    {
        private readonly IZendeskApiClient _apiClient;
        private readonly ILogger _logger;

        public RequestsResource(IZendeskApiClient apiClient, ILogger logger)
        {
            _apiClient = apiClient;
            _logger = logger;
        }

        protected async Task<TResponse> CreateAsync<TResponse, TRequest>(string resource, TRequest item, string docs,
            HttpStatusCode expectedStatusCode, string scope, CancellationToken cancellationToken = default)
        {
            using HttpClient client = _apiClient.CreateClient();
            string json = JsonConvert.SerializeObject(item, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            using var content = new StringContent(json, Encoding.UTF8, "application/json");
            using HttpResponseMessage response = await client.PostAsync(resource, content, cancellationToken);
            string answer = await response.Content.ReadAsStringAsync(cancellationToken);
            if (response.StatusCode != expectedStatusCode)
            {
                throw new ZendeskRequestException($"{scope}: {(int)response.StatusCode} {response.ReasonPhrase} (see {docs}): {answer}");
            }

            _logger?.LogDebug("{Scope}: {Status}", scope, response.StatusCode);
            return JsonConvert.DeserializeObject<TResponse>(answer);
        }
    }

    public class AttachmentsResource
    {
        private readonly IZendeskApiClient _apiClient;
        private readonly ILogger _logger;

        public AttachmentsResource(IZendeskApiClient apiClient, ILogger logger)
        {
            _apiClient = apiClient;
            _logger = logger;
        }

        public async Task<Upload> UploadAsync(string fileName, Stream inputStream, string token = null, CancellationToken cancellationToken = default)
        {
            using HttpClient client = _apiClient.CreateClient();
            string resource = "api/v2/uploads?filename=" + Uri.EscapeDataString(fileName);
            if (!string.IsNullOrEmpty(token))
            {
                resource += "&token=" + Uri.EscapeDataString(token);
            }

            using var content = new StreamContent(inputStream);
            content.Headers.ContentType = new MediaTypeHeaderValue("application/binary");
            using HttpResponseMessage response = await client.PostAsync(resource, content, cancellationToken);
            string answer = await response.Content.ReadAsStringAsync(cancellationToken);
            if (response.StatusCode != HttpStatusCode.Created)
            {
                throw new ZendeskRequestException($"upload {fileName}: {(int)response.StatusCode} {response.ReasonPhrase}: {answer}");
            }

            _logger?.LogDebug("Uploaded {File}", fileName);
            return JsonConvert.DeserializeObject<Responses.UploadResponse>(answer)?.Upload;
        }
    }
}
