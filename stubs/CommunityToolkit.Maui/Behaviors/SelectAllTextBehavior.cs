// Stand-in for CommunityToolkit.Maui's SelectAllTextBehavior (the package is not served): selects
// the whole text of the entry when it gets focus.
namespace CommunityToolkit.Maui.Behaviors;

public class SelectAllTextBehavior : Behavior<InputView>
{
    protected override void OnAttachedTo(InputView bindable)
    {
        base.OnAttachedTo(bindable);
        bindable.Focused += OnFocused;
    }

    protected override void OnDetachingFrom(InputView bindable)
    {
        bindable.Focused -= OnFocused;
        base.OnDetachingFrom(bindable);
    }

    static void OnFocused(object sender, FocusEventArgs e)
    {
        var view = (InputView)sender;
        view.CursorPosition = 0;
        view.SelectionLength = view.Text?.Length ?? 0;
    }
}
