/*
 * A fixed two-level catalog of complaint categories that lookups and validation read from. There
 * are five top categories. Every one except "Diğer" maps to a subcategory list, and each of those
 * lists ends in its own "Diğer" entry. Value holds the Turkish text that the code compares and
 * uses as a dictionary key. DisplayKey only chooses the shown text. Validation lets the top
 * "Diğer" through with no subcategory. Every other category needs a subcategory from its own list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace OgrenciYurduTakipMobil.Helpers;

/// <summary>
/// Şikayet kategorisi; <see cref="DisplayKey"/> ErrorMessages.resx içindeki anahtara bağlanır (Türkçe / İngilizce).
/// </summary>
public class ComplaintCategoryOption
{
    /// <summary>
    /// The key for _subCategories and for every comparison, matched ordinally, so case and Turkish
    /// letters must be exact.
    /// </summary>
    public string Value { get; init; } = null!;

    /// <summary>Ekranda gösterilen metni üretmek için ErrorMessages.resx anahtarı.</summary>
    public string DisplayKey { get; init; } = null!;

    /// <summary>
    /// Computed on every read, not cached, so reading it after a language change gives the text for
    /// the new language.
    /// </summary>
    public string Display => ErrorMessages.Get(DisplayKey);

    /// <summary>The Value, read where the option is a top category or a subcategory.</summary>
    public string TopCategoryTr => Value;
    public string SubCategoryTr => Value;

    /// <summary>Only "Diğer" needs a description to say what it is about.</summary>
    public bool IsDescriptionRequired => Value == ComplaintCategoryCatalog.OtherCategoryValue;
}

public static class ComplaintCategoryCatalog
{
    /// <summary>
    /// Shared by the top "Other" category and the last entry of each sub list.
    /// </summary>
    public const string OtherCategoryValue = "Diğer";

    /// <summary>
    /// The items are kept in this order, with "Diğer" last.
    /// </summary>
    public static IReadOnlyList<ComplaintCategoryOption> Categories { get; } =
    [
        new() { Value = "Odalar hakkında", DisplayKey = "StudentComplaints_Category_Rooms" },
        new() { Value = "Sosyal Alan hakkında", DisplayKey = "StudentComplaints_Category_SocialArea" },
        new() { Value = "Yurt Görevlileri hakkında", DisplayKey = "StudentComplaints_Category_Staff" },
        new() { Value = "Personeller hakkında", DisplayKey = "StudentComplaints_Category_Personnel" },
        new() { Value = OtherCategoryValue, DisplayKey = "StudentComplaints_Category_Other" },
    ];

    /// <summary>
    /// The keys must equal the top Values exactly. "Diğer" has no entry, so its lookup finds
    /// nothing.
    /// </summary>
    private static readonly Dictionary<string, ComplaintCategoryOption[]> _subCategories =
        new(StringComparer.Ordinal)
        {
            ["Odalar hakkında"] =
            [
                new() { Value = "Oda Tahsisi", DisplayKey = "StudentComplaints_Sub_Rooms_Allocation" },
                new() { Value = "Oda mobilyaları", DisplayKey = "StudentComplaints_Sub_Rooms_Furniture" },
                new() { Value = "Fiziki Koşullar", DisplayKey = "StudentComplaints_Sub_Rooms_Physical" },
                new() { Value = "Su Akıntısı", DisplayKey = "StudentComplaints_Sub_Rooms_Leak" },
                new() { Value = "Silgi Tozu", DisplayKey = "StudentComplaints_Sub_Rooms_Dust" },
                new() { Value = OtherCategoryValue, DisplayKey = "StudentComplaints_Sub_Rooms_Other" },
            ],
            ["Sosyal Alan hakkında"] =
            [
                new() { Value = "Bulaşık Makinesi", DisplayKey = "StudentComplaints_Sub_Social_Dishwasher" },
                new() { Value = "Buzdolabı/Fırın", DisplayKey = "StudentComplaints_Sub_Social_Fridge" },
                new() { Value = "Musluklar", DisplayKey = "StudentComplaints_Sub_Social_Faucets" },
                new() { Value = "Mutfak Robotu/Mikserller", DisplayKey = "StudentComplaints_Sub_Social_Kitchen" },
                new() { Value = "Gıda Stoğu", DisplayKey = "StudentComplaints_Sub_Social_FoodStock" },
                new() { Value = "Elektrik Talebinde Bulunma", DisplayKey = "StudentComplaints_Sub_Social_Electricity" },
                new() { Value = OtherCategoryValue, DisplayKey = "StudentComplaints_Sub_Social_Other" },
            ],
            ["Yurt Görevlileri hakkında"] =
            [
                new() { Value = "Kapıcı", DisplayKey = "StudentComplaints_Sub_Staff_Janitor" },
                new() { Value = "Güvenlik", DisplayKey = "StudentComplaints_Sub_Staff_Security" },
                new() { Value = "Sorumlu", DisplayKey = "StudentComplaints_Sub_Staff_Responsible" },
                new() { Value = OtherCategoryValue, DisplayKey = "StudentComplaints_Sub_Staff_Other" },
            ],
            ["Personeller hakkında"] =
            [
                new() { Value = "Bakım Çalışması talebinde bulunma", DisplayKey = "StudentComplaints_Sub_Pers_Maintenance" },
                new() { Value = OtherCategoryValue, DisplayKey = "StudentComplaints_Sub_Pers_Other" },
            ],
        };

    /// <summary>
    /// Returns the catalog's own array, so callers must not write into it.
    /// </summary>
    public static ComplaintCategoryOption[] GetSubcategories(string? categoryValue)
    {
        // Null, empty or whitespace input gives an empty array, and so does an unknown category or
        // "Diğer".
        if (string.IsNullOrWhiteSpace(categoryValue))
            return [];

        return _subCategories.TryGetValue(categoryValue, out var subs) ? subs : [];
    }

    /// <summary>
    /// True for anything but exactly "Diğer", including null: RequiresSubcategory(null) is true.
    /// </summary>
    public static bool RequiresSubcategory(string? resolvedCategoryValue) =>
        !string.Equals(resolvedCategoryValue, OtherCategoryValue, StringComparison.Ordinal);

    /// <summary>
    /// Only the subcategory is trimmed, not the category. ("Odalar hakkında", " Su Akıntısı ") is
    /// true, ("Diğer", null) is true and ("Odalar hakkında", "Kapıcı") is false.
    /// </summary>
    public static bool IsValidSubcategory(string categoryValue, string? subcategoryValue)
    {
        if (string.Equals(categoryValue, OtherCategoryValue, StringComparison.Ordinal))
            return true;

        if (string.IsNullOrWhiteSpace(subcategoryValue))
            return false;

        // A category missing from the map, such as a misspelled one, is never valid.
        if (!_subCategories.TryGetValue(categoryValue, out var subs))
            return false;

        return subs.Any(s =>
            string.Equals(s.Value, subcategoryValue.Trim(), StringComparison.Ordinal));
    }
}
