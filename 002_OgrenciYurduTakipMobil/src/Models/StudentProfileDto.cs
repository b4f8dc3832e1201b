/*
 * A student's profile as received, with a computed total debt and text forms of the debts.
 */
namespace OgrenciYurduTakipMobil.Models;

public class StudentProfileDto
{
    public int UserId { get; set; }
    public int StudentProfileId { get; set; }

    public string FullName { get; set; } = null!;
    public string StudentNumber { get; set; } = null!;
    public string RoomNumber { get; set; } = null!;
    public string? RoomCategory { get; set; }
    /// <summary>The home chips read the room and department under these names.</summary>
    public string RoomName => RoomNumber;
    public string DepartmentName => Department;

    public string Department { get; set; } = null!;
    public string University { get; set; } = null!;
    public string ClassYear { get; set; } = null!;
    public string Phone { get; set; } = null!;
    public string NationalId { get; set; } = null!;
    /// <summary>
    /// Nullable fields may be absent in the data.
    /// </summary>
    public string? IdentityNumberMasked { get; set; }
    public string? District { get; set; }
    public DateTime? BirthDate { get; set; }

    public string CollectionStatus { get; set; } = null!;
    public decimal LaundryDebt { get; set; }
    public decimal MaintenanceDebt { get; set; }
    /// <summary>
    /// Not stored but summed on each read: 120.5 + 80 gives 200.5. The N2 texts use the current
    /// culture, so it shows as "200,50 TL" under tr-TR.
    /// </summary>
    public decimal TotalDebt => LaundryDebt + MaintenanceDebt;
    public string LaundryDebtText => $"{LaundryDebt:N2} TL";
    public string MaintenanceDebtText => $"{MaintenanceDebt:N2} TL";
    public string TotalDebtText => $"{TotalDebt:N2} TL";

    public string StudentNote { get; set; } = null!;
    public string ProfileImagePath { get; set; } = null!;
}
