/*
 * Holds the bindable state of the admin meals page: meal definitions and their option lists per
 * slot, calendar days, existing menus, the form for a new meal definition and the selected dishes
 * of the menu being built. SelectedMealType picks dinner or breakfast mode by a case-insensitive
 * comparison with AdminMealsApiService.MealTypes. Switching into dinner mode clears both breakfast
 * picks, and changing the date while in dinner mode calls ClearSelections. Each change to a search
 * term calls FilterMealDefinitions or FilterMenuOptions, and Fill replaces a collection's content
 * in place.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using OgrenciYurduTakipMobil.Models;
using OgrenciYurduTakipMobil.Services;

namespace OgrenciYurduTakipMobil.ViewModels;

public partial class AdminMealsPageViewModel : BaseViewModel
{
    private readonly AdminMealsApiService _adminMealsApiService;

    private DateTime _selectedMenuDate;
    private string _selectedMealType;
    private string _mealSearchTerm;
    private string _menuBuilderSearchTerm;
    private string _newMealName;
    private string _newMealCategory;
    private int _newMealCalories;
    private bool _newMealIsActive;
    private string _message;
    /// <summary>
    /// A positive value means an existing menu is being edited, which IsEditingMenu reports.
    /// </summary>
    private int? _editingMenuId;

    /// <summary>
    /// Four dinner slots followed by two breakfast slots.
    /// </summary>
    private MealDefinitionItemViewModel _selectedMainCourse;
    private MealDefinitionItemViewModel _selectedSide;
    private MealDefinitionItemViewModel _selectedSoup;
    private MealDefinitionItemViewModel _selectedFourth;
    private MealDefinitionItemViewModel _selectedBreakfast1;
    private MealDefinitionItemViewModel _selectedBreakfast2;

    public ObservableCollection<string> CategoryOptions { get; } = new();
    public ObservableCollection<string> MealTypeOptions { get; } = new();
    public ObservableCollection<AdminMealCalendarDayViewModel> CalendarDays { get; } = new();

    public ObservableCollection<MealDefinitionItemViewModel> MealDefinitions { get; } = new();
    public ObservableCollection<MealDefinitionItemViewModel> SoupOptions { get; } = new();
    public ObservableCollection<MealDefinitionItemViewModel> MainCourseOptions { get; } = new();
    public ObservableCollection<MealDefinitionItemViewModel> SideOptions { get; } = new();
    public ObservableCollection<MealDefinitionItemViewModel> FourthMealOptions { get; } = new();
    public ObservableCollection<MealDefinitionItemViewModel> BreakfastOptions { get; } = new();
    public ObservableCollection<DailyMealMenuItemViewModel> ExistingMenus { get; } = new();

    public DateTime SelectedMenuDate
    {
        get => _selectedMenuDate;
        set
        {
            if (SetProperty(ref _selectedMenuDate, value))
            {
                // In breakfast mode, a date change keeps the current selections.
                if (IsDinnerMode)
                    ClearSelections();
            }
        }
    }

    public string SelectedMealType
    {
        get => _selectedMealType;
        set
        {
            if (SetProperty(ref _selectedMealType, value))
            {
                // Both mode flags are derived from the meal type, so they are raised on every real
                // change.
                OnPropertyChanged(nameof(IsDinnerMode));
                OnPropertyChanged(nameof(IsBreakfastMode));

                if (IsDinnerMode)
                {
                    // The backing fields are written directly, so the two properties are raised by
                    // hand.
                    _selectedBreakfast1 = null;
                    _selectedBreakfast2 = null;
                    OnPropertyChanged(nameof(SelectedBreakfast1));
                    OnPropertyChanged(nameof(SelectedBreakfast2));
                }
            }
        }
    }

    /// <summary>
    /// The comparison ignores case; a null meal type makes both this and IsBreakfastMode false.
    /// </summary>
    public bool IsDinnerMode => string.Equals(SelectedMealType, AdminMealsApiService.MealTypes.Dinner, StringComparison.OrdinalIgnoreCase);
    public bool IsBreakfastMode => string.Equals(SelectedMealType, AdminMealsApiService.MealTypes.Breakfast, StringComparison.OrdinalIgnoreCase);
    public bool IsEditingMenu => _editingMenuId.HasValue && _editingMenuId.Value > 0;

    public string MealSearchTerm
    {
        get => _mealSearchTerm;
        set
        {
            // SetProperty returns false for an unchanged value, so filtering runs only on a real
            // change.
            if (SetProperty(ref _mealSearchTerm, value))
                FilterMealDefinitions();
        }
    }

    public string MenuBuilderSearchTerm
    {
        get => _menuBuilderSearchTerm;
        set
        {
            if (SetProperty(ref _menuBuilderSearchTerm, value))
                FilterMenuOptions();
        }
    }

    public string NewMealName
    {
        get => _newMealName;
        set => SetProperty(ref _newMealName, value);
    }

    public string NewMealCategory
    {
        get => _newMealCategory;
        set => SetProperty(ref _newMealCategory, value);
    }

    public int NewMealCalories
    {
        get => _newMealCalories;
        set => SetProperty(ref _newMealCalories, value);
    }

    public bool NewMealIsActive
    {
        get => _newMealIsActive;
        set => SetProperty(ref _newMealIsActive, value);
    }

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

    public MealDefinitionItemViewModel SelectedMainCourse
    {
        get => _selectedMainCourse;
        set => SetProperty(ref _selectedMainCourse, value);
    }

    public MealDefinitionItemViewModel SelectedSide
    {
        get => _selectedSide;
        set => SetProperty(ref _selectedSide, value);
    }

    public MealDefinitionItemViewModel SelectedSoup
    {
        get => _selectedSoup;
        set => SetProperty(ref _selectedSoup, value);
    }

    public MealDefinitionItemViewModel SelectedFourth
    {
        get => _selectedFourth;
        set => SetProperty(ref _selectedFourth, value);
    }

    public MealDefinitionItemViewModel SelectedBreakfast1
    {
        get => _selectedBreakfast1;
        set => SetProperty(ref _selectedBreakfast1, value);
    }

    public MealDefinitionItemViewModel SelectedBreakfast2
    {
        get => _selectedBreakfast2;
        set => SetProperty(ref _selectedBreakfast2, value);
    }

    public ICommand RefreshCommand { get; }
    public ICommand AddMealDefinitionCommand { get; }
    public ICommand SaveMenuCommand { get; }
    public ICommand CancelEditingCommand { get; }
    public ICommand SelectCalendarDayCommand { get; }
    public ICommand ShowDayDetailCommand { get; }
    public ICommand SetMealTypeCommand { get; }

    /// <summary>
    /// The collection is cleared and refilled in place, so bound views keep the same instance.
    /// </summary>
    private void Fill<T>(ObservableCollection<T> target, IEnumerable<T> source)
    {
        target.Clear();
        foreach (var item in source)
            target.Add(item);
    }
}
