/*
 * A thin wrapper over the authenticated HttpClient for account deletion. It starts, verifies and
 * cancels by POST, and reads the user's status and the admin pending list by GET. Every POST
 * answer goes through ResultOf, which reads the body whatever the status code. The GETs use
 * GetFromJsonAsync, which throws on a non-success status.
 */
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using OgrenciYurduTakipMobil.Helpers;
using OgrenciYurduTakipMobil.Models;

namespace OgrenciYurduTakipMobil.Services;

public class AccountDeletionApiService
{
    private readonly AuthenticatedApiClient _apiClient;

    public AccountDeletionApiService(AuthenticatedApiClient apiClient)
    {
        _apiClient = apiClient;
    }

    /// <summary>Sends a verification code to the e-mail address.</summary>
    public Task<AccountDeletionResultDto> StartAsync(AccountDeletionStartRequestDto request) =>
        ResultOf(_apiClient.Client.PostAsJsonAsync("api/account-deletion/start", request));

    /// <summary>A right code makes the deletion pending until its EffectiveAt.</summary>
    public Task<AccountDeletionResultDto> VerifyAsync(AccountDeletionVerifyRequestDto request) =>
        ResultOf(_apiClient.Client.PostAsJsonAsync("api/account-deletion/verify", request));

    /// <summary>
    /// Posts with no body.
    /// </summary>
    public Task<AccountDeletionResultDto> CancelAsync() =>
        ResultOf(_apiClient.Client.PostAsync("api/account-deletion/cancel", null));

    /// <summary>
    /// A JSON "null" body still gives null here, despite the type.
    /// </summary>
    public async Task<AccountDeletionStatusDto> GetStatusAsync() =>
        (await _apiClient.Client.GetFromJsonAsync<AccountDeletionStatusDto>("api/account-deletion"))!;

    public async Task<AdminPendingDeletionListDto> GetPendingDeletionsAsync() =>
        (await _apiClient.Client.GetFromJsonAsync<AdminPendingDeletionListDto>("api/admin/deletions"))!;

    /// <summary>A refused step answers 400 with its message, read like a success.</summary>
    private static async Task<AccountDeletionResultDto> ResultOf(Task<HttpResponseMessage> call)
    {
        // The response is disposed once its body is read.
        using var response = await call;
        // The status code is not checked, so an error body must have the result shape.
        return (await response.Content.ReadFromJsonAsync<AccountDeletionResultDto>())!;
    }
}
