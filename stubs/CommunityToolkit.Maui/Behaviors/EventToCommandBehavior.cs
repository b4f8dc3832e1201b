// Stand-in for CommunityToolkit.Maui's EventToCommandBehavior (the package is not served): runs
// Command with CommandParameter each time the element raises the event named by EventName.
using System.Reflection;
using System.Windows.Input;

namespace CommunityToolkit.Maui.Behaviors;

public class EventToCommandBehavior : Behavior<VisualElement>
{
    public static readonly BindableProperty CommandProperty =
        BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

    EventInfo eventInfo;
    Delegate handler;

    /// <summary>
    /// EventName and CommandParameter are plain properties in this stub, so a XAML binding cannot
    /// set them. In the package both are bindable properties, and the package also has an
    /// EventArgsConverter, which this stub lacks.
    /// </summary>
    public string EventName { get; set; }

    public ICommand Command
    {
        get => (ICommand)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    public object CommandParameter { get; set; }

    protected override void OnAttachedTo(VisualElement bindable)
    {
        base.OnAttachedTo(bindable);
        // Command bindings resolve against the element's binding context, as in the package.
        BindingContext = bindable.BindingContext;
        bindable.BindingContextChanged += OnBindingContextChanged;
        eventInfo = bindable.GetType().GetRuntimeEvent(EventName)
            ?? throw new ArgumentException($"EventToCommandBehavior: {bindable.GetType().Name} has no event '{EventName}'");
        var method = typeof(EventToCommandBehavior).GetMethod(nameof(OnEvent), BindingFlags.Instance | BindingFlags.NonPublic);
        handler = Delegate.CreateDelegate(eventInfo.EventHandlerType, this, method);
        eventInfo.AddEventHandler(bindable, handler);
    }

    protected override void OnDetachingFrom(VisualElement bindable)
    {
        eventInfo.RemoveEventHandler(bindable, handler);
        bindable.BindingContextChanged -= OnBindingContextChanged;
        base.OnDetachingFrom(bindable);
    }

    void OnBindingContextChanged(object sender, EventArgs e) => BindingContext = ((BindableObject)sender).BindingContext;

    void OnEvent(object sender, object e)
    {
        if (Command?.CanExecute(CommandParameter) == true)
            Command.Execute(CommandParameter);
    }
}
