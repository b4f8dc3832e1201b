/*
 * Builds .NET MAUI views from form item descriptions and builds empty layout grids for rows of
 * grouped controls. CreateControl picks a view from the item's numeric Type, names it with the
 * item's Uid through CTNameProperty and applies defaults. When a BusinessItem and a
 * CustomPropertyBinding string are given, it then passes the view to SetCustomBindingForControl.
 * That method parses "Property=Source" pairs, renames WinForms-style property names, takes each
 * value from the business item's Header (or from a DataTable expression) or parses it as a
 * literal, and writes it by reflection. CreateGridForGrouppedControls picks a row and column
 * layout from the row's template, and all state is static.
 */
using CylaLia.Client.Net;
using CylaLia.Client.Net.CTBusinessItem;
using CylaLia.Client.Net.Factory.Mappers;
using CylaLia.Client.Net.Models.Enums;
using CylaLia.Client.Net.Settings;
using CylaLia.Client.Net.Translations;
using CylaLia.Client.Net.UI.AppDescription;
using CylaLia.Client.Net.Views.Controls;
using CylaLia.Client.Net.Views.Dimensions;
using Microsoft.Maui.Controls.Shapes;
using NLog;
using Splat;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using AppDescription = CylaLia.Client.Net.UI.AppDescription;

namespace CylaLia.Client.Net.Factory
{
    /// <summary>
    /// Holds no instance state: every member is static and is called without creating a
    /// ControlFactory.
    /// </summary>
    public class ControlFactory
    {
        /// <summary>
        /// Resolved from the Splat service locator once, when the class is first used.
        /// CreateControl reads QuantityPrecision from it for quantity fields.
        /// </summary>
        public static CT_Application CTApp = Locator.Current.GetService<CT_Application>();
        private static Logger log = LogManager.GetLogger("ControlFactory");
        /// <summary>
        /// Multiplier applied to lblFilterY when capping the height of type 12 collection views.
        /// </summary>
        private static readonly double AspectY = 2.25;

        /// <summary>
        /// Returns the view for one form item, or null for types 5, 6, 8 and 10. The branches are
        /// separate ifs on item.Type, so only the one matching the type assigns control. lblFilterY
        /// affects only type 12, where a larger value lowers the maximum height.
        /// IsControlTypeSupported lists the types that get a view here.
        /// </summary>
        public static View CreateControl(AppDescription.Item item, BusinessItem bi, int lblFilterY = -1)
        {
            View control = null;

            // Negative Top is clamped to 0 on the caller's item itself, so the change persists
            // after this call; type 13 passes Top to the numeric control's constructor.
            if (item.Top < 0)
            {
                item.Top = 0;
            }

            // TextStyle 1 gives bold, 2 gives italic, and any other value gives none; only the
            // label types 4, 14 and 15 use this.
            var fa = Microsoft.Maui.Controls.FontAttributes.None;
            if (item.TextStyle == 1)
                fa = Microsoft.Maui.Controls.FontAttributes.Bold;
            if (item.TextStyle == 2)
                fa = Microsoft.Maui.Controls.FontAttributes.Italic;

            // Type 0 splits three ways. A single-line item with an action whose OnEvent is "3"
            // becomes a framed button, any other single-line item becomes an entry, and a
            // multiline item becomes an editor.
            if (item.Type == 0)
            {
                if (!item.Specyfic.Multiline)
                {

                    // OnEvent is compared ignoring case, and a null Actions list leads to a plain
                    // entry.
                    if (item.Specyfic.Actions != null && item.Specyfic.Actions.Any(a => a.OnEvent.Equals("3", StringComparison.InvariantCultureIgnoreCase)))
                    {
                        //Button with Click event
                        CT_ButtonWithFrame buttonWithFrame = new CT_ButtonWithFrame();
                        // Enabled also controls visibility here: any value other than 1 both
                        // disables and hides the button.
                        buttonWithFrame.IsEnabled = item.Enabled == 1;
                        buttonWithFrame.IsVisible = item.Enabled == 1;
                        buttonWithFrame.SetValue(CTControl.CTNameProperty, item.Uid);
                        buttonWithFrame.SetButtonCTName(item.Uid);
                        // With this flag set, SetCustomBindingForControl returns at once, so this
                        // button never gets the pairs from CustomPropertyBinding.
                        buttonWithFrame.SetValue(CTControl.CTDoNotSetCustomBindingsProperty, true);
                        buttonWithFrame.MinimumHeightRequest = 35;
                        control = buttonWithFrame;
                    }
                    else
                    {
                        //Single line Widget
                        CT_Entry entry = new CT_Entry();

                        entry.SetValue(CTControl.CTNameProperty, item.Uid);
                        // The name is set both on the wrapper and on its inner main control, so a
                        // lookup by CTName can match either one.
                        entry.GetMainControl.SetValue(CTControl.CTNameProperty, item.Uid);

                        control = entry;
                    }
                }
                else
                {
                    CT_Editor editor = new CT_Editor();

                    editor.SetValue(CTControl.CTNameProperty, item.Uid);
                    editor.GetMainControl.SetValue(CTControl.CTNameProperty, item.Uid);

                    //multiline editor
                    control = editor;
                }
            }

            if (item.Type == 2 || item.Type == 17)
            {
                // Types 2 and 17 both give a picker, and ValueMember names the field of the bound
                // data that the picker uses as its value.
                var picker = new CT_Picker() { ValueMember = item.Specyfic.Databind.ValueMember };
                picker.SetValue(CTControl.CTNameProperty, item.Uid);
                picker.GetMainControl.SetValue(CTControl.CTNameProperty, item.Uid);
                control = picker;
            }

            // Types 5 and 6 produce no view, and the method returns before the Enabled and binding
            // steps.
            if (item.Type == 5)//Framw
            {
                return null;
            }
            if (item.Type == 6) //RowDescription
            {
                return null;
            }

            // An item without a DefaultImage becomes a text button titled from Specyfic.Title. An
            // item with one becomes an image button whose icon file comes from IconsMapper.
            if (item.Type == (int)FormItemTypes.kButton)
            {
                //Button
                if (string.IsNullOrEmpty(item.Specyfic.DefaultImage))
                {
                    Microsoft.Maui.Controls.Button button = new Microsoft.Maui.Controls.Button() { Text = item.Specyfic.Title };
                    button.IsEnabled = item.Enabled == 1;
                    button.IsVisible = item.Enabled == 1;
                    button.SetValue(CTControl.CTNameProperty, item.Uid);
                    control = button;
                }
                else
                {
                    var ib = new Microsoft.Maui.Controls.ImageButton();

                    IconButtonData iconButtonData = IconsMapper.Manager.GetIconButtonData(item);
                    ib.Source = iconButtonData.IconFileName;
                    // The ARGB alpha is 00, so the background is fully transparent and only the
                    // icon shows.
                    ib.BackgroundColor = Microsoft.Maui.Graphics.Color.FromArgb("#00ffffff");
                    ib.Aspect = Microsoft.Maui.Aspect.AspectFit;
                    ib.IsEnabled = item.Enabled == 1;
                    ib.IsVisible = item.Enabled == 1;
                    // Caps the image button at 50 by 50, whatever the size of the icon file.
                    ib.MaximumHeightRequest = 50;
                    ib.MaximumWidthRequest = 50;
                    ib.SetValue(CTControl.CTNameProperty, item.Uid);
                    control = ib;
                }
            }
            // Types 4 and 14 are labels that show Specyfic.Title when it is non-empty, and a type
            // 14 label starts centred.
            if (item.Type == 4 || item.Type == 14)
            {
                var lbl = new Microsoft.Maui.Controls.Label();
                if (item.Specyfic != null && !string.IsNullOrEmpty(item.Specyfic.Title))
                {
                    lbl.Text = item.Specyfic.Title;
                }
                lbl.SetValue(CTControl.CTNameProperty, item.Uid);
                if (item.Type == 14)
                {
                    lbl.HorizontalTextAlignment = Microsoft.Maui.TextAlignment.Center;
                }
                lbl.FontAttributes = fa;

                // Specyfic is tested for null here, as it is a few lines above.
                if (item.Specyfic != null && item.Specyfic.ContentAlignment == 1)
                {
                    lbl.HorizontalTextAlignment = Microsoft.Maui.TextAlignment.Center;
                }
                if (item.Specyfic != null && item.Specyfic.ContentAlignment == 2)
                {
                    lbl.HorizontalTextAlignment = Microsoft.Maui.TextAlignment.End;
                }

                control = lbl;
            }
            // Types 8 and 10 also produce no view and skip the later steps.
            if (item.Type == 8)
            {
                return null;
            }
            if (item.Type == 10)
            {
                return null;
            }
            if (item.Type == 11) //Date Picker
            {
                CT_DatePicker dp = new CT_DatePicker();
                dp.SetValue(CTControl.CTNameProperty, item.Uid);
                control = dp;
            }
            // Type 12 is a filterable list; Databind.MultiSelect picks multiple or single
            // selection, and ValueField comes from ValueMember.
            if (item.Type == 12)
            {
                CT_CollectionView collectionView = new CT_CollectionView();
                collectionView.SetValue(CTControl.CTNameProperty, item.Uid);
                collectionView.GetMainControl.SetValue(CTControl.CTNameProperty, item.Uid);
                collectionView.ViewModel.FilterEnabled = true;

                collectionView.GetMainControl.SelectionMode = item.Specyfic.Databind.MultiSelect ? Microsoft.Maui.Controls.SelectionMode.Multiple : Microsoft.Maui.Controls.SelectionMode.Single;
                collectionView.ValueField = item.Specyfic.Databind.ValueMember;

                // ItemsSource is bound by path, so the BindingContext must expose CTListViewData
                // when Databind.Type is "remote" (compared ignoring case) and CTListViewLocalData
                // for any other type.
                if (item.Specyfic.Databind.Type.Equals("remote", StringComparison.InvariantCultureIgnoreCase))
                {
                    collectionView.GetMainControl.SetBinding(Microsoft.Maui.Controls.ItemsView.ItemsSourceProperty, "CTListViewData");
                }
                else
                {
                    collectionView.GetMainControl.SetBinding(Microsoft.Maui.Controls.ItemsView.ItemsSourceProperty, "CTListViewLocalData");
                }

                // A row template is set only when display columns exist: the simple template when
                // Templates is null, otherwise the advanced one built from the whole Databind and
                // the Uid. With no display columns, the view's default item template stays.
                if (item.Specyfic.Databind.DisplayColumns != null && item.Specyfic.Databind.DisplayColumns.Length > 0)
                {
                    if (item.Specyfic.Databind.Templates == null)
                    {
                        collectionView.GetMainControl.ItemTemplate =
                            CollectionViewHelper.GeRowTemplate(item.Specyfic.Databind.DisplayColumns, item.Specyfic.Databind.MultiSelect);
                    }
                    else
                    {
                        collectionView.GetMainControl.ItemTemplate = CollectionViewHelper
                            .GeRowTemplateAdvanced(item.Specyfic.Databind, item.Uid);
                    }
                }
                collectionView.GetMainControl.MinimumHeightRequest = 30;
                // The maximum height is the page height minus a fixed 241 and minus lblFilterY
                // times AspectY. For example, height 800 and lblFilterY 100 give 800 - 241 - 225 =
                // 334. The default lblFilterY of -1 adds 2.25, giving height - 238.75.
                double maxHeight = MainPageDimensions.Instance.Height - 241 - lblFilterY * AspectY;

                collectionView.GetMainControl.MaximumHeightRequest = maxHeight;
                control = collectionView;
            }
            // Type 13 is a quantity field; when the DisableFormattingOnQtyField app setting is
            // true, it uses the variant without formatting.
            if (item.Type == 13)
            {
                bool disableFormating = SettingsManager.GetConfigAppSettingsBoolValue("DisableFormattingOnQtyField");

                ICT_NumericUpDown numericUpDown = null;
                if (!disableFormating)
                {
                    numericUpDown = new CT_NumericUpDown(item.Top);
                }
                else
                {
                    numericUpDown = new CT_NumericUpDownNoFormat(item.Top);
                }

                // Both variants are handled through ICT_NumericUpDown, and the cast to View below
                // requires each of them to be a view.
                numericUpDown.CTSetValue(CTControl.CTNameProperty, item.Uid);
                // The minimum is 0, the maximum is decimal.MaxValue and the step is 1. Decimal
                // places follow the application's QuantityPrecision.
                numericUpDown.ViewModel.Minimum = 0;
                numericUpDown.ViewModel.Maximum = decimal.MaxValue;
                numericUpDown.ViewModel.Step = 1;
                numericUpDown.ViewModel.DecimalPlaces = CTApp.QuantityPrecision;
                control = (View)numericUpDown;
            }
            // Type 15 is a title label like type 4, but it gets no alignment handling.
            if (item.Type == 15)
            {
                var lbl = new Microsoft.Maui.Controls.Label();
                if (item.Specyfic != null && !string.IsNullOrEmpty(item.Specyfic.Title))
                {
                    lbl.Text = item.Specyfic.Title;
                }
                lbl.SetValue(CTControl.CTNameProperty, item.Uid);
                lbl.FontAttributes = fa;
                control = lbl;
            }
            // Types 18 and 19 get only a name and read no settings from Specyfic.
            if (item.Type == 18)
            {
                control = new CT_DocSignature();
                control.SetValue(CTControl.CTNameProperty, item.Uid);
            }
            if (item.Type == 19)
            {
                control = new CT_Expander();
                control.SetValue(CTControl.CTNameProperty, item.Uid);
            }

            // Enabled 0 disables the built view. Unlike the button branches, this does not hide
            // it.
            if (item.Enabled == 0)
            {
                control.IsEnabled = false;
            }

            // Bindings are applied last, so values from the header replace the defaults set above.
            if (bi != null && !string.IsNullOrEmpty(item.CustomPropertyBinding))
            {
                SetCustomBindingForControl(item, bi, control);
            }
            return control;
        }

        /// <summary>
        /// Builds an icon button with a caption. The icon and the default caption come from
        /// IconsMapper, and a non-empty Specyfic.MauiText replaces the caption with its
        /// translation. Custom bindings are applied as in CreateControl.
        /// </summary>
        public static CT_ImageButtonWithLabel CreateImageButtonWithLabel(AppDescription.Item item, BusinessItem bi)
        {
            CT_ImageButtonWithLabel ctImageButtonWithLabel = new CT_ImageButtonWithLabel();
            IconButtonData iconButtonData = IconsMapper.Manager.GetIconButtonData(item);
            ctImageButtonWithLabel.Image = iconButtonData.IconFileName;
            ctImageButtonWithLabel.TitleText = iconButtonData.LabelText;
            if (item.Specyfic != null && !string.IsNullOrEmpty(item.Specyfic.MauiText))
            {
                ctImageButtonWithLabel.TitleText = Translator.CurrentTranslator.Translate(item.Specyfic.MauiText);
            }

            ctImageButtonWithLabel.SetValue(CTControl.CTNameProperty, item.Uid);

            if (bi != null && !string.IsNullOrEmpty(item.CustomPropertyBinding))
            {
                SetCustomBindingForControl(item, bi, ctImageButtonWithLabel);
            }
            return ctImageButtonWithLabel;
        }

        /// <summary>
        /// Returns an empty label whose content comes only from CustomPropertyBinding. Unlike the
        /// other builders, it applies bindings even when bi is null; then no header lookup happens
        /// and every source is parsed as a literal.
        /// </summary>
        public static Microsoft.Maui.Controls.Label CreateLabelWithCustomBindings(AppDescription.Item item, BusinessItem bi)
        {
            var lbl = new Microsoft.Maui.Controls.Label();
            if (!string.IsNullOrEmpty(item.CustomPropertyBinding))
            {
                SetCustomBindingForControl(item, bi, lbl);
            }
            return lbl;
        }

        /// <summary>
        /// Applies a CustomPropertyBinding string of ';'-separated "Property=Source" pairs to the
        /// view's public properties. Each property is found by reflection and matched ignoring
        /// case, and a pair naming no such property is skipped. For example, "Visible=!Closed" sets
        /// IsVisible to the negation of the Closed header field.
        /// </summary>
        public static void SetCustomBindingForControl(AppDescription.Item itm, BusinessItem bi, View c)
        {
            var bindings = itm.CustomPropertyBinding.Split(';');
            PropertyInfo[] piArr = c.GetType().GetProperties();
            // The opt-out flag is checked before any pair is parsed; CreateControl sets it on the
            // framed button.
            if ((bool)c.GetValue(CTControl.CTDoNotSetCustomBindingsProperty))
            {
                return;
            }
            foreach (var property in bindings)
            {
                var props = property.Split('=');
                // Rewrites WinForms names in the array itself, so the property lookup below
                // searches for the MAUI name.
                FixPropertyNamesFromWinforms(props);

                var pi = piArr
                    .FirstOrDefault(p => p.Name.Equals(props[0], StringComparison.InvariantCultureIgnoreCase));
                if (pi != null)
                {
                    dynamic val = null;
                    // A source with an inner space is treated as an expression. Its result, such
                    // as "True" or "False" for a boolean expression, replaces props[1], so
                    // GetValue then parses it like a literal.
                    if (props[1].ToString().Trim().Contains(" ") && bi != null)
                    {
                        // something from header
                        val = Compute(props[1].ToString(), bi).ToString();
                        props[1] = val;
                    }
                    // This result overwrites val, so the value from Compute takes effect only
                    // through props[1].
                    val = GetValue(pi, props, bi);

                    // For a Visibility pair, a true value becomes Visible and any other value
                    // becomes Collapsed.
                    if (props[0].Equals("Visibility", StringComparison.InvariantCultureIgnoreCase))
                    {
                        if ((bool)(val == true))
                        {
                            val = Microsoft.Maui.Visibility.Visible;
                        }
                        else
                        {
                            val = Microsoft.Maui.Visibility.Collapsed;
                        }
                    }

                    // The setter receives val as resolved above; if its runtime type does not fit
                    // the property, reflection throws an ArgumentException.
                    pi.SetValue(c, val, null);
                }
            }
        }
        /// <summary>
        /// Maps WinForms property names to MAUI ones. Visible becomes IsVisible and Enabled becomes
        /// IsEnabled. ReadOnly also becomes IsEnabled with the source's negation flipped:
        /// "ReadOnly=Locked" becomes "IsEnabled=!Locked" and "ReadOnly=!Locked" becomes
        /// "IsEnabled=Locked".
        /// </summary>
        private static void FixPropertyNamesFromWinforms(string[] props)
        {
            if (props.Length == 0)
            {
                return;
            }

            if (props[0].Equals("Visible", StringComparison.InvariantCultureIgnoreCase))
            {
                props[0] = "IsVisible";
                return;
            }
            if (props[0].Equals("ReadOnly", StringComparison.InvariantCultureIgnoreCase))
            {
                props[0] = "IsEnabled";
                props[1] = props[1].Contains("!") ? props[1].Replace("!", "") : "!" + props[1];
                return;
            }

            if (props[0].Equals("Enabled", StringComparison.InvariantCultureIgnoreCase))
            {
                props[0] = "IsEnabled";
                return;
            }
        }
        /// <summary>
        /// Resolves the value for one pair. With a business item, a source containing '!' reads
        /// that header field as a bool and negates it, and a source naming a header field takes
        /// that field's value. If neither step gives a value, the source is parsed as a literal
        /// according to the property's type.
        /// </summary>
        private static dynamic GetValue(PropertyInfo pi, string[] props, BusinessItem bi)
        {
            dynamic val = null;

            if (bi != null)
            {
                // For example, "!Closed" with Closed equal to "True" gives false. A field value
                // that is not a bool leaves val null, so the literal parsing below runs on the
                // source.
                if (props[1].ToString().Contains("!"))
                {
                    bool _val;
                    if (bool.TryParse(bi.Header[props[1].ToString().Replace("!", "")].ToString(), out _val))
                    {
                        val = !_val;
                    }
                    else
                    {
                        log.Warn($"Error parsing {props[1]}, header: {bi.Header[props[1]]} as bool");
                    }
                }
                else
                {
                    // The header field name is checked ignoring case before the indexer is used.
                    if (bi.Header.Exists(prp => prp.Name.Equals(props[1], StringComparison.InvariantCultureIgnoreCase)))
                    {
                        val = bi.Header[props[1]];
                    }
                }
            }
            // int, double and decimal use Parse with the current culture, which throws on text
            // that is not a number. A bool falls back to false with a warning, and any other
            // property type gets the raw string.
            if (val == null)
            {
                if (pi.PropertyType == typeof(int))
                {
                    val = int.Parse(props[1]);
                }
                else if (pi.PropertyType == typeof(double))
                {
                    val = double.Parse(props[1]);
                }
                else if (pi.PropertyType == typeof(decimal))
                {
                    val = decimal.Parse(props[1]);
                }
                else if (pi.PropertyType == typeof(bool))
                {
                    bool _val;
                    if (bool.TryParse(props[1], out _val))
                    {
                        val = _val;
                    }
                    else
                    {
                        log.Warn("Error parsing " + props[1] + " as bool ");
                        val = false;
                    }
                }
                else
                {
                    val = props[1];
                }
            }

            return val;
        }
        /// <summary>
        /// Evaluates an expression over header fields with DataTable.Compute. The operators !, eq
        /// and ne are rewritten to not, = and &lt;&gt;, and parentheses are padded with spaces.
        /// Each other token not on the keyword list is replaced by its header value, or by "false"
        /// if the header has no such field. For example, "A eq B" with A and B both "1" becomes "1
        /// = 1", which yields true.
        /// </summary>
        private static dynamic Compute(string expression, BusinessItem bi)
        {
            dynamic res = string.Empty;
            try
            {
                // The " eq " and " ne " rewrites need a space on each side, so they match only
                // whole words between other tokens.
                string exprTmp = expression.Replace("!", " not ").Replace("(", " ( ").Replace(")", " ) ")
                    .Replace(" eq ", " = ").Replace(" ne ", " <> ");
                // Consecutive spaces give empty tokens, which the ignore list passes through
                // unchanged.
                string[] tokens = exprTmp.Trim().Split(' ');

                // Operators, boolean literals and the empty string stay as they are, and every
                // other token is looked up as a header field name.
                List<string> ignore = new List<string>() { "+", "-", "or", "and", "not", "false", "true", "eq", "ne", "=", "<>", "" };
                List<string> resolved = new List<string>();
                foreach (string token in tokens)
                {
                    // Padding has already split parentheses into tokens of their own. Trimming "("
                    // or ")" leaves an empty string, which the ignore list keeps as is.
                    var theToken = token.Trim('(').Trim(')');
                    if (!ignore.Contains(theToken))
                    {
                        string newToken = "false";
                        if (bi.Header.Exists(prp => prp.Name.Equals(theToken, StringComparison.InvariantCultureIgnoreCase)))
                        {
                            newToken = bi.Header[theToken].ToString();
                        }
                        // Replaces only the current token, not other occurrences of its text.
                        resolved.Add(token.Replace(theToken, newToken));
                    }
                    else
                    {
                        resolved.Add(token);
                    }
                }
                exprTmp = string.Join(" ", resolved);

                // DataTable.Compute throws on a malformed expression, and the catch rethrows it,
                // so the exception reaches the caller of SetCustomBindingForControl.
                DataTable dataTable = new DataTable();
                res = dataTable.Compute(exprTmp, "");
            }
            catch (Exception)
            {
                throw;
            }

            return res;
        }

        /// <summary>
        /// Reports whether CreateControl builds a view for a Type. The listed values are those with
        /// a branch that assigns a control; types 5, 6, 8 and 10 are absent.
        /// </summary>
        public static bool IsControlTypeSupported(int type)
        {
            bool ret = false;
            switch (type)
            {
                case 0:
                case 2:
                case 4:
                case (int)FormItemTypes.kButton:
                case 11:
                case 12:
                case 13:
                case 14:
                case 15:
                case 17:
                case 18:
                case 19:
                    ret = true;
                    break;
            }
            return ret;
        }
        /// <summary>
        /// Builds an empty grid for a row of grouped controls, with row and column definitions
        /// chosen by RowTemplate and a name taken from RowId. A template with no case here returns
        /// null, and no children are added.
        /// </summary>
        public static Microsoft.Maui.Controls.Grid CreateGridForGrouppedControls(ControlsRow rowData)
        {
            Microsoft.Maui.Controls.Grid content = null;

            switch (rowData.RowTemplate)
            {
                case AppDescription.RowTemplateEnum.Default:
                    content = CreateDefaultTemplateGrid(rowData);
                    break;
                case AppDescription.RowTemplateEnum.FourLabels:
                    content = CreateFourLabelsTemplateGrid(rowData);
                    break;
                case AppDescription.RowTemplateEnum.TwoControls:
                    content = CreateTwoColumnsTemplateGrid(rowData);
                    break;

                // These three icon-row templates share the same three-column layout.
                case AppDescription.RowTemplateEnum.LabelImageButtonEntry:
                case AppDescription.RowTemplateEnum.LabelImageButtonNum:
                case AppDescription.RowTemplateEnum.ImageButtonNumEntry:
                    content = CreateThreeColumnsWithIconTemplate(rowData);
                    break;
                case AppDescription.RowTemplateEnum.LabelImageButtonNumBig:
                    content = CreateRowForBiggerQtyField(rowData);
                    break;
            }

            return content;
        }

        /// <summary>
        /// Two auto-height rows over a 0.9 to 0.1 star split, so the first column gets nine tenths
        /// of the width.
        /// </summary>
        private static Microsoft.Maui.Controls.Grid CreateRowForBiggerQtyField(ControlsRow rowData)
        {
            Microsoft.Maui.Controls.Grid content = new Microsoft.Maui.Controls.Grid();
            {
                Microsoft.Maui.Controls.RowDefinitionCollection rowDefinitions = new Microsoft.Maui.Controls.RowDefinitionCollection();
                {
                    Microsoft.Maui.Controls.RowDefinition row = new Microsoft.Maui.Controls.RowDefinition() { Height = new Microsoft.Maui.GridLength(1, Microsoft.Maui.GridUnitType.Auto) };
                    rowDefinitions.Add(row);
                    row = new Microsoft.Maui.Controls.RowDefinition() { Height = new Microsoft.Maui.GridLength(1, Microsoft.Maui.GridUnitType.Auto) };
                    rowDefinitions.Add(row);
                }
                content.RowDefinitions = rowDefinitions;

                Microsoft.Maui.Controls.ColumnDefinitionCollection columnDefinitions = new Microsoft.Maui.Controls.ColumnDefinitionCollection();
                {
                    Microsoft.Maui.Controls.ColumnDefinition col = new Microsoft.Maui.Controls.ColumnDefinition() { Width = new Microsoft.Maui.GridLength(0.9, Microsoft.Maui.GridUnitType.Star) };
                    columnDefinitions.Add(col);
                    col = new Microsoft.Maui.Controls.ColumnDefinition() { Width = new Microsoft.Maui.GridLength(0.1, Microsoft.Maui.GridUnitType.Star) };
                    columnDefinitions.Add(col);
                }
                content.ColumnDefinitions = columnDefinitions;
                content.SetValue(CTControl.CTNameProperty, rowData.RowId.ToString());
            }

            return content;
        }

        /// <summary>
        /// Adds MaxRows auto-height rows. Every column except the last shares the width equally by
        /// star, and the last is fixed at 140. With MaxColumns 4 on a 440-wide grid, ignoring
        /// spacing, the first three columns get 100 each. With MaxColumns 1, the only column is the
        /// fixed one.
        /// </summary>
        private static Microsoft.Maui.Controls.Grid CreateFourLabelsTemplateGrid(ControlsRow rowData)
        {
            Microsoft.Maui.Controls.Grid content = new Microsoft.Maui.Controls.Grid();
            {
                Microsoft.Maui.Controls.RowDefinitionCollection rowDefinitions = new Microsoft.Maui.Controls.RowDefinitionCollection();
                for (int i = 0; i < rowData.MaxRows; i++)
                {
                    Microsoft.Maui.Controls.RowDefinition row = new Microsoft.Maui.Controls.RowDefinition() { Height = new Microsoft.Maui.GridLength(1, Microsoft.Maui.GridUnitType.Auto) };
                    rowDefinitions.Add(row);
                }
                content.RowDefinitions = rowDefinitions;

                Microsoft.Maui.Controls.ColumnDefinitionCollection columnDefinitions = new Microsoft.Maui.Controls.ColumnDefinitionCollection();
                for (int i = 0; i < rowData.MaxColumns; i++)
                {
                    Microsoft.Maui.Controls.ColumnDefinition col;
                    if (i != rowData.MaxColumns - 1)
                    {
                        col = new Microsoft.Maui.Controls.ColumnDefinition() { Width = new Microsoft.Maui.GridLength(1, Microsoft.Maui.GridUnitType.Star) };
                    }
                    else
                    {
                        col = new Microsoft.Maui.Controls.ColumnDefinition() { Width = new Microsoft.Maui.GridLength(140, Microsoft.Maui.GridUnitType.Absolute) };
                    }
                    columnDefinitions.Add(col);
                }
                content.ColumnDefinitions = columnDefinitions;
                content.SetValue(CTControl.CTNameProperty, rowData.RowId.ToString());
            }

            return content;
        }

        /// <summary>
        /// One auto-height row with star widths 0.35, 0.55 and 0.1, which is 35%, 55% and 10% of
        /// the width.
        /// </summary>
        private static Microsoft.Maui.Controls.Grid CreateThreeColumnsWithIconTemplate(ControlsRow rowData)
        {
            Microsoft.Maui.Controls.Grid content = new Microsoft.Maui.Controls.Grid();
            {
                Microsoft.Maui.Controls.RowDefinitionCollection rowDefinitions = new Microsoft.Maui.Controls.RowDefinitionCollection();
                {
                    Microsoft.Maui.Controls.RowDefinition row = new Microsoft.Maui.Controls.RowDefinition() { Height = new Microsoft.Maui.GridLength(1, Microsoft.Maui.GridUnitType.Auto) };
                    rowDefinitions.Add(row);
                }
                content.RowDefinitions = rowDefinitions;

                Microsoft.Maui.Controls.ColumnDefinitionCollection columnDefinitions =
                    new Microsoft.Maui.Controls.ColumnDefinitionCollection();
                Microsoft.Maui.Controls.ColumnDefinition col =
                    new Microsoft.Maui.Controls.ColumnDefinition() { Width = new Microsoft.Maui.GridLength(0.35, Microsoft.Maui.GridUnitType.Star) };
                columnDefinitions.Add(col);

                col =
                    new Microsoft.Maui.Controls.ColumnDefinition() { Width = new Microsoft.Maui.GridLength(0.55, Microsoft.Maui.GridUnitType.Star) };
                columnDefinitions.Add(col);

                col =
                    new Microsoft.Maui.Controls.ColumnDefinition() { Width = new Microsoft.Maui.GridLength(0.1, Microsoft.Maui.GridUnitType.Star) };
                columnDefinitions.Add(col);


                content.ColumnDefinitions = columnDefinitions;
                content.SetValue(CTControl.CTNameProperty, rowData.RowId.ToString());
            }

            return content;
        }

        /// <summary>
        /// One auto-height row split into 35% and 65% of the width.
        /// </summary>
        private static Microsoft.Maui.Controls.Grid CreateTwoColumnsTemplateGrid(ControlsRow rowData)
        {
            Microsoft.Maui.Controls.Grid content = new Microsoft.Maui.Controls.Grid();
            {
                Microsoft.Maui.Controls.RowDefinitionCollection rowDefinitions = new Microsoft.Maui.Controls.RowDefinitionCollection();
                {
                    Microsoft.Maui.Controls.RowDefinition row = new Microsoft.Maui.Controls.RowDefinition() { Height = new Microsoft.Maui.GridLength(1, Microsoft.Maui.GridUnitType.Auto) };
                    rowDefinitions.Add(row);
                }
                content.RowDefinitions = rowDefinitions;

                Microsoft.Maui.Controls.ColumnDefinitionCollection columnDefinitions =
                    new Microsoft.Maui.Controls.ColumnDefinitionCollection();
                Microsoft.Maui.Controls.ColumnDefinition col =
                    new Microsoft.Maui.Controls.ColumnDefinition() { Width = new Microsoft.Maui.GridLength(0.35, Microsoft.Maui.GridUnitType.Star) };
                columnDefinitions.Add(col);

                col =
                    new Microsoft.Maui.Controls.ColumnDefinition() { Width = new Microsoft.Maui.GridLength(0.65, Microsoft.Maui.GridUnitType.Star) };
                columnDefinitions.Add(col);


                content.ColumnDefinitions = columnDefinitions;
                content.SetValue(CTControl.CTNameProperty, rowData.RowId.ToString());
            }

            return content;
        }

        /// <summary>
        /// Adds MaxRows auto-height rows. Every column except the last sizes to its content, and
        /// the last takes the remaining width. MaxColumns 3 gives Auto, Auto, Star, MaxColumns 1
        /// gives one Star column, and 0 gives no column definitions.
        /// </summary>
        private static Microsoft.Maui.Controls.Grid CreateDefaultTemplateGrid(ControlsRow rowData)
        {
            Microsoft.Maui.Controls.Grid content = new Microsoft.Maui.Controls.Grid();
            {
                Microsoft.Maui.Controls.RowDefinitionCollection rowDefinitions = new Microsoft.Maui.Controls.RowDefinitionCollection();
                for (int i = 0; i < rowData.MaxRows; i++)
                {
                    Microsoft.Maui.Controls.RowDefinition row = new Microsoft.Maui.Controls.RowDefinition() { Height = new Microsoft.Maui.GridLength(1, Microsoft.Maui.GridUnitType.Auto) };
                    rowDefinitions.Add(row);
                }
                content.RowDefinitions = rowDefinitions;

                Microsoft.Maui.Controls.ColumnDefinitionCollection columnDefinitions = new Microsoft.Maui.Controls.ColumnDefinitionCollection();
                for (int i = 0; i < rowData.MaxColumns; i++)
                {
                    Microsoft.Maui.Controls.ColumnDefinition col;
                    if (i != rowData.MaxColumns - 1)
                    {
                        col = new Microsoft.Maui.Controls.ColumnDefinition() { Width = new Microsoft.Maui.GridLength(1, Microsoft.Maui.GridUnitType.Auto) };
                    }
                    else
                    {
                        col = new Microsoft.Maui.Controls.ColumnDefinition() { Width = new Microsoft.Maui.GridLength(1, Microsoft.Maui.GridUnitType.Star) };
                    }
                    columnDefinitions.Add(col);
                }
                content.ColumnDefinitions = columnDefinitions;
                content.SetValue(CTControl.CTNameProperty, rowData.RowId.ToString());
            }

            return content;
        }
    }
}
