using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using OgrenciYurduTakipMobil.Helpers;
using OgrenciYurduTakipMobil.Models;

namespace OgrenciYurduTakipMobil.Services;

public class AccountDeletionApiService
{
    private readonly AuthenticatedApiClient _apiClient;
}
