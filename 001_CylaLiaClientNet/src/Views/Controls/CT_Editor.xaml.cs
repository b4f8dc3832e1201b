/*
 * Wraps an inner Editor (ContentEditor) inside a frame (ControlFrame) and exposes its text,
 * read-only flag and cursor position as bindable properties of its own. The constructor links Text
 * and cursor position to the inner editor with two-way bindings, and property-changed callbacks
 * also push them down. The read-only flag reaches the inner editor only through its callback.
 * Focus events recolor the frame border from theme resources and record this control's
 * CTControl.CTNameProperty value in FocusedControlManager.Manager.
 */
using CylaLia.Client.Net.WeightScale;

namespace CylaLia.Client.Net.Views.Controls;

public partial class CT_Editor : ContentView
{
    public static BindableProperty TextProperty =
        BindableProperty.Create(propertyName: "Text",
            returnType: typeof(string),
            declaringType: typeof(CT_Editor),
            propertyChanged: TextPropertyChanged,
            defaultValue: string.Empty,
            defaultBindingMode: BindingMode.TwoWay);

    public static BindableProperty IsReadOnlyProperty =
        BindableProperty.Create(propertyName: "IsReadOnly",
            returnType: typeof(bool),
            declaringType: typeof(CT_Editor),
            propertyChanged: IsReadOnlyPropertyChanged,
            defaultValue: false,
            defaultBindingMode: BindingMode.TwoWay);

    public static BindableProperty EntryCursorPositionProperty =
        BindableProperty.Create(propertyName: "EntryCursorPosition",
            returnType: typeof(int),
            declaringType: typeof(CT_Editor),
            propertyChanged: EntryCursorPositionPropertyChanged,
            defaultValue: 0,
            defaultBindingMode: BindingMode.TwoWay);

    public CT_Editor()
    {
        InitializeComponent();

        // These bindings use this control as their source, so text typed into the inner editor
        // flows back out to whatever is bound to Text; setting an equal value raises no change, so
        // the binding and the callback do not loop.
        ContentEditor.SetBinding(Editor.TextProperty, new Binding(path: "Text", source: this) { Mode = BindingMode.TwoWay });
        ContentEditor.SetBinding(Editor.CursorPositionProperty, new Binding(path: "EntryCursorPosition", source: this) { Mode = BindingMode.TwoWay });

        /*  Logic for borders changing color begin */

        ContentEditor.Focused += OnFocused;
        ContentEditor.Unfocused += OnUnFocused;

        /* logic for borders changing color end */
    }

    public Editor GetMainControl
    {
        get
        {
            return ContentEditor;
        }
    }

    /// <summary>
    /// The getter converts the stored value with ToString, so it returns null only when the stored
    /// value is null.
    /// </summary>
    public string? Text
    {
        get => GetValue(TextProperty)?.ToString();
        set => SetValue(TextProperty, value);
    }

    private static void TextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        ((CT_Editor)bindable).ContentEditor.Text = newValue?.ToString();
    }

    public bool IsReadOnly
    {
        get
        {
            return (bool)GetValue(IsReadOnlyProperty);
        }
        set => SetValue(IsReadOnlyProperty, value);
    }

    /// <summary>
    /// The default false never fires this callback, which matches the inner editor's own default of
    /// not read-only.
    /// </summary>
    private static void IsReadOnlyPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        CT_Editor control = (CT_Editor)bindable;
        // Guards against null before the unboxing cast below, which would otherwise throw.
        if (newValue == null)
        {
            return;
        }
        control.ContentEditor.IsReadOnly = (bool)newValue;
    }
    public int EntryCursorPosition
    {
        get
        {
            return (int)GetValue(EntryCursorPositionProperty);
        }
        set => SetValue(EntryCursorPositionProperty, value);
    }

    private static void EntryCursorPositionPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        CT_Editor control = (CT_Editor)bindable;
        if (newValue == null)
        {
            return;
        }
        control.ContentEditor.CursorPosition = (int)newValue;
    }

    private void OnFocused(object sender, FocusEventArgs e)
    {
        // SetDynamicResource keeps the border tied to the "MainAccent" resource, so a theme change
        // while focused updates the color.
        ControlFrame.SetDynamicResource(Microsoft.Maui.Controls.Frame.BorderColorProperty, "MainAccent");

        // Stores null when no CTName value has been set on this control.
        FocusedControlManager.Manager.LastFocusedControlName = GetValue(CTControl.CTNameProperty)?.ToString();
    }

    private void OnUnFocused(object sender, FocusEventArgs e)
    {
        // Only the border color is restored; LastFocusedControlName keeps this control's name
        // after focus leaves.
        ControlFrame.SetDynamicResource(Microsoft.Maui.Controls.Frame.BorderColorProperty, "ControlBorder");
    }
}
