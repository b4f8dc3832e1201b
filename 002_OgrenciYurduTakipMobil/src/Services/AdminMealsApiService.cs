using System.Globalization;
using System.Net.Http.Json;
using OgrenciYurduTakipMobil.Models;

namespace OgrenciYurduTakipMobil.Services;

/// <summary>
/// Keeps its AuthenticatedApiClient in a readonly field, assigned only during construction.
/// </summary>
public class AdminMealsApiService
{
    /// <summary>
    /// Readonly, so this reference cannot be replaced after construction.
    /// </summary>
    private readonly AuthenticatedApiClient _apiClient;

    /// <summary>The two meals a menu is entered for; the student menu uses the same names.</summary>
    public static class MealTypes
    {
        public const string Breakfast = "Kahvalti";
        public const string Dinner = "Aksam Yemegi";
    }

    public AdminMealsApiService(AuthenticatedApiClient apiClient)
    {
        _apiClient = apiClient;
    }

    public async Task<AdminMealsPageDto> GetPageAsync(DateTime date, string mealType) =>
        (await _apiClient.Client.GetFromJsonAsync<AdminMealsPageDto>(
            string.Create(CultureInfo.InvariantCulture, $"api/admin/meals?date={date:yyyy-MM-dd}&mealType={Uri.EscapeDataString(mealType)}")))!;

    /// <summary>Both menus of the day; a meal without a menu is null.</summary>
    public async Task<MealMenuDayDto> GetDayMenuAsync(DateTime date) =>
        (await _apiClient.Client.GetFromJsonAsync<MealMenuDayDto>(string.Create(CultureInfo.InvariantCulture, $"api/admin/meals/day?date={date:yyyy-MM-dd}")))!;

    /// <summary>False for a blank or existing name, or an unknown category.</summary>
    public async Task<bool> CreateMealDefinitionAsync(CreateMealDefinitionRequestDto request) =>
        (await _apiClient.Client.PostAsJsonAsync("api/admin/meals/definitions", request)).IsSuccessStatusCode;

    public async Task<bool> RenameMealDefinitionAsync(RenameMealDefinitionRequestDto request) =>
        (await _apiClient.Client.PutAsJsonAsync("api/admin/meals/definitions/rename", request)).IsSuccessStatusCode;

    /// <summary>Creates or replaces the menu of that day and meal, from the meal's slots.</summary>
    public async Task<bool> SaveMenuAsync(SaveDailyMealMenuRequestDto request) =>
        (await _apiClient.Client.PostAsJsonAsync("api/admin/meals/menus", request)).IsSuccessStatusCode;
}
