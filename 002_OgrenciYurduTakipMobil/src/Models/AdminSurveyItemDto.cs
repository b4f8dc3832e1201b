/*
 * Survey summary for the admin list, with vote statistics for each option and labels for total
 * votes and time left.
 */
namespace OgrenciYurduTakipMobil.Models
{
    public class AdminSurveyItemDto
    {
        public int Id { get; set; }
        public string Title { get; set; } = null!;
        public DateTime CreatedDate { get; set; }
        public DateTime EndDate { get; set; }
        public int TotalVoteCount { get; set; }
        public List<AdminSurveyOptionStatDto> Options { get; set; } = new();

        public string TotalVoteText => $"{TotalVoteCount} Oy";

        public string RemainingText
        {
            get
            {
                // Only calendar dates are compared, so the time of day is ignored. Ending tomorrow
                // gives "1 gün kaldı", while ending today or on any past date gives "Son gün".
                var remainingDays = (EndDate.Date - DateTime.Now.Date).Days;
                return remainingDays <= 0 ? "Son gün" : $"{remainingDays} gün kaldı";
            }
        }
    }
}
