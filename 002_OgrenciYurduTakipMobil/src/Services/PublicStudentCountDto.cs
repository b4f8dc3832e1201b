/*
 * Carries a single integer student count as a serializable data object.
 */
namespace OgrenciYurduTakipMobil.Services;

public class PublicStudentCountDto
{
    public int Count { get; set; }
}
