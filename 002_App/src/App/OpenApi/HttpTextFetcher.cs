/*
 * Fetches text over HTTP through one reused HttpClient with a 30-second timeout; disposing the
 * fetcher disposes the client.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using App.Documents;

namespace App.OpenApi;

internal class HttpTextFetcher : IAsyncTextReader, IDisposable
{
    private readonly HttpClient _httpClient;

    public HttpTextFetcher()
    {
        _httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
    }

    public Task<string> FetchTextAsync(string url)
    {
        // Non-success status codes make GetStringAsync throw HttpRequestException.
        return _httpClient.GetStringAsync(url);
    }

    public void Dispose()
    {
        _httpClient?.Dispose();
    }
}
