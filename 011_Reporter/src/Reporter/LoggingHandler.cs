/*
 * Wraps an inner HTTP handler and logs each request and response at Debug level, and their bodies
 * at Trace level.
 */
using Microsoft.Extensions.Logging;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Reporter.AnonymousApi;

[ExcludeFromCodeCoverage]
public class LoggingHandler : DelegatingHandler
{
    private ILogger _logger;

    public LoggingHandler(HttpMessageHandler innerHandler, ILogger logger) : base(innerHandler) {
        _logger = logger;
    }

    protected async override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        _logger.LogDebug("Request: " + request.ToString());
        if (request.Content is not null)
        {
            // The request body is read as a string before the request is passed to the inner
            // handler.
            _logger.LogTrace("Content: "+await request.Content.ReadAsStringAsync());
        }

        var response = await base.SendAsync(request, cancellationToken);
        _logger.LogDebug("Response: " + response.ToString());
        if (response.Content is not null)
        {
            // The response body is logged without a label, after the inner handler has returned.
            _logger.LogTrace(await response.Content.ReadAsStringAsync());
        }
        return response;
    }
}
