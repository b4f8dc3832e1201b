/*
 * Holds one announcement from the admin list and derives display text from it: a full image
 * address, a shortened body, a relative age, and status and remaining-days labels, all recomputed
 * on each read.
 */
namespace OgrenciYurduTakipMobil.Models
{
    public class AdminAnnouncementItemDto
    {
        public int Id { get; set; }
        public string Title { get; set; } = null!;
        public string Content { get; set; } = null!;
        public string? ImagePath { get; set; }
        public bool IsActive { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime? UpdatedDate { get; set; }
        public int RemainingDays { get; set; }

        /// <summary>
        /// A relative image path is appended to the API base address; an empty or whitespace path
        /// falls back to a fixed external image.
        /// </summary>
        public string ImageUrl => !string.IsNullOrWhiteSpace(ImagePath)
     ? $"{OpenTakipApi.BaseUrl}{ImagePath}"
            : "https://i.pravatar.cc/150?u=takip";

        public string ShortContent =>
        Content.Length > 110 ? Content.Substring(0, 110) + "..." : Content;

        public string TimeText
    {
     get
            {
         // Buckets are checked smallest first and truncated, so 90 minutes gives "1 saat önce". A
         // CreatedDate in the future gives a negative diff and shows "Şimdi".
         var diff = DateTime.Now - CreatedDate;

    if (diff.TotalMinutes < 1)
   return "Şimdi";

    if (diff.TotalMinutes < 60)
      return $"{(int)diff.TotalMinutes} dk önce";

                if (diff.TotalHours < 24)
        return $"{(int)diff.TotalHours} saat önce";

   if (diff.TotalDays < 7)
  return $"{(int)diff.TotalDays} gün önce";

  return CreatedDate.ToString("dd.MM.yyyy");
            }
        }

        public string StatusText => IsActive ? "Aktif" : "Pasif";

        public string RemainingDaysText =>
            RemainingDays <= 0 ? "Son gün" : $"{RemainingDays} gün kaldı";
    }
}
