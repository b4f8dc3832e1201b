/*
 * Picks a feed row template by item type. A survey falls back to AnnouncementTemplate when
 * SurveyTemplate is not set, and every other item gets AnnouncementTemplate.
 */
using OgrenciYurduTakipMobil.ViewModels;

namespace OgrenciYurduTakipMobil.Helpers;

public class FeedItemTemplateSelector : DataTemplateSelector
{
    public DataTemplate? AnnouncementTemplate { get; set; }

    public DataTemplate? SurveyTemplate { get; set; }

    protected override DataTemplate? OnSelectTemplate(object item, BindableObject container)
    {
        return item switch
        {
            StudentSurveyFeedItemViewModel => SurveyTemplate ?? AnnouncementTemplate,
            StudentAnnouncementFeedItemViewModel => AnnouncementTemplate,
            _ => AnnouncementTemplate
        };
    }
}
