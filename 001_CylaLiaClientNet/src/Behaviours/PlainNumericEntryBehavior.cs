/*
 * Keeps an Entry's text parseable as a number: empty text becomes "0", and text failing an
 * invariant-culture parse with NumberStyles.Any reverts to its old value, so "12a" reverts while
 * "1,234.5" stays.
 */
using System.Globalization;
using Microsoft.Maui.Controls;

namespace CylaLia.Client.Net.Behaviours;

public class PlainNumericEntryBehavior : Behavior<Entry> {
    /// <summary>
    /// Optional hook called with the entry and its old text once both checks pass.
    /// </summary>
    protected System.Action<Entry, string> AdditionalCheck;


	protected override void OnAttachedTo(Entry bindable){
		base.OnAttachedTo(bindable);
		bindable.TextChanged += TextChanged_Handler;
	}

	protected override void OnDetachingFrom(Entry bindable){
		bindable.TextChanged -= TextChanged_Handler;
		base.OnDetachingFrom(bindable);
	}

	protected virtual void TextChanged_Handler(object sender, TextChangedEventArgs e){
		Entry entry = (Entry)sender;
		if (string.IsNullOrEmpty(e.NewTextValue))
		{
			entry.Text = 0.ToString();
			return;
		}


		double res;
		if (!double.TryParse(e.NewTextValue, System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out res))
		{
			entry.Text = e.OldTextValue;
			return;
		}

        this.AdditionalCheck?.Invoke(entry, e.OldTextValue);
	}
}
