/*
 * Signs users in through the same shared client the other services use, posting the credentials as
 * JSON.
 */
using System.Net.Http.Json;
using OgrenciYurduTakipMobil.Models;

namespace OgrenciYurduTakipMobil.Services;

public class AuthApiService
{
    private readonly AuthenticatedApiClient _authenticatedClient;

    public AuthApiService(AuthenticatedApiClient authenticatedClient)
    {
        _authenticatedClient = authenticatedClient;
    }

    /// <summary>
    /// Signs in. A wrong user name or password is a 401 and gives null.
    /// </summary>
    public async Task<LoginResultDto?> LoginAsync(string username, string password)
    {
        using var response = await _authenticatedClient.Client.PostAsJsonAsync("api/auth/login", new { username, password });
        // 401 is checked before EnsureSuccessStatusCode, so bad credentials give null; any other
        // failure status throws HttpRequestException.
        if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
            return null;
        response.EnsureSuccessStatusCode();
        // A JSON null body also comes back as null.
        return await response.Content.ReadFromJsonAsync<LoginResultDto>();
    }
}
