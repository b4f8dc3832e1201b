using System.Net.Http.Json;
using OgrenciYurduTakipMobil.Models;

namespace OgrenciYurduTakipMobil.Services;

/// <summary>
/// Keeps its AuthenticatedApiClient in a readonly field, assigned only during construction.
/// </summary>
public class StudentWeekendLeaveApiService
{
    /// <summary>
    /// Readonly, so this reference cannot be replaced after construction.
    /// </summary>
    private readonly AuthenticatedApiClient _apiClient;

    public StudentWeekendLeaveApiService(AuthenticatedApiClient apiClient)
    {
        _apiClient = apiClient;
    }

    /// <summary>The calendar (which days can be picked) and the student's upcoming leaves.</summary>
    public async Task<StudentWeekendLeaveMyRequestsDto> GetMyRequestsAsync() =>
        (await _apiClient.Client.GetFromJsonAsync<StudentWeekendLeaveMyRequestsDto>("api/student/weekend-leave"))!;

    public Task<WeekendLeaveApiResult> CreateAsync(DateTime departureDate, DateTime returnDate, string destination) =>
        ResultOf(_apiClient.Client.PostAsJsonAsync("api/student/weekend-leave",
            new StudentWeekendLeaveSaveRequestDto { DepartureDate = departureDate, ReturnDate = returnDate, Destination = destination }));

    public Task<WeekendLeaveApiResult> UpdateAsync(int leaveId, DateTime departureDate, DateTime returnDate, string destination) =>
        ResultOf(_apiClient.Client.PutAsJsonAsync($"api/student/weekend-leave/{leaveId}",
            new StudentWeekendLeaveUpdateRequestDto { LeaveId = leaveId, DepartureDate = departureDate, ReturnDate = returnDate, Destination = destination }));

    public Task<WeekendLeaveApiResult> DeleteAsync(int leaveId) =>
        ResultOf(_apiClient.Client.DeleteAsync($"api/student/weekend-leave/{leaveId}"));

    /// <summary>
    /// Number of the student's leaves not yet over. showActivity is the caller's busy-indicator
    /// choice; the request is the same.
    /// </summary>
    public Task<int> GetMyReservationCountAsync(bool showActivity) =>
        _apiClient.Client.GetFromJsonAsync<int>("api/student/weekend-leave/count");

    /// <summary>A refused leave answers 400 with the rule's message, read like a success.</summary>
    private static async Task<WeekendLeaveApiResult> ResultOf(Task<HttpResponseMessage> call)
    {
        using var response = await call;
        var result = await response.Content.ReadFromJsonAsync<StudentWeekendLeaveActionResultDto>();
        return new WeekendLeaveApiResult(result!.Success, result.Message);
    }
}

/// <summary>Outcome of a weekend-leave save or delete, with the server's message.</summary>
public record WeekendLeaveApiResult(bool Success, string Message);
