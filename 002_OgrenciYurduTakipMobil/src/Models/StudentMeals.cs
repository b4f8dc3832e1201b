/*
 * Data for the student meal page, plus day chips and dish cards whose computed properties turn
 * plain fields into Turkish text, hex colours and icon glyphs. Chip colours check IsSelected first
 * and HasBreakfastMenu second. HasDinnerMenu affects only SelectedText. The properties raise no
 * change events, so the computed values show the state at the moment they are read.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Maui.Graphics;

namespace OgrenciYurduTakipMobil.Models;

public class StudentMealsPageDto
{
    public DateTime SelectedDate { get; set; }
    public string SelectedMealType { get; set; } = null!;
    public bool HasMenu { get; set; }
    public int TotalCalories { get; set; }
    public List<string> MealTypeOptions { get; set; } = new();
    public List<StudentMealDayChipViewModel> DayChips { get; set; } = new();
    public List<StudentMealCardItemViewModel> Items { get; set; } = new();
}

public class StudentMealDayChipViewModel
{
    /// <summary>
    /// Month and weekday names are always Turkish, whatever the device culture.
    /// </summary>
    private static readonly CultureInfo TrCulture = new("tr-TR");

    public DateTime Date { get; set; }
    public bool IsSelected { get; set; }
    public bool HasBreakfastMenu { get; set; }
    public bool HasDinnerMenu { get; set; }

    public string DayNumberText => Date.Day.ToString();
    public string MonthShortText => Date.ToString("MMM", TrCulture);
    public string DayShortText => Date.ToString("ddd", TrCulture);

    /// <summary>
    /// A day with a dinner menu but no breakfast gets the same colours as an empty day.
    /// </summary>
    public string CardBackgroundColor => IsSelected
        ? "#C99F6C"
        : (HasBreakfastMenu ? "#E0DAD1" : "#EFEBE7");

    public string CardStrokeColor => IsSelected
        ? "#C99F6C"
        : (HasBreakfastMenu ? "#CEC6BB" : "#D8D0C8");

    public string MainTextColor => IsSelected
        ? "#FFF8EF"
        : (HasBreakfastMenu ? "#4E4135" : "#7D7366");

    public string SubTextColor => IsSelected
        ? "#F8E7D4"
        : (HasBreakfastMenu ? "#7C7065" : "#A19484");

    /// <summary>
    /// Not selected and HasDinnerMenu only gives "Menü var"; neither flag gives "Bos".
    /// </summary>
    public string SelectedText => IsSelected
        ? "Secili"
        : (HasBreakfastMenu || HasDinnerMenu ? "Menü var" : "Bos");
}

public class StudentMealCardItemViewModel
{
    public int SortOrder { get; set; }
    public string Category { get; set; } = null!;
    public string MealName { get; set; } = null!;
    public int Calories { get; set; }
    public bool IsEmpty { get; set; }

    /// <summary>
    /// IsEmpty wins over Calories: Calories 450 shows "450 kcal", but with IsEmpty it shows "Menü
    /// yok".
    /// </summary>
    public string CaloriesText => IsEmpty ? "Menü yok" : $"{Calories} kcal";

    /// <summary>
    /// Needs an exact Turkish match. Any other category, null included, gets the default glyph.
    /// </summary>
    public string IconText => Category switch
    {
        "Çorba" => "\uE813",
        "Ana Yemek" => "\uE56C",
        "Tatlı" => "\uEA54",
        _ => "\uED6F"
    };
}
