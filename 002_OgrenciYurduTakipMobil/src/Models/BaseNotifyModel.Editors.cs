namespace OgrenciYurduTakipMobil.Models;

public partial class BaseNotifyModel
{
    /// <summary>
    /// Editor rows of the records page, named through this class by AdminTutanaklarPageViewModel.
    /// </summary>
    public class AttendanceRecordEditorItemViewModel : BaseNotifyModel
    {
    }

    public class LateRecordEditorItemViewModel : BaseNotifyModel
    {
    }
}
