/*
 * Bundles what the admin announcements page needs: the unread notification count, announcement and
 * survey counts each paired with a limit, template options, announcements split into active and
 * inactive, and active surveys.
 */
namespace OgrenciYurduTakipMobil.Models;
public class AdminAnnouncementsPageDto
{
    public int AdminUnreadNotificationCount { get; set; }
    public int ActiveAnnouncementCount { get; set; }
    public int ActiveAnnouncementLimit { get; set; }
    public int ActiveSurveyCount { get; set; }
    public int ActiveSurveyLimit { get; set; }
    public List<AnnouncementTemplateOptionDto> TemplateOptions { get; set; } = [];
    public List<AdminAnnouncementItemDto> ActiveAnnouncements { get; set; } = [];
    public List<AdminAnnouncementItemDto> InactiveAnnouncements { get; set; } = [];
    public List<AdminSurveyItemDto> ActiveSurveys { get; set; } = [];
}
