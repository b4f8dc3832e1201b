/*
 * Runs the student's complaints page: it lists the student's own complaints split into active and
 * resolved, and offers a create form with a category chip, possibly a subcategory chip, and a
 * description. Category chips are built once from ComplaintCategoryCatalog, and subcategory chips
 * are rebuilt each time the category changes. Choosing a category clears the subcategory, and the
 * subcategory decides IsDescriptionRequired. CreateAsync validates locally, posts the complaint,
 * and on success clears the form and reloads both lists.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using OgrenciYurduTakipMobil.Helpers;
using OgrenciYurduTakipMobil.Models;
using OgrenciYurduTakipMobil.Services;
using OgrenciYurduTakipMobil.Views.Student.StudentChildren;
using Microsoft.Maui.Storage;

namespace OgrenciYurduTakipMobil.ViewModels
{
    public partial class ComplaintsPageViewModel : BaseViewModel
    {
        private readonly ComplaintApiService _complaintApiService;
        private readonly UserSessionService _sessionService;

        /// <summary>
        /// Maps a category value to its chip glyph. A value with no entry gets a null glyph through
        /// GetValueOrDefault.
        /// </summary>
        private static readonly Dictionary<string, string> _categoryGlyphs = new()
        {
            { "Odalar hakkında", "\ue7f1" },
            { "Sosyal Alan hakkında", "\ue7fa" },
            { "Yurt Görevlileri hakkında", "\ue7fd" },
            { "Personeller hakkında", "\ue800" },
            { ComplaintCategoryCatalog.OtherCategoryValue, "\ue7ef" }
        };

        private ComplaintCategoryOption _selectedCategory;
        private ComplaintCategoryOption _selectedSubCategory;
        private string _description;
        private string _message;
        private ObservableCollection<ComplaintItemDto> _activeComplaints;
        private ObservableCollection<ComplaintItemDto> _resolvedComplaints;
        private readonly ObservableCollection<CategoryChipViewModel> _categoryChips;
        private readonly ObservableCollection<CategoryChipViewModel> _subCategoryChips;
        private bool _isSuccessMessage;
        private bool _isCreating;
        private readonly ICommand _loadCommand;
        private readonly ICommand _pullRefreshCommand;
        private readonly ICommand _createComplaintCommand;
        private readonly ICommand _toggleCreateCommand;

        public ObservableCollection<ComplaintItemDto> ActiveComplaints
        {
            get => _activeComplaints;
            set => SetProperty(ref _activeComplaints, value);
        }

        public ObservableCollection<ComplaintItemDto> ResolvedComplaints
        {
            get => _resolvedComplaints;
            set => SetProperty(ref _resolvedComplaints, value);
        }

        /// <summary>
        /// Both Has flags are computed, so LoadAsync raises them after replacing the collections.
        /// </summary>
        public bool HasActiveComplaints => ActiveComplaints?.Count > 0;
        public bool HasResolvedComplaints => ResolvedComplaints?.Count > 0;

        public ObservableCollection<CategoryChipViewModel> CategoryChips => _categoryChips;
        public ObservableCollection<CategoryChipViewModel> SubCategoryChips => _subCategoryChips;
        public bool HasSubCategoryChips => _subCategoryChips.Count > 0;

        public ComplaintCategoryOption SelectedCategory
        {
            get => _selectedCategory;
            set
            {
                // The order matters: chips are re-marked, the subcategory chips are rebuilt for
                // the new category, and only then is the old subcategory cleared, so no
                // subcategory of the previous category survives. A null value unmarks every chip.
                if (SetProperty(ref _selectedCategory, value))
                {
                    OnPropertyChanged(nameof(IsDescriptionRequired));
                    foreach (var chip in _categoryChips)
                        chip.IsSelected = chip.Value == value?.TopCategoryTr;
                    RebuildSubCategoryChips();
                    SelectedSubCategory = null;
                }
            }
        }

        public ComplaintCategoryOption SelectedSubCategory
        {
            get => _selectedSubCategory;
            set
            {
                if (SetProperty(ref _selectedSubCategory, value))
                {
                    // The description requirement depends on the chosen subcategory, so it is
                    // re-announced on every change.
                    OnPropertyChanged(nameof(IsDescriptionRequired));
                    // Marks only the chip whose Value equals the selection's SubCategoryTr. Null
                    // clears all the marks.
                    foreach (var chip in _subCategoryChips)
                        chip.IsSelected = chip.Value == value?.SubCategoryTr;
                }
            }
        }

        public string Description
        {
            get => _description;
            set => SetProperty(ref _description, value);
        }

        /// <summary>
        /// With no subcategory chosen, the description counts as required. A category that has no
        /// subcategories therefore always needs a description.
        /// </summary>
        public bool IsDescriptionRequired =>
            SelectedSubCategory == null || SelectedSubCategory.IsDescriptionRequired;

        public string Message
        {
            get => _message;
            set
            {
                if (SetProperty(ref _message, value))
                    OnPropertyChanged(nameof(HasMessage));
            }
        }

        public bool HasMessage => !string.IsNullOrWhiteSpace(Message);

        public bool IsSuccessMessage
        {
            get => _isSuccessMessage;
            private set => SetProperty(ref _isSuccessMessage, value);
        }

        public bool IsCreating
        {
            get => _isCreating;
            set => SetProperty(ref _isCreating, value);
        }

        public ICommand LoadCommand => _loadCommand;
        public ICommand PullRefreshCommand => _pullRefreshCommand;
        public ICommand CreateComplaintCommand => _createComplaintCommand;
        public ICommand ToggleCreateCommand => _toggleCreateCommand;

        public ComplaintsPageViewModel(ComplaintApiService complaintApiService, UserSessionService sessionService)
        {
            _complaintApiService = complaintApiService;
            _sessionService = sessionService;
            Title = "Şikayetlerim";
            // Each chip's command captures its own option c, so a tap sets SelectedCategory to
            // exactly that option.
            _categoryChips = new(ComplaintCategoryCatalog.Categories.Select(c => Chip(c, () => SelectedCategory = c)));
            _subCategoryChips = [];
            _loadCommand = new Command(async () => await LoadAsync());
            _pullRefreshCommand = new Command(async () => await LoadAsync());
            _createComplaintCommand = new Command(async () => await CreateAsync());
            _toggleCreateCommand = new Command(() => IsCreating = !IsCreating);
        }

        /// <summary>
        /// The option's Value is both the chip's identity for selection and the key into the glyph
        /// table.
        /// </summary>
        private static CategoryChipViewModel Chip(ComplaintCategoryOption option, Action select) => new()
        {
            Value = option.Value,
            DisplayKey = option.DisplayKey,
            Glyph = _categoryGlyphs.GetValueOrDefault(option.Value),
            SelectCommand = new Command(select)
        };

        private void RebuildSubCategoryChips()
        {
            _subCategoryChips.Clear();
            // The subcategories are taken for the current SelectedCategory's value, which is null
            // when nothing is selected.
            foreach (var sub in ComplaintCategoryCatalog.GetSubcategories(SelectedCategory?.Value))
                _subCategoryChips.Add(Chip(sub, () => SelectedSubCategory = sub));
            OnPropertyChanged(nameof(HasSubCategoryChips));
        }

        private async Task LoadAsync() => await RunSafeAsync(async () =>
        {
            var complaints = await _complaintApiService.GetMyComplaintsAsync();
            // New collections replace the old ones, and the split uses IsResolved. Each complaint
            // lands in exactly one list.
            ActiveComplaints = new(complaints.Where(c => !c.IsResolved));
            ResolvedComplaints = new(complaints.Where(c => c.IsResolved));
            OnPropertyChanged(nameof(HasActiveComplaints));
            OnPropertyChanged(nameof(HasResolvedComplaints));
        });

        /// <summary>
        /// Category, then its subcategory (catalog rules), then the description if required; a
        /// refusal only sets the message.
        /// </summary>
        private async Task CreateAsync()
        {
            var category = SelectedCategory?.Value;
            var sub = SelectedSubCategory?.Value;
            // Checks run in order and the first failure wins. For example, with no category the
            // message is "Bir kategori seç." even if the description is empty. The subcategory
            // check applies only to categories the catalog says require one.
            string error = category == null ? "Bir kategori seç."
                : ComplaintCategoryCatalog.RequiresSubcategory(category) && !ComplaintCategoryCatalog.IsValidSubcategory(category, sub) ? "Bir alt kategori seç."
                : IsDescriptionRequired && string.IsNullOrWhiteSpace(Description) ? "Şikayetini kısaca açıkla."
                : null;
            if (error != null)
            {
                // A local refusal never reaches the server. It only marks the message as an error.
                IsSuccessMessage = false;
                Message = error;
                return;
            }

            await RunSafeAsync(async () =>
            {
                // The description is trimmed before sending, and a null description is sent as
                // null.
                if (!await _complaintApiService.CreateComplaintAsync(category, sub, Description?.Trim()))
                {
                    IsSuccessMessage = false;
                    Message = "Şikayet gönderilemedi.";
                    return;
                }
                // Clearing the category runs through its setter: it unmarks the chips, empties the
                // subcategory chips and clears the subcategory.
                SelectedCategory = null;
                Description = null;
                IsCreating = false;
                IsSuccessMessage = true;
                Message = "Şikayetin iletildi.";
                // Reloads so the new complaint shows among the active ones.
                await LoadAsync();
            }, showBusy: true);
        }
    }
}
