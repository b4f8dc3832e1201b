/*
 * Drives the admin meal page for one selected day and meal type: it loads the page data, adds meal
 * definitions, fills a menu's slots from pickers and saves the menu. The commands that reach the
 * server run through RunSafeAsync, so a thrown error ends that step and shows in the banner. Each
 * load replaces _page and refills the option lists under both search terms. When a menu is already
 * saved for that day and meal, the load sets _editingMenuId and puts the menu's items back into
 * the slots.
 */
using OgrenciYurduTakipMobil.Models;
using OgrenciYurduTakipMobil.Services;

namespace OgrenciYurduTakipMobil.ViewModels;

public partial class AdminMealsPageViewModel
{
    /// <summary>The page as last loaded; the search terms filter its lists.</summary>
    private AdminMealsPageDto _page = new();

    /// <summary>
    /// Starts on today's dinner with new meals marked active; nothing is read here, because the
    /// page runs RefreshCommand when it appears.
    /// </summary>
    public AdminMealsPageViewModel(AdminMealsApiService adminMealsApiService)
    {
        _adminMealsApiService = adminMealsApiService;
        _selectedMenuDate = DateTime.Today;
        _selectedMealType = AdminMealsApiService.MealTypes.Dinner;
        _newMealIsActive = true;
        RefreshCommand = new Command(async () => await RunSafeAsync(LoadAsync));
        AddMealDefinitionCommand = new Command(async () => await RunSafeAsync(AddMealDefinitionAsync));
        SaveMenuCommand = new Command(async () => await RunSafeAsync(SaveMenuAsync));
        // Leaves edit mode and empties all six slots locally, without calling the server; the
        // change notice is raised by hand because _editingMenuId is a plain field.
        CancelEditingCommand = new Command(() =>
        {
            _editingMenuId = null;
            OnPropertyChanged(nameof(IsEditingMenu));
            ClearSelections();
            Message = "";
        });
        // The view passes the tapped calendar day; changing the date reloads, so the slots show
        // that day's saved menu, if there is one.
        SelectCalendarDayCommand = new Command<AdminMealCalendarDayViewModel>(async day =>
        {
            SelectedMenuDate = day.Date;
            await RunSafeAsync(LoadAsync);
        });
        ShowDayDetailCommand = new Command(async () => await RunSafeAsync(ShowDayDetailAsync));
        // Same for the meal type passed from the view: set it, then reload the menu for that type.
        SetMealTypeCommand = new Command<string>(async type =>
        {
            SelectedMealType = type;
            await RunSafeAsync(LoadAsync);
        });
    }

    /// <summary>
    /// Loads the page for the selected day and meal; a menu already saved for them is loaded into
    /// the slots for editing.
    /// </summary>
    private async Task LoadAsync()
    {
        // Keeps the whole response, because both filters below read from _page and not from the
        // bound lists.
        _page = await _adminMealsApiService.GetPageAsync(SelectedMenuDate, SelectedMealType);
        Fill(CategoryOptions, _page.CategoryOptions);
        Fill(MealTypeOptions, _page.MealTypeOptions);
        Fill(CalendarDays, _page.CalendarDays);
        Fill(ExistingMenus, _page.ExistingMenus);
        FilterMealDefinitions();
        FilterMenuOptions();
        // Compares only the date part and the exact meal type; no match means a new menu is being
        // built.
        var menu = _page.ExistingMenus.FirstOrDefault(m => m.MenuDate.Date == SelectedMenuDate.Date && m.MealType == SelectedMealType);
        _editingMenuId = menu?.Id;
        OnPropertyChanged(nameof(IsEditingMenu));
        // Without a saved menu, the picks stay as FilterMenuOptions restored them.
        if (menu == null)
            return;
        // The server keeps the slots in order: soup, main course, side, fourth; or the two breakfast items.
        MealDefinitionItemViewModel? Slot(IEnumerable<MealDefinitionItemViewModel> options, int sortOrder) =>
            menu.Items.FirstOrDefault(i => i.SortOrder == sortOrder) is { } item ? options.FirstOrDefault(o => o.Id == item.MealDefinitionId) : null;
        // Slot takes the item at a sort order, then the option with that item's meal id from the
        // filtered lists. For example, an item with SortOrder 3 and meal id 12 selects the
        // SideOptions entry with Id 12. A search term can leave that option out, which gives null.
        if (IsDinnerMode)
            (SelectedSoup, SelectedMainCourse, SelectedSide, SelectedFourth) =
                (Slot(SoupOptions, 1), Slot(MainCourseOptions, 2), Slot(SideOptions, 3), Slot(FourthMealOptions, 4));
        else
            (SelectedBreakfast1, SelectedBreakfast2) = (Slot(BreakfastOptions, 1), Slot(BreakfastOptions, 2));
    }

    private void ClearSelections()
    {
        SelectedSoup = SelectedMainCourse = SelectedSide = SelectedFourth = null;
        SelectedBreakfast1 = SelectedBreakfast2 = null;
    }

    /// <summary>
    /// A blank term matches every meal; otherwise the trimmed term must be a case-insensitive
    /// substring of the name, so " soup " matches "Tomato Soup".
    /// </summary>
    private static bool Matches(MealDefinitionItemViewModel meal, string term) =>
        string.IsNullOrWhiteSpace(term) || meal.Name.Contains(term.Trim(), StringComparison.CurrentCultureIgnoreCase);

    private void FilterMealDefinitions() => Fill(MealDefinitions, _page.MealDefinitions.Where(m => Matches(m, MealSearchTerm)));

    /// <summary>
    /// Refilling a picker's list drops its pick, so the picks stay in the lists (even when the term
    /// hides them) and are set again, by id, as the lists may come from a new load.
    /// </summary>
    private void FilterMenuOptions()
    {
        // Taken before any list is refilled; the array index is the slot order that Pick relies
        // on.
        var picks = new[] { SelectedSoup, SelectedMainCourse, SelectedSide, SelectedFourth, SelectedBreakfast1, SelectedBreakfast2 };
        IEnumerable<MealDefinitionItemViewModel> Options(List<MealDefinitionItemViewModel> all) =>
            all.Where(m => Matches(m, MenuBuilderSearchTerm) || picks.Any(p => p?.Id == m.Id));
        // Looks each pick up by id in the unfiltered page list, so a meal missing from a new load
        // leaves its slot null.
        MealDefinitionItemViewModel? Pick(List<MealDefinitionItemViewModel> all, int slot) => all.FirstOrDefault(m => m.Id == picks[slot]?.Id);
        Fill(SoupOptions, Options(_page.SoupOptions));
        Fill(MainCourseOptions, Options(_page.MainCourseOptions));
        Fill(SideOptions, Options(_page.SideOptions));
        Fill(FourthMealOptions, Options(_page.FourthMealOptions));
        Fill(BreakfastOptions, Options(_page.BreakfastOptions));
        (SelectedSoup, SelectedMainCourse, SelectedSide, SelectedFourth, SelectedBreakfast1, SelectedBreakfast2) = (Pick(_page.SoupOptions, 0),
            Pick(_page.MainCourseOptions, 1), Pick(_page.SideOptions, 2), Pick(_page.FourthMealOptions, 3), Pick(_page.BreakfastOptions, 4), Pick(_page.BreakfastOptions, 5));
    }

    private async Task AddMealDefinitionAsync()
    {
        if (string.IsNullOrWhiteSpace(NewMealName) || string.IsNullOrWhiteSpace(NewMealCategory))
        {
            Message = "Yemek adı ve kategori girin.";
            return;
        }
        var ok = await _adminMealsApiService.CreateMealDefinitionAsync(new CreateMealDefinitionRequestDto
            { Name = NewMealName.Trim(), Category = NewMealCategory, Calories = NewMealCalories, IsActive = NewMealIsActive });
        // A false result is shown as a possible duplicate name; a thrown error goes to the banner
        // instead.
        Message = ok ? "Yemek eklendi." : "Yemek eklenemedi (ad zaten var olabilir).";
        if (!ok)
            return;
        // The chosen category stays set for the next meal.
        NewMealName = "";
        NewMealCalories = 0;
        await LoadAsync();
    }

    /// <summary>Dinner needs all four slots, breakfast both of its two.</summary>
    private async Task SaveMenuAsync()
    {
        var request = new SaveDailyMealMenuRequestDto { MenuDate = SelectedMenuDate.Date, MealType = SelectedMealType };
        var slots = IsDinnerMode
            ? new[] { SelectedSoup, SelectedMainCourse, SelectedSide, SelectedFourth }
            : new[] { SelectedBreakfast1, SelectedBreakfast2 };
        // Any empty slot of the shown mode stops the save before a request is sent.
        if (slots.Any(s => s == null))
        {
            Message = IsDinnerMode ? "Akşam yemeği için 4 yemeğin hepsini seçin." : "Kahvaltı için 2 yemeği de seçin.";
            return;
        }
        // Only the shown mode's ids are set; the other mode's ids stay at their defaults.
        if (IsDinnerMode)
            (request.SoupMealDefinitionId, request.MainCourseMealDefinitionId, request.SideMealDefinitionId, request.FourthMealDefinitionId) =
                (SelectedSoup.Id, SelectedMainCourse.Id, SelectedSide.Id, SelectedFourth.Id);
        else
            (request.BreakfastMealDefinitionId1, request.BreakfastMealDefinitionId2) = (SelectedBreakfast1.Id, SelectedBreakfast2.Id);
        // Read before saving, because the reload afterwards finds the saved menu and sets
        // _editingMenuId.
        var updating = IsEditingMenu;
        var ok = await _adminMealsApiService.SaveMenuAsync(request);
        Message = !ok ? "Menü kaydedilemedi." : updating ? "Menü güncellendi." : "Menü kaydedildi.";
        if (ok)
            await LoadAsync();
    }

    /// <summary>Both menus of the selected day, in an alert.</summary>
    private async Task ShowDayDetailAsync()
    {
        var day = await _adminMealsApiService.GetDayMenuAsync(SelectedMenuDate);
        // A missing section prints a no-menu line; otherwise it prints a header with the total
        // calories and one dash line per item.
        static string Section(string name, MealMenuDaySectionDto? s) => s == null
            ? $"{name}: menü yok"
            : $"{name} ({s.TotalCalories} kcal):\n" + string.Join("\n", s.Items.Select(i => $"- {i.Name} ({i.Category}, {i.Calories} kcal)"));
        await Application.Current!.Windows[0].Page!.DisplayAlertAsync(day.DateLabel, Section("Kahvaltı", day.Breakfast) + "\n" + Section("Akşam yemeği", day.Dinner), "Tamam");
    }
}
