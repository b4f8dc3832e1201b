/*
 * Form data sent to create or update an announcement, with a template path and a local file path
 * as optional image sources.
 */
namespace OgrenciYurduTakipMobil.Models
{
    public class AdminAnnouncementUpsertRequestDto
    {
        public string Title { get; set; } = null!;
        public string Content { get; set; } = null!;
        public bool IsActive { get; set; } = true;

        public string? SelectedTemplatePath { get; set; }
        public string? LocalImagePath { get; set; }
    }
}
