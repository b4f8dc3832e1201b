namespace OgrenciYurduTakipMobil.Helpers;

/// <summary>Status of a weekend leave as the server writes it.</summary>
public static class StudentWeekendLeaveStatuses
{
    public const string Rejected = "Rejected";
}

public static class StudentPickupStrings
{
    public const string Placeholder_Select = "Seçiniz";
}

/// <summary>Marks an announced message as an error.</summary>
public static class StudentSemanticProperties
{
    public const string AccessibleErrorMessageClass = "error-message";
}
