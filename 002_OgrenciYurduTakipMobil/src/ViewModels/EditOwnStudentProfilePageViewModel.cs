/*
 * Lets a signed-in student view and edit their own profile. LoadAsync fills the editable fields
 * and the read-only name and room from StudentApiService. SaveAsync sends only the editable fields
 * back and reports the outcome in a banner.
 */
using System.Windows.Input;
using OgrenciYurduTakipMobil.Models;
using OgrenciYurduTakipMobil.Services;

namespace OgrenciYurduTakipMobil.ViewModels
{
    public class EditOwnStudentProfilePageViewModel : BaseViewModel
    {
        private readonly StudentApiService _studentApiService;
        private readonly UserSessionService _sessionService;
        private string _readOnlyFullName;
        private string _readOnlyRoomNumber;

        public ICommand LoadCommand { get; }
        public ICommand SaveCommand { get; }

        public string ReadOnlyFullName
        {
            get => _readOnlyFullName;
            // The setter is private, so only LoadAsync writes these, and they are never part of
            // the save request.
            private set => SetProperty(ref _readOnlyFullName, value);
        }

        public string ReadOnlyRoomNumber
        {
            get => _readOnlyRoomNumber;
            private set => SetProperty(ref _readOnlyRoomNumber, value);
        }

        private string _studentNumber;
        private string _department;
        private string _university;
        private string _classYear;
        private string _phone;
        private string _nationalId;
        private DateTime _birthDate;

        public string StudentNumber { get => _studentNumber; set => SetProperty(ref _studentNumber, value); }
        public string Department { get => _department; set => SetProperty(ref _department, value); }
        public string University { get => _university; set => SetProperty(ref _university, value); }
        public string ClassYear { get => _classYear; set => SetProperty(ref _classYear, value); }
        public string Phone { get => _phone; set => SetProperty(ref _phone, value); }
        public string NationalId { get => _nationalId; set => SetProperty(ref _nationalId, value); }
        public DateTime BirthDate { get => _birthDate; set => SetProperty(ref _birthDate, value); }

        public EditOwnStudentProfilePageViewModel(StudentApiService studentApiService, UserSessionService sessionService)
        {
            _studentApiService = studentApiService;
            _sessionService = sessionService;
            LoadCommand = new Command(async () => await LoadAsync());
            SaveCommand = new Command(async () => await SaveAsync());
        }

        private async Task LoadAsync()
        {
            await RunSafeAsync(async () =>
            {
                // A null profile returns early and leaves the form as it was.
                if (await _studentApiService.GetProfileAsync() is not { } p)
                    return;
                ReadOnlyFullName = p.FullName;
                ReadOnlyRoomNumber = p.RoomNumber;
                (StudentNumber, Department, University, ClassYear, Phone, NationalId) =
                    (p.StudentNumber, p.Department, p.University, p.ClassYear, p.Phone, p.NationalId);
                // A missing birth date becomes DateTime's default. SaveAsync turns that default
                // back into null, so "no date" survives a load and save round trip.
                BirthDate = p.BirthDate ?? default;
            });
        }

        /// <summary>
        /// The server checks the phone and the national ID; a refusal leaves the form as typed.
        /// </summary>
        private async Task SaveAsync()
        {
            await RunSafeAsync(async () =>
            {
                // Name and room are left out of the request, so this form cannot change them.
                var saved = await _studentApiService.UpdateOwnProfileAsync(new StudentProfileDto
                {
                    StudentNumber = StudentNumber, Department = Department, University = University, ClassYear = ClassYear,
                    Phone = Phone, NationalId = NationalId, BirthDate = BirthDate == default ? null : BirthDate
                });
                // The save call only reports true or false, so a refusal gets one fixed message
                // listing both phone and ID rules.
                if (saved)
                    ShowInlineBanner("Profil bilgileriniz kaydedildi.", BannerSeverity.Success);
                else
                    ShowInlineBanner("Kaydedilemedi: telefon 05 ile başlayan 11 hane, T.C. kimlik numarası 11 hane olmalı.", BannerSeverity.Error);
            }, showBusy: true);
        }
    }
}
