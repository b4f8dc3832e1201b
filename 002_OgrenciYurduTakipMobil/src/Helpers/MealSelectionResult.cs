/*
 * Carries the picked meal item, and whether the user cleared it.
 */
using OgrenciYurduTakipMobil.Models;

namespace OgrenciYurduTakipMobil.Helpers;

public record MealSelectionResult
{
    public MealDefinitionItemViewModel? Selected { get; init; }
    public bool UserCleared { get; init; }
}
