using System.CodeDom.Compiler;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Storage;

using CylaLia.Client.Net.Models;
using CylaLia.Client.Net.Views.Controls;

namespace CylaLia.Client.Net.Resources.DataTemplates;

[XamlFilePath("Resources\\DataTemplates\\BarcoderRulesTemplates.xaml")]
public partial class BarcoderRulesTemplates : ResourceDictionary
{
	public BarcoderRulesTemplates()
	{
		InitializeComponent();
	}

    private void CT_Entry_Loaded(object sender, EventArgs e)
    {
        if (sender is CT_Entry entry)
        {
            entry.Focus();
        }
    }

    [GeneratedCode("Microsoft.Maui.Controls.SourceGen", "1.0.0.0")]
    private void InitializeComponent()
    {
        Microsoft.Maui.Controls.DataTemplate __2 = new Microsoft.Maui.Controls.DataTemplate();
        Microsoft.Maui.Controls.DataTemplate __3 = new Microsoft.Maui.Controls.DataTemplate();
        Microsoft.Maui.Controls.DataTemplate __4 = new Microsoft.Maui.Controls.DataTemplate();
        Microsoft.Maui.Controls.DataTemplate __5 = new Microsoft.Maui.Controls.DataTemplate();
        BarcoderRulesTemplates __6 = this;
        global::Microsoft.Maui.Controls.Internals.NameScope __0 = new global::Microsoft.Maui.Controls.Internals.NameScope();
        Microsoft.Maui.Controls.DataTemplate __1 = __2;
        var __3mp1 = new BarcoderRulesTemplates_3_mp1_t();
        __3mp1._scope0 = __0;
        __3mp1._scope1 = __0;
        __3mp1._scope2 = __0;
        __3mp1._scope3 = __0;
        __3mp1._scope4 = __0;
        __3mp1._scope5 = __0;
        __3mp1._scope6 = __0;
        __3mp1._scope7 = __0;
        __3mp1._scope8 = __0;
        __3mp1._scope9 = __0;
        __3mp1._scope10 = __0;
        __3mp1._scope11 = __0;
        var __3mpValues = __3mp1;
        global::System.Object[] __3mpParents = new global::System.Object[0 + 2]{
        	__2 /* <DataTemplate> */
,
        	__6 /* <BarcoderRulesTemplates> */
        };
        __3mp1.parentValues = __3mpParents;
        __3mp1.root = __6;
        ((global::Microsoft.Maui.Controls.ElementTemplate)__1).LoadTemplate = new global::System.Func<object>(__3mpValues.LoadDataTemplate);
        __6.Add("BarcodeRegex", (object)__2);
        Microsoft.Maui.Controls.DataTemplate __11 = __3;
        var __5mp1 = new BarcoderRulesTemplates_5_mp1_t();
        __5mp1._scope0 = __0;
        __5mp1._scope1 = __0;
        __5mp1._scope2 = __0;
        __5mp1._scope3 = __0;
        __5mp1._scope4 = __0;
        __5mp1._scope5 = __0;
        __5mp1._scope6 = __0;
        __5mp1._scope7 = __0;
        __5mp1._scope8 = __0;
        __5mp1._scope9 = __0;
        __5mp1._scope10 = __0;
        __5mp1._scope11 = __0;
        var __5mpValues = __5mp1;
        global::System.Object[] __5mpParents = new global::System.Object[0 + 2]{
        	__3 /* <DataTemplate> */
,
        	__6 /* <BarcoderRulesTemplates> */
        };
        __5mp1.parentValues = __5mpParents;
        __5mp1.root = __6;
        ((global::Microsoft.Maui.Controls.ElementTemplate)__11).LoadTemplate = new global::System.Func<object>(__5mpValues.LoadDataTemplate);
        __6.Add("BarcodeSQL", (object)__3);
        Microsoft.Maui.Controls.DataTemplate __7 = __4;
        var __8mp1 = new BarcoderRulesTemplates_8_mp1_t();
        __8mp1._scope0 = __0;
        __8mp1._scope1 = __0;
        __8mp1._scope2 = __0;
        __8mp1._scope3 = __0;
        __8mp1._scope4 = __0;
        __8mp1._scope5 = __0;
        __8mp1._scope6 = __0;
        __8mp1._scope7 = __0;
        __8mp1._scope8 = __0;
        __8mp1._scope9 = __0;
        __8mp1._scope10 = __0;
        __8mp1._scope11 = __0;
        var __8mpValues = __8mp1;
        global::System.Object[] __8mpParents = new global::System.Object[0 + 2]{
        	__4 /* <DataTemplate> */
,
        	__6 /* <BarcoderRulesTemplates> */
        };
        __8mp1.parentValues = __8mpParents;
        __8mp1.root = __6;
        ((global::Microsoft.Maui.Controls.ElementTemplate)__7).LoadTemplate = new global::System.Func<object>(__8mpValues.LoadDataTemplate);
        __6.Add("BarcodeReplace", (object)__4);
        Microsoft.Maui.Controls.DataTemplate __9 = __5;
        var __10mp1 = new BarcoderRulesTemplates_10_mp1_t();
        __10mp1._scope0 = __0;
        __10mp1._scope1 = __0;
        __10mp1._scope2 = __0;
        __10mp1._scope3 = __0;
        __10mp1._scope4 = __0;
        __10mp1._scope5 = __0;
        __10mp1._scope6 = __0;
        __10mp1._scope7 = __0;
        __10mp1._scope8 = __0;
        __10mp1._scope9 = __0;
        __10mp1._scope10 = __0;
        __10mp1._scope11 = __0;
        var __10mpValues = __10mp1;
        global::System.Object[] __10mpParents = new global::System.Object[0 + 2]{
        	__5 /* <DataTemplate> */
,
        	__6 /* <BarcoderRulesTemplates> */
        };
        __10mp1.parentValues = __10mpParents;
        __10mp1.root = __6;
        ((global::Microsoft.Maui.Controls.ElementTemplate)__9).LoadTemplate = new global::System.Func<object>(__10mpValues.LoadDataTemplate);
        __6.Add("BarcodeEmpty", (object)__5);
    }
    private sealed partial class BarcoderRulesTemplates_3_mp1_t
    {
        internal object[] parentValues;
        internal BarcoderRulesTemplates root;
        internal global::Microsoft.Maui.Controls.Internals.NameScope _scope0;
        internal global::Microsoft.Maui.Controls.Internals.NameScope _scope1;
        internal global::Microsoft.Maui.Controls.Internals.NameScope _scope2;
        internal global::Microsoft.Maui.Controls.Internals.NameScope _scope3;
        internal global::Microsoft.Maui.Controls.Internals.NameScope _scope4;
        internal global::Microsoft.Maui.Controls.Internals.NameScope _scope5;
        internal global::Microsoft.Maui.Controls.Internals.NameScope _scope6;
        internal global::Microsoft.Maui.Controls.Internals.NameScope _scope7;
        internal global::Microsoft.Maui.Controls.Internals.NameScope _scope8;
        internal global::Microsoft.Maui.Controls.Internals.NameScope _scope9;
        internal global::Microsoft.Maui.Controls.Internals.NameScope _scope10;
        internal global::Microsoft.Maui.Controls.Internals.NameScope _scope11;

        internal object LoadDataTemplate() => new RegexRuleTemplate { root = root }.LoadDataTemplate();
    }

    // Holders of the other three templates, shaped like BarcoderRulesTemplates_3_mp1_t; each builds
    // its editor from the piece that holds it (.SqlRule, .ReplaceRule, .EmptyRule).
    private sealed class BarcoderRulesTemplates_5_mp1_t
    {
        internal object[] parentValues;
        internal BarcoderRulesTemplates root;
        internal global::Microsoft.Maui.Controls.Internals.NameScope _scope0, _scope1, _scope2, _scope3, _scope4, _scope5, _scope6, _scope7, _scope8, _scope9, _scope10, _scope11;

        internal object LoadDataTemplate() => new SqlRuleTemplate { root = root }.LoadDataTemplate();
    }

    private sealed class BarcoderRulesTemplates_8_mp1_t
    {
        internal object[] parentValues;
        internal BarcoderRulesTemplates root;
        internal global::Microsoft.Maui.Controls.Internals.NameScope _scope0, _scope1, _scope2, _scope3, _scope4, _scope5, _scope6, _scope7, _scope8, _scope9, _scope10, _scope11;

        internal object LoadDataTemplate() => new ReplaceRuleTemplate { root = root }.LoadDataTemplate();
    }

    private sealed class BarcoderRulesTemplates_10_mp1_t
    {
        internal object[] parentValues;
        internal BarcoderRulesTemplates root;
        internal global::Microsoft.Maui.Controls.Internals.NameScope _scope0, _scope1, _scope2, _scope3, _scope4, _scope5, _scope6, _scope7, _scope8, _scope9, _scope10, _scope11;

        internal object LoadDataTemplate() => CreateSelectRuleTemplate().CreateContent();
    }

    // Rule editors (.RegexRule, .SqlRule, .ReplaceRule) and their variable rows (.RegexOutputRow,
    // .SqlInputRow, .SqlOutputRow).
    private sealed partial class RegexRuleTemplate { internal BarcoderRulesTemplates root; }
    private sealed partial class SqlRuleTemplate { internal BarcoderRulesTemplates root; }
    private sealed partial class ReplaceRuleTemplate { internal BarcoderRulesTemplates root; }

    private sealed class RegexOutputRowTemplate
    {
        internal BarcoderRulesTemplates root;
        internal object LoadDataTemplate() => root.CreateOutputVariableItemTemplate().CreateContent();
    }

    private sealed class SqlInputRowTemplate
    {
        internal BarcoderRulesTemplates root;
        internal object LoadDataTemplate() => LoadInputVariableRowTemplate();
    }

    private sealed class SqlOutputRowTemplate
    {
        internal BarcoderRulesTemplates root;
        internal object LoadDataTemplate() => new RulesTemplateHost.OutputVariableRowTemplate().LoadDataTemplate();
    }
}
