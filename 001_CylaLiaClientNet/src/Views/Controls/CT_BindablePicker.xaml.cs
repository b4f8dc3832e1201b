/*
 * Wraps a Picker named MyPicker in a ContentView so that Title, ItemsSource and SelectedItem can
 * be bound on the outer control. Each bindable property's change callback copies a new non-null
 * value into MyPicker. The constructor's two-way binding carries the picker's selection back out
 * to SelectedItem.
 */
using System.Collections;
using Microsoft.Maui.Graphics;

namespace CylaLia.Client.Net.Views.Controls
{
    public partial class CT_BindablePicker : ContentView
    {
        public static BindableProperty TitleProperty =  BindableProperty.Create(nameof(Title), typeof(string), typeof(CT_BindablePicker), "", BindingMode.TwoWay, propertyChanged:TitlePropertyChanged);
        public string? Title
        {
            get => GetValue(TitleProperty)?.ToString();
            set => SetValue(TitleProperty, value);
        }
        /// <summary>
        /// A null new value returns early, so the picker keeps its previous title.
        /// </summary>
        private static void TitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue == null) return;
            var control = (CT_BindablePicker)bindable;
            control.MyPicker.Title = newValue?.ToString();
        }
        
        public static BindableProperty ItemsSourceProperty =  BindableProperty.Create(nameof(ItemsSource), typeof(IList), typeof(CT_BindablePicker), null, BindingMode.TwoWay, propertyChanged:ItemsSourcePropertyChanged);
        public IList? ItemsSource
        {
            get => (IList)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }
        /// <summary>
        /// A null ItemsSource is ignored, so the picker keeps showing its last list.
        /// </summary>
        private static void ItemsSourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue == null) return;
            var control = (CT_BindablePicker)bindable;
            control.MyPicker.ItemsSource = (IList)newValue;
        }
        
        /// <summary>
        /// This is a plain property, not a bindable one, so it cannot be the target of a binding;
        /// it reads and writes the picker's own value directly.
        /// </summary>
        public BindingBase? ItemDisplayBinding
        {
            get => MyPicker.ItemDisplayBinding;
            set => MyPicker.ItemDisplayBinding = value;
        }

        public static BindableProperty SelectedItemProperty =  BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(CT_BindablePicker), null, BindingMode.TwoWay, propertyChanged:SelectedItemPropertyChanged);
        public object? SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }
        /// <summary>
        /// A null new value skips this assignment. The binding made in the constructor still
        /// carries the value into the picker.
        /// </summary>
        private static void SelectedItemPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue == null) return;
            var control = (CT_BindablePicker)bindable;
            control.MyPicker.SelectedItem = newValue;
        }

        public CT_BindablePicker()
        {
            InitializeComponent();
            
            // With this control as the source, a user's pick in MyPicker updates SelectedItem and
            // so reaches bindings on the outer control.
            MyPicker.SetBinding(Picker.SelectedItemProperty, new Binding("SelectedItem", BindingMode.TwoWay, source:this));
        }
        
        /// <summary>
        /// Moves focus to the inner picker.
        /// </summary>
        private void TapGestureRecognizer_Tapped(object? sender, EventArgs e)
        {
            MyPicker.Focus();
        }
    }
}
