/*
 * Late payment records: one shape for reading an entry with preformatted date and amount text, and
 * one for creating an entry with the editable fields but no Id, student name or room.
 */
namespace OgrenciYurduTakipMobil.Models
{
    public class LatePaymentItemDto
    {
        public int Id { get; set; }
        public int StudentProfileId { get; set; }
        public string StudentFullName { get; set; } = null!;
        public string RoomNumber { get; set; } = null!;
        public DateTime DueDate { get; set; }
        public DateTime? PaidDate { get; set; }
        public decimal Amount { get; set; }
        public string Status { get; set; } = null!;
        public string? Note { get; set; }

        public string DueDateText => DueDate.ToString("dd.MM.yyyy");

        public string PaidDateText =>
            PaidDate.HasValue ? PaidDate.Value.ToString("dd.MM.yyyy") : "-";

        /// <summary>
        /// N0 uses the current culture and rounds to whole units, so 1250.6 becomes "1,251 TL"
        /// under an English culture.
        /// </summary>
        public string AmountText => $"{Amount:N0} TL";
    }
    public class LatePaymentCreateDto
    {
        public int StudentProfileId { get; set; }
        public DateTime DueDate { get; set; }
        public DateTime? PaidDate { get; set; }
        public decimal Amount { get; set; }
        public string Status { get; set; } = null!;
        public string? Note { get; set; }
    }
}
