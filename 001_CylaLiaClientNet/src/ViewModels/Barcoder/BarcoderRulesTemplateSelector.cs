/*
 * Picks the display template for a barcode processing rule by its RuleType. Replace, SQL and
 * Regexp each get their own template. An item that is not a rule, or a rule of any other type,
 * gets EmptyTemplate.
 */
using CylaLia.Client.Net.Models.Barcoder.Enums;
using Microsoft.Maui.Controls;
using System;

namespace CylaLia.Client.Net.ViewModels.Barcoder;

public class BarcoderRulesTemplateSelector : DataTemplateSelector
{
    /// <summary>
    /// These templates are set from outside. One left unset makes the selector return null for its
    /// rule type.
    /// </summary>
    public DataTemplate RegexTemplate { get; set; }
    public DataTemplate SQLTemplate { get; set; }
    public DataTemplate ReplaceTemplate { get; set; }
    public DataTemplate EmptyTemplate { get; set; }

    protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
    {
        if (!(item is Models.Barcoder.IBarcodeProcessingRule barcodeProcessingRule))
        {
            return EmptyTemplate;
        }
        if (barcodeProcessingRule.RuleType == BarcodeRuleTypeEnum.Replace)
        {
            return ReplaceTemplate;
        }
        if (barcodeProcessingRule.RuleType == BarcodeRuleTypeEnum.SQL)
        {
            return SQLTemplate;
        }
        if (barcodeProcessingRule.RuleType == BarcodeRuleTypeEnum.Regexp)
        {
            return RegexTemplate;
        }
        return EmptyTemplate;
    }
}
