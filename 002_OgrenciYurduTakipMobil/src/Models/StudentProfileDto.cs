namespace OgrenciYurduTakipMobil.Models;

public class StudentProfileDto
{
    public int UserId { get; set; }
    public int StudentProfileId { get; set; }

    public string FullName { get; set; } = null!;
    public string StudentNumber { get; set; } = null!;
    public string RoomNumber { get; set; } = null!;

    public string Department { get; set; } = null!;
    public string University { get; set; } = null!;
    public string ClassYear { get; set; } = null!;
    public string Phone { get; set; } = null!;
    public string NationalId { get; set; } = null!;
    /// <summary>
    /// BirthDate is a plain string, so this model does no date parsing or checking.
    /// </summary>
    public string BirthDate { get; set; } = null!;

    public string CollectionStatus { get; set; } = null!;
    /// <summary>
    /// Debts are decimal so currency amounts add up without binary rounding.
    /// </summary>
    public decimal LaundryDebt { get; set; }
    public decimal MaintenanceDebt { get; set; }

    public string StudentNote { get; set; } = null!;
    public string ProfileImagePath { get; set; } = null!;
}
