namespace SOLNOTEC.Support
{
  using System;
  using System.Net;
  using System.Net.Http;
  using System.Net.Http.Headers;
  using System.Text;
  using Newtonsoft.Json;

  /// <summary>
  /// One HTTP session against a base address, with JSON bodies.
  /// </summary>
  public class SOLNOTECHttp : IDisposable
  {
    /// <summary>Diagnostic trace.</summary>
    public Action<string> onConsole;

    /// <summary>Reports a failure together with what was being done.</summary>
    public Action<string, Exception> onException;

    /// <summary>The connection.</summary>
    private readonly HttpClient client;

    /// <summary>The base address.</summary>
    private Uri baseUrl;

    /// <summary>The action name, for the trace.</summary>
    private string action = string.Empty;

    /// <summary>The last response.</summary>
    private HttpResponseMessage response;

    /// <summary>
    /// Initialises the session.
    /// </summary>
    /// <param name="useCookies">Whether cookies are kept between requests.</param>
    /// <param name="acceptAnyCertificate">Whether a certificate the machine doesn't trust is accepted.</param>
    public SOLNOTECHttp(bool useCookies, bool acceptAnyCertificate)
    {
      HttpClientHandler handler = new HttpClientHandler() { UseCookies = useCookies };

      if (acceptAnyCertificate)
        handler.ServerCertificateCustomValidationCallback = (message, certificate, chain, errors) => true;

      client = new HttpClient(handler);
    }

    /// <summary>Gets the last response: null when nothing answered, RequestTimeout on a timeout.</summary>
    public HttpResponseMessage Response
    {
      get
      {
        return response;
      }
    }

    /// <summary>
    /// Sets the base address and the timeout.
    /// </summary>
    /// <param name="baseUrl">The base address.</param>
    /// <param name="timeoutSeconds">The timeout of each request.</param>
    /// <param name="action">The action name, for the trace.</param>
    public void Link(string baseUrl, int timeoutSeconds, string action)
    {
      onConsole?.Invoke("SOLNOTECHttp.Link " + action + " " + baseUrl);
      this.baseUrl = new Uri(baseUrl);
      this.action = action;
      client.Timeout = TimeSpan.FromSeconds(timeoutSeconds);
    }

    /// <summary>
    /// Sends the bearer token with every later request.
    /// </summary>
    /// <param name="token">The token.</param>
    public void AddBearerAuthentication(string token)
    {
      client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
    }

    /// <summary>
    /// Posts a JSON body and decodes the JSON answer.
    /// </summary>
    /// <typeparam name="T">The answer's type.</typeparam>
    /// <param name="path">The path below the base address.</param>
    /// <param name="body">The body.</param>
    /// <param name="attempts">How often to send while nothing answers.</param>
    /// <returns>The answer, or default when it failed.</returns>
    public T postJSON<T>(string path, object body, int attempts)
    {
      string json = JsonConvert.SerializeObject(body);

      return decode<T>(send(() => new HttpRequestMessage(HttpMethod.Post, new Uri(baseUrl, path)) { Content = new StringContent(json, Encoding.UTF8, "application/json") }, attempts));
    }

    /// <summary>
    /// Gets and decodes a JSON answer.
    /// </summary>
    /// <typeparam name="T">The answer's type.</typeparam>
    /// <param name="path">The path below the base address.</param>
    /// <param name="attempts">How often to send while nothing answers.</param>
    /// <returns>The answer, or default when it failed.</returns>
    public T getJSON<T>(string path, int attempts)
    {
      return decode<T>(getString(path, attempts));
    }

    /// <summary>
    /// Gets a page.
    /// </summary>
    /// <param name="pathAndQuery">The path and query below the base address.</param>
    /// <param name="attempts">How often to send while nothing answers.</param>
    /// <returns>The page, whatever its status; null when nothing came back.</returns>
    public string getString(string pathAndQuery, int attempts)
    {
      return send(() => new HttpRequestMessage(HttpMethod.Get, new Uri(baseUrl, pathAndQuery)), attempts);
    }

    /// <summary>
    /// Sends a request until something answers or the attempts run out.
    /// </summary>
    /// <param name="request">Makes the request.</param>
    /// <param name="attempts">How often to send.</param>
    /// <returns>The body, or null when nothing came back.</returns>
    private string send(Func<HttpRequestMessage> request, int attempts)
    {
      for (int attempt = 0; attempt < Math.Max(attempts, 1); attempt++)
      {
        HttpRequestMessage message = request();

        response?.Dispose();
        response = null;

        try
        {
          response = client.SendAsync(message).GetAwaiter().GetResult();
          string body = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();

          onConsole?.Invoke("SOLNOTECHttp " + action + " " + message.Method + " " + message.RequestUri.PathAndQuery + " " + (int)response.StatusCode);
          return body;
        }
        catch (OperationCanceledException ex)
        {
          response = new HttpResponseMessage(HttpStatusCode.RequestTimeout);
          onException?.Invoke("SOLNOTECHttp " + action + " " + message.RequestUri, ex);
        }
        catch (HttpRequestException ex)
        {
          onException?.Invoke("SOLNOTECHttp " + action + " " + message.RequestUri, ex);
        }
      }

      return null;
    }

    /// <summary>
    /// Decodes the JSON of a successful answer.
    /// </summary>
    /// <typeparam name="T">The answer's type.</typeparam>
    /// <param name="body">The body.</param>
    /// <returns>The answer, or default.</returns>
    private T decode<T>(string body)
    {
      if (body == null || response == null || !response.IsSuccessStatusCode)
        return default(T);

      try
      {
        return JsonConvert.DeserializeObject<T>(body);
      }
      catch (JsonException ex)
      {
        onException?.Invoke("SOLNOTECHttp " + action + " decode", ex);
      }

      return default(T);
    }

    /// <summary>Closes the session.</summary>
    public void Dispose()
    {
      response?.Dispose();
      client.Dispose();
    }
  }
}
