/*
 * Sends licensing calls to the server at settings.EffectiveServerUrl. Activate, refresh and unbind
 * share PostAsync, which serialises the request with Json.Options and parses an
 * ActivationResponse. The release query returns the raw body text, and DownloadAsync streams a
 * file to disk. Network errors, non-success status codes and timeouts become
 * ServerUnavailableException, and PostAsync reports empty or unparsable replies the same way.
 */
using AthleticsManager.App.Infrastructure;
using AthleticsManager.Licensing;
using System.IO;
using System.Net.Http;
using System.Text;

namespace AthleticsManager.App.Services;

/// <summary>Сервер недоступен или ответ не разобрать.</summary>
public sealed class ServerUnavailableException(string message, Exception? inner = null) : Exception(message, inner);

/// <summary>
/// HTTP-вызовы к серверу лицензий: активация, продление, снятие привязки,
/// сведения о выпуске и загрузка файлов.
/// </summary>
public sealed class LicenseServerClient(HttpClient http, AppSettings settings) : ILicenseServerClient
{
    /// <inheritdoc />
    public Task<ActivationResponse> ActivateAsync(ActivationRequest request, CancellationToken ct = default)
        => PostAsync("api/v1/activate", request, ct);

    /// <inheritdoc />
    public Task<ActivationResponse> RefreshAsync(ActivationRequest request, CancellationToken ct = default)
        => PostAsync("api/v1/refresh", request, ct);

    /// <inheritdoc />
    public Task<ActivationResponse> UnbindAsync(ActivationRequest request, CancellationToken ct = default)
        => PostAsync("api/v1/unbind", request, ct);

    private async Task<ActivationResponse> PostAsync(string route, ActivationRequest request, CancellationToken ct)
    {
        var body = new StringContent(System.Text.Json.JsonSerializer.Serialize(request, Json.Options),
            Encoding.UTF8, "application/json");
        var json = await SendAsync(() => http.PostAsync(Url(route), body, ct)).ConfigureAwait(false);
        try
        {
            // A body that is the JSON literal null deserialises to null and is reported as an
            // empty response.
            return System.Text.Json.JsonSerializer.Deserialize<ActivationResponse>(json, Json.Options)
                ?? throw new ServerUnavailableException(Resources.Strings.Server_EmptyResponse);
        }
        catch (System.Text.Json.JsonException ex)
        {
            // Malformed JSON is reported as a server fault, so JsonException does not reach
            // callers.
            throw new ServerUnavailableException(Resources.Strings.Server_BadResponse, ex);
        }
    }

    /// <inheritdoc />
    public async Task<string?> GetLatestReleaseAsync(CancellationToken ct = default)
    {
        var json = await SendAsync(() => http.GetAsync(Url("api/v1/release"), ct)).ConfigureAwait(false);
        // A blank body means no release information; any other JSON text is returned unparsed for
        // the caller to read.
        return string.IsNullOrWhiteSpace(json) ? null : json;
    }

    /// <inheritdoc />
    public async Task DownloadAsync(string file, string targetPath, CancellationToken ct = default)
    {
        try
        {
            // Установщик весит мегабайты — тащить его в память одним куском нельзя.
            using var response = await http.GetAsync(Url("download/" + Uri.EscapeDataString(file)),
                HttpCompletionOption.ResponseHeadersRead, ct).ConfigureAwait(false);
            // The status is checked before the target file is created, so an error reply leaves no
            // empty file behind.
            response.EnsureSuccessStatusCode();
            using var source = await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
            // File.Create truncates any file already at targetPath.
            using var target = File.Create(targetPath);
            // 81920 is the copy buffer size in bytes, and ct can stop the copy between reads.
            await source.CopyToAsync(target, 81920, ct).ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            throw new ServerUnavailableException(ex.InnerException?.Message ?? ex.Message, ex);
        }
        catch (TaskCanceledException ex)
        {
            // A timeout is reported as one, as in SendAsync.
            throw new ServerUnavailableException(Resources.Strings.Server_Timeout, ex);
        }
    }

    /// <summary>
    /// Relative resolution against the base keeps its last path segment only if the base ends in a
    /// slash; without the slash, the route replaces that segment.
    /// </summary>
    private Uri Url(string route) => new(settings.EffectiveServerUrl, route);

    /// <summary>
    /// Taking a factory starts the request inside the try, so exceptions thrown while sending reach
    /// the catch blocks below.
    /// </summary>
    private static async Task<string> SendAsync(Func<Task<HttpResponseMessage>> send)
    {
        try
        {
            using var response = await send().ConfigureAwait(false);
            // A non-success status raises HttpRequestException, which is translated below.
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            // Наружу уходит причина сети, а не Message обёртки «An error occurred while sending».
            throw new ServerUnavailableException(ex.InnerException?.Message ?? ex.Message, ex);
        }
        catch (TaskCanceledException ex)
        {
            // HttpClient signals a timeout this way, but a cancelled token also lands here and is
            // reported as a timeout.
            throw new ServerUnavailableException(Resources.Strings.Server_Timeout, ex);
        }
    }
}
