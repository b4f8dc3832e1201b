/*
 * Shows the menu for a chosen date and meal type. It starts at today and dinner. Picking a day
 * chip or a meal type stores the choice and reloads. LoadAsync raises the derived labels, fetches
 * the page for that date and type, refills the day chips, the items and a fixed set of course
 * slots, and then sets the calorie total and an empty-menu message.
 */
using OgrenciYurduTakipMobil.Models;
using OgrenciYurduTakipMobil.Services;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Input;

namespace OgrenciYurduTakipMobil.ViewModels;

public class StudentMealsPageViewModel : BaseViewModel
{
    private readonly StudentMealsApiService _studentMealsApiService;
    private DateTime _selectedDate = DateTime.Today;
    private string _selectedMealType = "Aksam Yemegi";
    private string _message = "";
    private bool _hasMenu;
    private int _totalCalories;

    public ObservableCollection<StudentMealDayChipViewModel> DayChips { get; } = new();
    public ObservableCollection<StudentMealCardItemViewModel> Items { get; } = new();
    public ObservableCollection<StudentMealCardItemViewModel> Slots { get; } = new();
    public ObservableCollection<string> MealTypeOptions { get; } = new()
    {
        "Kahvalti",
        "Aksam Yemegi"
    };

    public DateTime SelectedDate
    {
        get => _selectedDate;
        set => SetProperty(ref _selectedDate, value);
    }

    public string SelectedMealType
    {
        get => _selectedMealType;
        set => SetProperty(ref _selectedMealType, value);
    }

    public string SelectedDateText => SelectedDate.ToString("dd.MM.yyyy dddd", new CultureInfo("tr-TR"));

    public bool HasMenu
    {
        get => _hasMenu;
        set => SetProperty(ref _hasMenu, value);
    }

    public int TotalCalories
    {
        get => _totalCalories;
        set => SetProperty(ref _totalCalories, value);
    }

    public string TotalCaloriesText => $"Toplam {TotalCalories} kcal";

    /// <summary>
    /// The comparison ignores case. The SelectedMealType setter does not raise this, so LoadAsync
    /// raises it.
    /// </summary>
    public bool IsDinnerMode => string.Equals(SelectedMealType, "Aksam Yemegi", StringComparison.OrdinalIgnoreCase);

    public bool IsBreakfastMode => string.Equals(SelectedMealType, "Kahvalti", StringComparison.OrdinalIgnoreCase);

    public string Message
    {
        get => _message;
        set => SetProperty(ref _message, value);
    }

    public ICommand RefreshCommand { get; }
    public ICommand SelectDayCommand { get; }
    public ICommand SetMealTypeCommand { get; }

    public StudentMealsPageViewModel(StudentMealsApiService studentMealsApiService)
    {
        _studentMealsApiService = studentMealsApiService;
        RefreshCommand = new Command(async () => await LoadAsync());
        // A null chip or null meal type is ignored without reloading.
        SelectDayCommand = new Command<StudentMealDayChipViewModel>(async chip =>
        {
            if (chip is null) return;
            SelectedDate = chip.Date;
            await LoadAsync();
        });
        SetMealTypeCommand = new Command<string>(async type =>
        {
            if (type is null) return;
            SelectedMealType = type;
            await LoadAsync();
        });
    }

    /// <summary>
    /// Slots hold one card per course of the meal (two at breakfast, four at dinner), an empty card
    /// where the menu has none.
    /// </summary>
    private async Task LoadAsync()
    {
        // These depend on SelectedDate and SelectedMealType, whose setters do not raise them, so
        // they are raised here before the fetch.
        OnPropertyChanged(nameof(SelectedDateText));
        OnPropertyChanged(nameof(IsDinnerMode));
        OnPropertyChanged(nameof(IsBreakfastMode));
        await RunSafeAsync(async () =>
        {
            var page = await _studentMealsApiService.GetMenuAsync(SelectedDate, SelectedMealType);
            Fill(DayChips, page.DayChips);
            Fill(Items, page.Items);
            // Each slot takes the first item with that SortOrder, or a blank card. Dinner items
            // with orders 1 and 3 give [1, blank 2, 3, blank 4]. Any type other than Kahvalti
            // gives four slots. Items with orders outside the range still appear in Items.
            Fill(Slots, Enumerable.Range(1, IsBreakfastMode ? 2 : 4).Select(i => page.Items.FirstOrDefault(x => x.SortOrder == i)
                ?? new StudentMealCardItemViewModel { SortOrder = i, Category = "", MealName = "—", IsEmpty = true }));
            HasMenu = page.HasMenu;
            TotalCalories = page.TotalCalories;
            // TotalCalories' setter does not raise the text label, so it is raised here.
            OnPropertyChanged(nameof(TotalCaloriesText));
            // Cleared when a menu exists, so a previous day's message does not linger.
            Message = page.HasMenu ? "" : "Bu gun icin menu girilmemis.";
        });
    }

    /// <summary>
    /// Replaces the whole contents: the target is cleared, then the source is added in order.
    /// </summary>
    private void Fill<T>(ObservableCollection<T> target, IEnumerable<T> source)
    {
        target.Clear();
        foreach (var item in source)
            target.Add(item);
    }
}
