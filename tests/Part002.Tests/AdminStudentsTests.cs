/*
 * Drives the admin's student management through the app host: the student list and its search,
 * registering a student, and the student detail page with password reset, debts, profile edit and
 * deletion. It also covers the records page with its four segments, the rooms grid, and the
 * pending account deletions. Tests that need a throwaway student create it with NewStudent through
 * the admin's API services and delete it at the end. They switch sessions with host.As to confirm
 * a change from the student's own login.
 */
using System.Text.RegularExpressions;
using Microsoft.Extensions.DependencyInjection;
using OgrenciYurduTakipMobil.Models;
using OgrenciYurduTakipMobil.Pages;
using OgrenciYurduTakipMobil.Services;
using OgrenciYurduTakipMobil.ViewModels;
using OgrenciYurduTakipMobil.Views.Admin;
using OgrenciYurduTakipMobil.Views.Bina;
using Xunit;

namespace Part002.Tests;

/// <summary>The admin's students, student detail and records, rooms and pending deletions, from the admin's login and tab.</summary>
public class AdminStudentsTests
{
    /// <summary>Registers a student in room 102 through the admin's services (the session must be the admin's).</summary>
    static async Task<(int Id, string User, string Name)> NewStudent(MauiHost.Host host)
    {
        // The server's new-student form supplies the generated username. The same password is sent
        // twice so the match check passes. If creation returns no UserId, reading .Value of the
        // null value throws InvalidOperationException.
        var users = host.Service<AdminUsersApiService>();
        var user = (await users.GetNewStudentFormAsync()).GeneratedUsername;
        var result = await users.CreateStudentAsync(new() { GeneratedUsername = user, FullName = "Deneme " + user, RoomNumber = "102", Password = "deneme1", ConfirmPassword = "deneme1" });
        return (result.UserId!.Value, user, "Deneme " + user);
    }

    [Fact]
    public async Task Search_finds_a_student_or_shows_the_empty_state_and_a_registered_student_logs_in()
    {
        using var host = Dorm.Start();
        host.Open("admin", "admin123", "Öğrenciler");
        Assert.IsType<AdminUsersPage>(host.CurrentPage);
        var vm = host.Vm<AdminUsersPageViewModel>();
        // Before any search, the list holds only Ayşe Yılmaz.
        Assert.Equal(["Ayşe Yılmaz"], vm.FilteredStudents.Select(s => s.FullName));
        // Typing filters at once with no search tap, and the empty-state text appears only when
        // nothing matches.
        Assert.DoesNotContain("Aramaya uyan öğrenci yok.", host.Run("type \"Öğrenci ara\" ayşe"));
        Assert.Contains("Aramaya uyan öğrenci yok.", host.Run("type \"Öğrenci ara\" zzz"));
        Assert.True(vm.HasNoResults);

        // The username is generated when the form opens, and it is kept to compare with the
        // success message.
        host.Run("tap \"Yeni öğrenci\"");
        var user = vm.GeneratedUsername!;
        host.Run("type \"Ad soyad\" Kayıt Deneme");
        host.Run("tap \"Şifre üret\"");
        host.Run("tap 201");
        var screen = host.Run("tap Kaydet");
        Assert.Contains($"Öğrenci kaydedildi. Kullanıcı adı: {user}, şifre: {vm.NewStudentPassword}", screen);
        // A successful login with the generated password shows the account works.
        Assert.NotNull(await host.Service<AuthApiService>().LoginAsync(user, vm.NewStudentPassword!));
        var created = vm.Students.Single(s => s.FullName == "Kayıt Deneme");
        Assert.Equal("201", created.RoomNumber);
        await host.Service<AdminUsersApiService>().DeleteStudentAsync(created.UserId);
    }

    [Fact]
    public void Search_matches_name_room_or_department_in_any_case_and_the_form_shows_the_servers_refusal()
    {
        using var host = Dorm.Start();
        host.Open("admin", "admin123", "Öğrenciler");
        var vm = host.Vm<AdminUsersPageViewModel>();
        var ayse = vm.Students.Single(s => s.FullName == "Ayşe Yılmaz");
        // The terms are the name in upper case, the room number and the department in lower case,
        // so matching ignores case across all three fields.
        foreach (var term in new[] { "AYŞE", ayse.RoomNumber, ayse.Department.ToLowerInvariant() })
        {
            vm.SearchText = term;
            Assert.Contains(vm.FilteredStudents, s => s.FullName == "Ayşe Yılmaz");
        }
        host.Run("tap \"Yeni öğrenci\"");
        host.Run("tap \"Şifre üret\"");
        var first = vm.NewStudentPassword;
        host.Run("tap \"Şifre üret\"");
        // A generated password has eight characters from the regex's set, which leaves out i, l,
        // o, I, O, 0 and 1. Two generations in a row differ.
        Assert.Matches("^[a-hjkmnp-zA-HJ-NP-Z2-9]{8}$", vm.NewStudentPassword);
        Assert.NotEqual(first, vm.NewStudentPassword);
        host.Run("type \"Ad soyad\" Eksik Şifre");
        host.Run("tap 102");
        // Only the confirmation is replaced, so the two passwords differ. The refusal keeps the
        // form open.
        host.Run("type \"Şifre tekrar\" baska1");
        Assert.Contains("Şifreler eşleşmiyor.", host.Run("tap Kaydet"));
        Assert.True(vm.IsCreateStudentFormOpen);
    }

    [Fact]
    public async Task A_student_gets_a_new_password_debt_changes_a_profile_edit_and_is_deleted()
    {
        using var host = Dorm.Start();
        host.Open("admin", "admin123", "Öğrenciler");
        var (id, user, name) = await NewStudent(host);
        // The student was created through the service, so the list needs a refresh before the row
        // can be tapped.
        host.Run("tap Yenile");
        host.Run("tap \"" + name + "\"");
        Assert.IsType<StudentManagementPage>(host.CurrentPage);
        var vm = host.Vm<AdminStudentDetailPageViewModel>();
        Assert.Contains("102", host.Run("wait"));

        host.Run("tap İşlemler");
        host.Run("tap \"Şifre sıfırla\"");
        host.Run("tap \"Şifre üret\"");
        Assert.Contains("Şifre güncellendi.", host.Run("tap \"Şifreyi güncelle\""));
        // The new password is read from the view model and proven by logging in with it.
        var password = vm.PasswordResetNew;
        Assert.NotNull(await host.Service<AuthApiService>().LoginAsync(user, password));

        host.Run("tap \"Aidat borcu ekle\"");
        host.Run("type Tutar 150");
        Assert.Contains("Toplam borç: ₺150", host.Run("tap Ekle"));
        host.Run("tap İşlemler");
        host.Run("tap Düzenle");
        Assert.IsType<EditStudentProfilePage>(host.CurrentPage);
        Assert.Contains("entry [Oda] = \"102\"", host.Run("wait"));
        host.Run("type Telefon 05551112233");
        // The laundry debt is set in the profile edit. The total becomes 150 + 40 = ₺190.
        host.Run("type \"Çamaşır borcu\" 40");
        host.Run("tap Kaydet");
        Assert.IsType<StudentManagementPage>(host.CurrentPage);
        Assert.Contains("Telefon: 05551112233", host.Run("wait"));
        Assert.Equal("₺190", vm.TotalDebtText);

        var admin = host.Service<UserSessionService>().Token;
        host.As(user, password);
        var profile = (await host.Service<StudentApiService>().GetProfileAsync())!;
        Assert.Equal((150m, 40m, "05551112233"), (profile.MaintenanceDebt, profile.LaundryDebt, profile.Phone));
        host.Service<UserSessionService>().SetSession(1, "Yurt Müdürü", "Admin", admin!, false);

        // Resetting both debts leaves none, so HasAnyDebt turns false.
        host.Run("tap \"Aidat borcunu sıfırla\"");
        host.Run("tap \"Çamaşır borcunu sıfırla\"");
        Assert.False(vm.HasAnyDebt);
        host.Run("tap İşlemler");
        Assert.Contains("Profili sil", host.Run("tap \"Profili sil\""));
        host.Run("tap Sil");
        Assert.IsType<AdminUsersPage>(host.CurrentPage);
        Assert.DoesNotContain(name, host.Run("wait"));
        // After deletion the student's login fails and returns null.
        Assert.Null(await host.Service<AuthApiService>().LoginAsync(user, password));
    }

    [Fact]
    public void A_note_an_attendance_a_late_arrival_and_a_late_payment_are_added_edited_and_deleted()
    {
        using var host = Dorm.Start();
        host.Open("admin", "admin123", "Öğrenciler");
        host.Run("tap \"Ayşe Yılmaz\"");
        host.Run("tap Tutanaklar");
        Assert.IsType<AdminTutanaklarPage>(host.CurrentPage);
        var vm = host.Vm<AdminTutanaklarPageViewModel>();
        Assert.Contains("\n101 · ", host.Run("wait"));

        // Segment switches to a segment, opens its create form, runs each field command, adds the
        // record and taps Düzenle on it, leaving the caller in that record's edit form.
        void Segment(string button, string create, string add, params string[] fields)
        {
            host.Run("tap \"" + button + "\"");
            host.Run("tap \"" + create + "\"");
            foreach (var field in fields)
                host.Run(field);
            host.Run("tap \"" + add + "\"");
            host.Run("tap Düzenle");
        }
        Segment("Notlar", "Yeni not", "Notu ekle", "type \"Not başlığı\" Gürültü");
        host.Run("type Başlık Gece gürültüsü");
        host.Run("tap Kaydet");
        Assert.Equal("Gece gürültüsü", vm.Notes.Single().Item.Title);
        // UpdatedAt is set only once the record has been edited.
        Assert.NotNull(vm.Notes.Single().Item.UpdatedAt);
        host.Run("tap Sil");
        Assert.False(vm.HasNotes);

        Segment("Yoklama", "Yeni yoklama", "Yoklamayı ekle", "type \"Etkinlik adı\" Seminer");
        host.Run("check IsAbsent");
        // The absent box is shown as "Katılmadı" after saving.
        Assert.Contains("Katılmadı", host.Run("tap Kaydet"));
        host.Run("tap Sil");
        Assert.False(vm.HasAttendanceRecords);

        Segment("Geç kalma", "Yeni geç kalma", "Geç kalmayı ekle", "type \"Geç kalınan dakika\" 15");
        host.Run("type Dakika 30");
        Assert.Contains("30 dk", host.Run("tap Kaydet"));
        host.Run("tap Sil");
        Assert.False(vm.HasLateRecords);

        Segment("Geç ödeme", "Yeni geç ödeme", "Geç ödemeyi ekle", "type Tutar 250");
        // A new late payment starts as "Açık". The edit then changes both the amount and the
        // status.
        Assert.Equal("Açık", vm.LatePayments.Single().Status);
        host.Run("type Tutarı 300");
        host.Run("pick \"Ödeme durumu\" Ödendi");
        host.Run("tap Kaydet");
        Assert.Equal((300m, "Ödendi"), (vm.LatePayments.Single().Amount, vm.LatePayments.Single().Status));
        host.Run("tap Sil");
        Assert.False(vm.HasLatePayments);
    }

    /// <summary>Validation runs before the server is asked; a segment key is matched trimmed and in any case.</summary>
    [Fact]
    public void Bad_record_input_a_bad_debt_amount_and_unmatched_passwords_are_refused()
    {
        using var host = Dorm.Start();
        host.Open("admin", "admin123", "Öğrenciler");
        host.Run("tap \"Ayşe Yılmaz\"");
        var detail = host.Vm<AdminStudentDetailPageViewModel>();
        host.Run("tap \"Aidat borcu ekle\"");
        // A negative amount is refused before any request is sent.
        host.Run("type Tutar -5");
        Assert.Contains("Geçerli bir tutar girin.", host.Run("tap Ekle"));
        host.Run("tap İşlemler");
        host.Run("tap \"Şifre sıfırla\"");
        host.Run("type \"Yeni şifre\" abcdef");
        host.Run("type \"Yeni şifre tekrar\" abcdeg");
        Assert.Contains("Şifreler eşleşmiyor.", host.Run("tap \"Şifreyi güncelle\""));
        // The confirmation is fixed first, then both fields get a three-character value, so the
        // refusal comes from the length rule and not from a mismatch.
        host.Run("type \"Yeni şifre tekrar\" abcdef");
        host.Run("type \"Yeni şifre\" abc");
        host.Run("type \"Yeni şifre tekrar\" abc");
        Assert.Contains("Şifre en az 6 karakter olmalı.", host.Run("tap \"Şifreyi güncelle\""));
        Assert.True(detail.IsPasswordResetError);

        host.Run("tap Tutanaklar");
        var vm = host.Vm<AdminTutanaklarPageViewModel>();
        host.Run("tap \"Yeni not\"");
        Assert.Contains("Not başlığı gerekli.", host.Run("tap \"Notu ekle\""));
        host.Run("tap \"Geç kalma\"");
        host.Run("tap \"Yeni geç kalma\"");
        // A non-numeric minute value is refused.
        host.Run("type \"Geç kalınan dakika\" on");
        Assert.Contains("Geç kalma süresi dakika olarak girilmeli.", host.Run("tap \"Geç kalmayı ekle\""));
        host.Run("tap \"Geç ödeme\"");
        host.Run("tap \"Yeni geç ödeme\"");
        Assert.Contains("Geçerli bir tutar girin.", host.Run("tap \"Geç ödemeyi ekle\""));
        Assert.False(vm.HasLateRecords || vm.HasLatePayments);
        // The segment key is trimmed and matched in any case, and an unknown key falls back to
        // notes.
        host.OnUiThread(() => { vm.SelectSegmentCommand.Execute(" Attendance "); return 0; });
        Assert.True(vm.IsAttendanceActive);
        host.OnUiThread(() => { vm.SelectSegmentCommand.Execute("bilinmeyen"); return 0; });
        Assert.True(vm.IsNotesActive);
    }

    [Fact]
    public async Task The_rooms_grid_shows_a_problem_room_whose_detail_leads_to_its_student()
    {
        using var host = Dorm.Start();
        host.As("ogrenci1", "ogrenci123");
        // The student's complaint gives room 101 a problem flag and a complaint count.
        Assert.True(await host.Service<ComplaintApiService>().CreateComplaintAsync("Diğer", null, "Kapı kolu kırık"));
        await host.Service<UserSessionService>().LogoutAsync();
        host.Open("admin", "admin123", "Öğrenciler");
        host.Run("tap Odalar");
        Assert.IsType<AdminRoomsPage>(host.CurrentPage);
        var screen = host.Run("wait");
        var cell = host.Vm<AdminRoomsPageViewModel>().Rooms.Single(r => r.RoomNumber == "101");
        Assert.True(cell.HasProblem);
        Assert.Contains($"Şikayet: {cell.ComplaintCount}", screen);
        // The number of filled slots equals the room's occupancy.
        Assert.Equal(cell.Occupancy, cell.OccupancySlots.Count(s => s.IsFilled));
        Assert.Matches(@"Sorunlu oda: [1-9]", screen);

        host.Run("tap \"Oda 101\"");
        Assert.Contains("Öğrenciler (", host.Run("wait"));
        Assert.Contains("Diğer", host.Run("tap \"Şikayet Detaylarını Gör\""));
        host.Run("tap \"Ayşe Yılmaz\"");
        Assert.IsType<StudentManagementPage>(host.CurrentPage);
        Assert.Equal("Ayşe Yılmaz", host.Vm<AdminStudentDetailPageViewModel>().SelectedStudent!.FullName);
    }

    [Fact]
    public async Task A_deletion_the_student_started_is_listed_and_opens_the_student()
    {
        using var host = Dorm.Start();
        host.As("admin", "admin123");
        var (id, user, name) = await NewStudent(host);
        host.As(user, "deneme1");
        // The deletion code appears only in console output written during StartAsync. That output
        // is captured, and the previous writer is restored in finally even if the call throws.
        var console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try { await host.Service<AccountDeletionApiService>().StartAsync(new() { Email = user + "@example.com", Reason = 1 }); }
        finally { Console.SetOut(console); }
        // The code is taken from the first digit run after "deletion code for <email>:".
        var code = Regex.Match(output.ToString(), @"deletion code for \S+: (\d+)").Groups[1].Value;
        Assert.True((await host.Service<AccountDeletionApiService>().VerifyAsync(new() { Code = code })).Success);
        await host.Service<UserSessionService>().LogoutAsync();

        var screen = host.Open("admin", "admin123", "Silme Talepleri");
        Assert.IsType<AdminPendingDeletionsPage>(host.CurrentPage);
        Assert.Contains(name, screen);
        Assert.Contains("Neden: Yurttan ayrılıyorum", screen);
        // Right after verification the countdown reads 6 days 23 hours.
        Assert.Contains("6 gün 23 saat kaldı", screen);
        host.Run("tap \"" + name + "\"");
        Assert.IsType<StudentManagementPage>(host.CurrentPage);
        Assert.Equal(id, host.Vm<AdminStudentDetailPageViewModel>().SelectedStudent!.UserId);
        // Deleting the student here keeps the list as the other tests expect it.
        await host.Service<AdminUsersApiService>().DeleteStudentAsync(id);
    }
}
