/*
 * Request body for a new survey: its title, how many hours it stays visible, and its option texts.
 */
namespace OgrenciYurduTakipMobil.Models
{
    public class AdminSurveyCreateRequestDto
    {
        public string Title { get; set; } = null!;
        public int VisibilityHours { get; set; }
        public List<string> Options { get; set; } = new();
    }
}
