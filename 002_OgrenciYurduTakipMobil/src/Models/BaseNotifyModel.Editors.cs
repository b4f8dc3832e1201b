namespace OgrenciYurduTakipMobil.Models;

public partial class BaseNotifyModel
{
    /// <summary>
    /// Editor rows of the records page, named through this class by AdminTutanaklarPageViewModel.
    /// </summary>
    public class AttendanceRecordEditorItemViewModel(AdminUsersAttendanceItemViewModel item) : RecordEditorItem<AdminUsersAttendanceItemViewModel>(item)
    {
    }

    public class LateRecordEditorItemViewModel(AdminUsersLateRecordItemViewModel item) : RecordEditorItem<AdminUsersLateRecordItemViewModel>(item)
    {
    }
}

public class StudentNoteEditorItemViewModel(AdminUsersStudentNoteItemViewModel item) : RecordEditorItem<AdminUsersStudentNoteItemViewModel>(item)
{
}

/// <summary>
/// A record row that swaps between showing and editing; the edit fields write straight into Item.
/// </summary>
public abstract class RecordEditorItem<T>(T item) : BaseNotifyModel
{
    private bool _isEditing;

    public T Item { get; } = item;

    public bool IsEditing
    {
        get => _isEditing;
        set
        {
            SetProperty(ref _isEditing, value);
            OnPropertyChanged(nameof(IsDisplayMode));
        }
    }

    public bool IsDisplayMode => !IsEditing;
}
