/*
 * Vote count and percentage for one survey option.
 */
namespace OgrenciYurduTakipMobil.Models
{
    public class AdminSurveyOptionStatDto
    {
        public string Text { get; set; } = null!;
        public int VoteCount { get; set; }
        public int Percentage { get; set; }
        /// <summary>
        /// Maps the 0–100 percentage onto 0–1, so 45 becomes 0.45.
        /// </summary>
        public double ProgressValue => Percentage / 100.0;

        public string VoteText => $"{VoteCount} Oy";
    }
}
