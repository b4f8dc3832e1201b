/*
 * Fetches the student's menu for one day and one meal type.
 */
using System.Globalization;
using System.Net.Http.Json;
using OgrenciYurduTakipMobil.Models;

namespace OgrenciYurduTakipMobil.Services;

public class StudentMealsApiService
{
    private readonly AuthenticatedApiClient _apiClient;

    public StudentMealsApiService(AuthenticatedApiClient apiClient)
    {
        _apiClient = apiClient;
    }

    /// <summary>
    /// The date is formatted yyyy-MM-dd under the invariant culture, so the device culture cannot
    /// change it. The meal type is URL-escaped because a name such as Aksam Yemegi holds a space.
    /// </summary>
    public async Task<StudentMealsPageDto> GetMenuAsync(DateTime date, string mealType) =>
        (await _apiClient.Client.GetFromJsonAsync<StudentMealsPageDto>(
            string.Create(CultureInfo.InvariantCulture, $"api/student/meals?date={date:yyyy-MM-dd}&mealType={Uri.EscapeDataString(mealType)}")))!;
}
