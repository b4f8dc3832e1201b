/*
 * Handles admin work on student accounts through the shared authenticated client: the users page,
 * the new-student form, creating, editing and deleting students, password resets, debts and
 * per-student records. Most writes reduce the response to a 2xx check, while CreateStudentAsync
 * reads the body whatever the status. The record methods are generic. GetRecordsAsync and
 * AddRecordAsync address a list by user id and segment, while UpdateRecordAsync and
 * DeleteRecordAsync address one record by its own id under a shared records path, so the segment
 * is no longer needed once a record exists.
 */
using System.Net.Http.Json;
using OgrenciYurduTakipMobil.Models;

namespace OgrenciYurduTakipMobil.Services;

public class AdminUsersApiService
{
    private readonly AuthenticatedApiClient _apiClient;

    public AdminUsersApiService(AuthenticatedApiClient apiClient)
    {
        _apiClient = apiClient;
    }

    /// <summary>
    /// With no id the bare path is used; with id 5 the query becomes selectedUserId=5.
    /// </summary>
    public async Task<AdminUsersPageDto> GetPageAsync(int? selectedUserId = null) =>
        (await _apiClient.Client.GetFromJsonAsync<AdminUsersPageDto>(selectedUserId is null ? "api/admin/users" : $"api/admin/users?selectedUserId={selectedUserId}"))!;

    /// <summary>A free user name and every room's occupancy.</summary>
    public async Task<AdminUsersNewStudentFormDto> GetNewStudentFormAsync() =>
        (await _apiClient.Client.GetFromJsonAsync<AdminUsersNewStudentFormDto>("api/admin/users/new-form"))!;

    /// <summary>A refused student answers 400 with its message, read like a success.</summary>
    public async Task<CreateStudentResultDto> CreateStudentAsync(CreateStudentRequestDto request)
    {
        // PostAsJsonAsync does not throw on 400, so the body is read for both outcomes; the
        // response is disposed once the result is read.
        using var response = await _apiClient.Client.PostAsJsonAsync("api/admin/users", request);
        return (await response.Content.ReadFromJsonAsync<CreateStudentResultDto>())!;
    }

    /// <summary>
    /// The task is passed straight through, so a null body stays null in the nullable result.
    /// </summary>
    public Task<AdminUsersStudentDetailViewModel?> GetStudentDetailAsync(int userId) =>
        _apiClient.Client.GetFromJsonAsync<AdminUsersStudentDetailViewModel>($"api/admin/users/{userId}");

    public async Task<bool> UpdateStudentProfileAsync(int userId, StudentProfileDto profile) =>
        (await _apiClient.Client.PutAsJsonAsync($"api/admin/users/{userId}", profile)).IsSuccessStatusCode;

    /// <summary>False for a password under 6 characters.</summary>
    public async Task<bool> ResetPasswordAsync(int userId, string newPassword) =>
        (await _apiClient.Client.PutAsJsonAsync($"api/admin/users/{userId}/password", new { newPassword })).IsSuccessStatusCode;

    /// <summary>
    /// The amount goes as a JSON object with one amount property; its sign is not checked here.
    /// </summary>
    public async Task<bool> IncreaseMaintenanceDebtAsync(int userId, decimal amount) =>
        (await _apiClient.Client.PostAsJsonAsync($"api/admin/users/{userId}/maintenance-debt", new { amount })).IsSuccessStatusCode;

    public async Task<bool> ClearMaintenanceDebtAsync(int userId) =>
        (await _apiClient.Client.DeleteAsync($"api/admin/users/{userId}/maintenance-debt")).IsSuccessStatusCode;

    public async Task<bool> ClearLaundryDebtAsync(int userId) =>
        (await _apiClient.Client.DeleteAsync($"api/admin/users/{userId}/laundry-debt")).IsSuccessStatusCode;

    public async Task<bool> DeleteStudentAsync(int userId) =>
        (await _apiClient.Client.DeleteAsync($"api/admin/users/{userId}")).IsSuccessStatusCode;

    /// <summary>
    /// A student's records of one segment ("notes", "attendance" or "late", as the records page names
    /// them), read as AdminUsersStudentNoteItemViewModel, AdminUsersAttendanceItemViewModel or
    /// AdminUsersLateRecordItemViewModel. The server adds Id, CreatedAt and UpdatedAt.
    /// </summary>
    public async Task<List<T>> GetRecordsAsync<T>(int userId, string segment) =>
        (await _apiClient.Client.GetFromJsonAsync<List<T>>($"api/admin/users/{userId}/{segment}"))!;

    public async Task<bool> AddRecordAsync<T>(int userId, string segment, T record) =>
        (await _apiClient.Client.PostAsJsonAsync($"api/admin/users/{userId}/{segment}", record)).IsSuccessStatusCode;

    /// <summary>
    /// The path carries only the record id, so nothing here says which segment the record belongs
    /// to.
    /// </summary>
    public async Task<bool> UpdateRecordAsync<T>(int recordId, T record) =>
        (await _apiClient.Client.PutAsJsonAsync($"api/admin/records/{recordId}", record)).IsSuccessStatusCode;

    public async Task<bool> DeleteRecordAsync(int recordId) =>
        (await _apiClient.Client.DeleteAsync($"api/admin/records/{recordId}")).IsSuccessStatusCode;
}
