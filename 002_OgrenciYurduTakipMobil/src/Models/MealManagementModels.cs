/*
 * Models behind the admin meal-management screens. AdminMealsPageDto bundles one load of the page:
 * the selected date and meal type, dropdown option lists, meal definitions grouped by slot,
 * existing menus and calendar days. Editable view models raise PropertyChanged from their setters
 * so bound controls update. Request DTOs carry a new definition, a rename, or a day's menu with
 * one nullable definition id per slot. The MealMenuDay types describe a single day split into
 * breakfast and dinner sections.
 */
using System.ComponentModel;

namespace OgrenciYurduTakipMobil.Models
{
    public class AdminMealsPageDto
    {
        public DateTime SelectedMenuDate { get; set; }
        public string SelectedMealType { get; set; } = null!;
        public List<string> CategoryOptions { get; set; } = new();
        public List<string> MealTypeOptions { get; set; } = new();
        public List<MealDefinitionItemViewModel> MealDefinitions { get; set; } = new();
        public List<MealDefinitionItemViewModel> SoupOptions { get; set; } = new();
        public List<MealDefinitionItemViewModel> MainCourseOptions { get; set; } = new();
        public List<MealDefinitionItemViewModel> SideOptions { get; set; } = new();
        public List<MealDefinitionItemViewModel> FourthMealOptions { get; set; } = new();
        public List<MealDefinitionItemViewModel> BreakfastOptions { get; set; } = new();
        public List<DailyMealMenuItemViewModel> ExistingMenus { get; set; } = new();
        public List<AdminMealCalendarDayViewModel> CalendarDays { get; set; } = new();
    }
    /// <summary>
    /// One meal definition as shown in lists. Only Name and RenameName notify on change; the other
    /// properties are plain.
    /// </summary>
    public class MealDefinitionItemViewModel : INotifyPropertyChanged
    {
        public int Id { get; set; }

        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        public string Category { get; set; } = null!;
        public int Calories { get; set; }
        public bool IsActive { get; set; }
        public DateTime CreatedAt { get; set; }

        /// <summary>
        /// Holds rename text separately from Name, so editing it leaves the shown Name untouched
        /// until Name itself is assigned.
        /// </summary>
        public string RenameName
        {
            get => _renameName;
            set
            {
                _renameName = value;
                OnPropertyChanged(nameof(RenameName));
            }
        }

        /// <summary>
        /// Starts null, unlike _name, so RenameName reads null until it is set.
        /// </summary>
        private string _renameName;
        private string _name = null!;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        /// <summary>
        /// Built on every read. Name "Soup", Category "Starter" and 120 calories give "Soup -
        /// Starter (120 kcal)"; with a blank category the result is "Soup (120 kcal)".
        /// </summary>
        public string NameWithMeta
        {
            get
            {
                if (string.IsNullOrWhiteSpace(Category))
                    return $"{Name} ({Calories} kcal)";

                return $"{Name} - {Category} ({Calories} kcal)";
            }
        }
    }
    /// <summary>
    /// One saved menu for a date and meal type, with its entries and calorie total.
    /// </summary>
    public class DailyMealMenuItemViewModel
    {
        public int Id { get; set; }
        public DateTime MenuDate { get; set; }
        public string MealType { get; set; } = null!;
        public int TotalCalories { get; set; }
        public List<DailyMealMenuEntryItemViewModel> Items { get; set; } = new();
        /// <summary>
        /// Gives the date in day.month.year form, then a space, then MealType.
        /// </summary>
        public string MenuTitle => MenuDate.ToString("dd.MM.yyyy") + " " + MealType;
        public string TotalCaloriesText => $"Toplam {TotalCalories} kcal";
    }
    /// <summary>
    /// One line of a menu; LineText leaves out the category part when it is blank or whitespace.
    /// </summary>
    public class DailyMealMenuEntryItemViewModel
    {
        public int SortOrder { get; set; }
        public int MealDefinitionId { get; set; }
        public string MealName { get; set; } = null!;
        public string Category { get; set; } = null!;
        public int Calories { get; set; }
        public string LineText
        {
            get
            {
                if (string.IsNullOrWhiteSpace(Category))
                    return $"{MealName} - {Calories} kcal";

                return $"{MealName} - {Category} - {Calories} kcal";
            }
        }
    }
    /// <summary>
    /// Calendar cell for one day, showing whether breakfast and dinner menus exist, plus styling
    /// strings derived from that pair of flags.
    /// </summary>
    public class AdminMealCalendarDayViewModel : INotifyPropertyChanged
    {
        public DateTime Date { get; set; }

        public bool HasBreakfastMenu
        {
            get => _hasBreakfastMenu;
            set
            {
                _hasBreakfastMenu = value;
                OnPropertyChanged(nameof(HasBreakfastMenu));
            }
        }

        public bool HasDinnerMenu
        {
            get => _hasDinnerMenu;
            set
            {
                _hasDinnerMenu = value;
                OnPropertyChanged(nameof(HasDinnerMenu));
            }
        }

        /// <summary>
        /// IsComplete, IsPartial and IsEmptyMenu are mutually exclusive and together cover all four
        /// flag combinations; IsPartial is true when exactly one menu exists.
        /// </summary>
        public bool IsComplete =>
            HasBreakfastMenu && HasDinnerMenu;

        public bool IsPartial =>
            (HasBreakfastMenu && !HasDinnerMenu) ||
            (!HasBreakfastMenu && HasDinnerMenu);

        public bool IsEmptyMenu =>
            !HasBreakfastMenu && !HasDinnerMenu;
        private bool _hasBreakfastMenu;
        private bool _hasDinnerMenu;

        private bool _isSelected;
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        public string DayNumberText => Date.Day.ToString();
        /// <summary>
        /// "ddd" gives the abbreviated weekday name in the current culture.
        /// </summary>
        public string DayText => Date.ToString("ddd");
        public string BreakfastText => HasBreakfastMenu ? "● Menü girilmiş" : "○ Menü bulunmuyor";
        public string DinnerText => HasDinnerMenu ? "● Menü girilmiş" : "○ Menü bulunmuyor";

        /// <summary>
        /// Hex colour strings chosen from the flags. Each card colour below tests IsComplete first,
        /// then IsPartial, and otherwise uses the empty-day value.
        /// </summary>
        public string BreakfastTextColor =>
            HasBreakfastMenu ? "#16A34A" : "#94A3B8";

        public string DinnerTextColor =>
            HasDinnerMenu ? "#2563EB" : "#94A3B8";

        public string CardBackgroundColor =>
            IsComplete ? "#FFFFFF" :
            IsPartial ? "#FFFDF7" :
            "#FAFBFD";

        public string CardStrokeColor =>
            IsComplete ? "#D9E7FF" :
            IsPartial ? "#F2E5C3" :
            "#EEF2F7";

        public string AccentBarColor =>
            IsComplete ? "#2563EB" :
            IsPartial ? "#F59E0B" :
            "#E5E7EB";

        public string MainTextColor =>
            IsComplete ? "#1E40AF" :
            IsPartial ? "#92400E" :
            "#374151";

        /// <summary>
        /// Has only two cases: the empty-day value, or one shared value for partial and complete
        /// days.
        /// </summary>
        public string SubTextColor =>
            IsEmptyMenu ? "#9CA3AF" : "#64748B";
    }
    /// <summary>
    /// Request to add a meal definition; it is active unless IsActive is set to false.
    /// </summary>
    public class CreateMealDefinitionRequestDto
    {
        public string Name { get; set; } = null!;
        public string Category { get; set; } = null!;
        public int Calories { get; set; }
        public bool IsActive { get; set; } = true;
    }
    /// <summary>
    /// Request to rename the definition with the given Id to NewName.
    /// </summary>
    public class RenameMealDefinitionRequestDto
    {
        public int Id { get; set; }
        public string NewName { get; set; } = null!;
    }
    /// <summary>
    /// Request to save one day's menu for a meal type. Every slot id is nullable, so slots left
    /// unchosen can be sent as null.
    /// </summary>
    public class SaveDailyMealMenuRequestDto
    {
        public DateTime MenuDate { get; set; }
        public string MealType { get; set; } = null!;

        public int? MainCourseMealDefinitionId { get; set; }
        public int? SideMealDefinitionId { get; set; }

        public int? SoupMealDefinitionId { get; set; }
        public int? FourthMealDefinitionId { get; set; }

        /// <summary>
        /// Breakfast takes two definition ids rather than one.
        /// </summary>
        public int? BreakfastMealDefinitionId1 { get; set; }
        public int? BreakfastMealDefinitionId2 { get; set; }
    }

    /// <summary>
    /// A day's menu in read form, with a preformatted date label and separate breakfast and dinner
    /// sections.
    /// </summary>
    public class MealMenuDayDto
    {
        public DateTime Date { get; set; }
        public string DateLabel { get; set; } = null!;
        public MealMenuDaySectionDto Breakfast { get; set; } = null!;
        public MealMenuDaySectionDto Dinner { get; set; } = null!;
    }
    /// <summary>
    /// One meal's section: its menu id, total calories and item list.
    /// </summary>
    public class MealMenuDaySectionDto
    {
        public int MenuId { get; set; }
        public int TotalCalories { get; set; }
        public List<MealMenuDayItemDto> Items { get; set; } = new();
    }
    public class MealMenuDayItemDto
    {
        public string Name { get; set; } = null!;
        public string Category { get; set; } = null!;
        public int Calories { get; set; }
    }
}
