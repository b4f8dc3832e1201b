/*
 * Resolves the dotted placeholder strings in an action's parameters into concrete values before
 * the action runs. The values come from the workflow service's current workflow, the workflow
 * stack, selected collection-view rows, named controls and app settings, all looked up through the
 * Splat locator. ProcessActionParameters is the entry point. It first rewrites each value with
 * ProcessParameterSpecialString, which swaps a Parent or Root workflow alias for that workflow's
 * Uid, then hands "source.member" values to GetParameterValue. When an action has more than one
 * content or jsonContent parameter, it instead packs workflow objects and jsonContent values into
 * one serialized content parameter, typing each value with the conversion helpers.
 */
using CylaLia.Client.Net.Actions;
using CylaLia.Client.Net.CTBusinessItem;
using CylaLia.Client.Net.CTBusinessObject;
using CylaLia.Client.Net.Factory;
using CylaLia.Client.Net.Settings;
using CylaLia.Client.Net.UI.AppDescription;
using CylaLia.Client.Net.UI.Workflows;
using CylaLia.Client.Net.Views.Controls;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Dispatching;
using Splat;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;

namespace CylaLia.Client.Net.Presenters
{
    /// <summary>
    /// Every member is static and fetches its services from Locator.Current on each call, so
    /// results depend on what is registered there: WorkflowsService, Workflow instances keyed by
    /// lowercased name or Uid, and MainPageController.
    /// </summary>
    public class PresenterTools
    {
        /// <summary>
        /// Rewrites a.Parameters in place, and in the combined path replaces the array. The sender
        /// is only forwarded to GetParameterValue, where a CT_CollectionView sender supplies
        /// selected-row values. A null Parameters array leaves the action untouched.
        /// </summary>
        public static void ProcessActionParameters(object sender, ActionDescription a)
        {
            WorkflowsService _workflowsService = Locator.Current.GetService<WorkflowsService>();
            if (a.Parameters != null)

            {
                // Chooses the path by counting parameters typed content or jsonContent,
                // case-insensitively, with empty types ignored. With zero or one, each parameter
                // is resolved on its own. With two or more, for example two jsonContent values,
                // their data is merged into a single content parameter below.
                if (a.Parameters.Count(pr => !string.IsNullOrEmpty(pr.Type) && (pr.Type.Equals("content", StringComparison.InvariantCultureIgnoreCase) || pr.Type.Equals("jsonContent", StringComparison.InvariantCultureIgnoreCase))) <= 1)
                {
                    foreach (var p in a.Parameters)
                    {
                        // The special-string rewrite runs before splitting, so
                        // "workflow:[{Root}].uid" reaches GetParameterValue with the root
                        // workflow's Uid after the colon. Values without a dot stay as literals.
                        p.Value = ProcessParameterSpecialString(p.Value);
                        string[] tmp = p.Value.Split('.');
                        if (tmp.Length > 1)
                        {
                            GetParameterValue(sender, p, tmp);
                        }
                    }
                }
                else
                {
                    // Collects the business items that end up serialized into the single content
                    // parameter appended after the loop.
                    var bio = new BusinessItemPlaceholder();
                    foreach (var p in a.Parameters)
                    {
                        p.Value = ProcessParameterSpecialString(p.Value);
                        string[] tmp = p.Value.Split('.');
                        if (tmp.Length > 1)
                        {
                            // Mirrors the workflow lookup in GetParameterValue, but here only the
                            // "object" member matters: it adds the workflow's business item to the
                            // placeholder instead of writing JSON into this parameter. Other
                            // workflow members keep the rewritten string.
                            if (tmp[0].ToLower(CultureInfo.InvariantCulture).StartsWith("workflow"))
                            {
                                // Defaults to the current workflow's item. A ":" suffix picks
                                // another workflow: Root via GetRootWorkflow, Parent via the
                                // ParentWorkflowID header or else the previous stack entry, and
                                // otherwise the workflow registered in the locator under the
                                // lowercased name.
                                BusinessItem wfBi = _workflowsService.Workflow.DataBinding.Object;
                                if (tmp[0].Contains(":"))
                                {
                                    var wfTemp = tmp[0].Split(':');
                                    Workflow wf = null;
                                    if (wfTemp[1].Trim(new char[] { '[', ']', '{', '}' }).Equals("Root", StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        wf = GetRootWorkflow(_workflowsService, 0);
                                    }
                                    else if (wfTemp[1].Trim(new char[] { '[', ']', '{', '}' }).Equals("Parent", StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        // This path reads the header named ParentWorkflowID,
                                        // GetParameterValue reads WorkflowParentID, and
                                        // ProcessParameterSpecialString checks both, in that
                                        // order.
                                        if (_workflowsService.Workflow.DataBinding.Object.Header.Count(pr => pr.Name.Equals("ParentWorkflowID", StringComparison.InvariantCultureIgnoreCase)) > 0)
                                        {
                                            var uid = _workflowsService.Workflow.DataBinding.Object.Header.GetValue<string>("ParentWorkflowID");
                                            wf = Locator.Current.GetService<Workflow>(uid.ToLower(CultureInfo.InvariantCulture));
                                        }
                                        else
                                        {
                                            wf = _workflowsService.Stack.ElementAtOrDefault(_workflowsService.Stack.CurrentPosition - 1);
                                        }
                                    }
                                    else
                                    {
                                        wf = Locator.Current.GetService<Workflow>(wfTemp[1].ToLower(CultureInfo.InvariantCulture));
                                    }

                                    wfBi = wf.DataBinding.Object;
                                }
                                if (tmp[1].ToLower(CultureInfo.InvariantCulture) == "object")
                                {
                                    bio.BusinessItems.Add(wfBi);
                                }
                            }
                            else
                            if (tmp[0].ToLower(CultureInfo.InvariantCulture) == "header")
                            {
                                // Uses First, so a header name with no matching property throws
                                // InvalidOperationException, whereas GetParameterValue sets an
                                // empty string. The value is plain ToString, without the
                                // comma-to-period change applied to doubles there.
                                p.Value = _workflowsService.Workflow.DataBinding.Object.Header.First(pi => pi.Name.ToLower(CultureInfo.InvariantCulture) == tmp[1].ToLower(CultureInfo.InvariantCulture)).Value.ToString();
                            }
                            else
                            {
                                // Every other source (settings, control, child, sequence) resolves
                                // exactly as in the per-parameter path.
                                GetParameterValue(sender, p, tmp);
                            }
                        }
                    }
                    {
                        // Works on a copy, so the original array is not modified while the new
                        // list drops every content-typed parameter. jsonContent parameters stay in
                        // the list as well as being packed into the item below.
                        var pl = new List<ActionParameter>(a.Parameters);
                        pl.RemoveAll(aa => aa.Type.Equals("content", StringComparison.InvariantCultureIgnoreCase));
                        if (a.Parameters.Select(w => w.Type).Any(k => k.Equals("jsonContent", StringComparison.InvariantCultureIgnoreCase)))
                        {
                            // All jsonContent parameters become header properties of one new
                            // business item, keeping their names. The typed value comes from
                            // OutputType when one is given, and otherwise from guessing at the
                            // string.
                            BusinessItem bi = new BusinessItem();
                            a.Parameters.Where(k => k.Type.Equals("jsonContent", StringComparison.InvariantCultureIgnoreCase)).ToList().ForEach(v =>
                            {
                                // Example: Value "5" with no OutputType is guessed as BOInt and
                                // stored as the integer 5. With OutputType "string" it stays the
                                // text "5".
                                var dt = !string.IsNullOrEmpty(v.OutputType) ? GetDataTypeByOutputType(v.OutputType) : GetDataTypeByStringValue(v.Value);
                                bi.Header.Add(new BusinessProperty { Name = v.Name, Value = ConvertStringValue(v.Value, dt), DataType = dt });
                            });

                            bio.BusinessItems.Add(bi);
                        }
                        // The appended parameter carries the serialized placeholder: first the
                        // workflow objects in parameter order, then the jsonContent item if there
                        // is one. It is added in this path even when the placeholder holds no
                        // items.
                        pl.Add(new ActionParameter { Name = "terefere", Type = "content", Value = JsonSerializer.Serialize(bio) });
                        a.Parameters = pl.ToArray();
                    }
                }
            }
        }

        /// <summary>
        /// Converts through the Convert class with the current culture, so a value that does not
        /// fit the chosen type throws FormatException. Unknown and any unlisted type return the
        /// string unchanged.
        /// </summary>
        private static object ConvertStringValue(string value, PropertyDataType propertyDataType)
        {
            switch (propertyDataType)
            {
                case PropertyDataType.BOBool:
                    return Convert.ToBoolean(value);

                case PropertyDataType.BODate:
                    return Convert.ToDateTime(value);

                case PropertyDataType.BODouble:
                    return Convert.ToDouble(value);

                case PropertyDataType.BOInt:
                    return Convert.ToInt32(value);

                case PropertyDataType.BOString:
                    return Convert.ToString(value);
            }
            return value;
        }

        /// <summary>
        /// Guesses a type by trying conversions in a fixed order (int, date, double, bool) and
        /// falls back to string. Each failed conversion's exception is swallowed.
        /// </summary>
        private static PropertyDataType GetDataTypeByStringValue(string value)
        {
            try
            {
                // Zero is rejected as an int. "0" also fails the date, double and bool checks,
                // since Convert.ToBoolean accepts only true/false text, so "0" is typed BOString
                // while "5" is typed BOInt.
                if (Convert.ToInt32(value) != 0)
                    return PropertyDataType.BOInt;
            }
            catch (Exception)
            {
            }
            try
            {
                // A string only counts as a date if it is no number and its year is after 2000.
                if (!double.TryParse(value, out _) && Convert.ToDateTime(value).Year > 2000)
                    return PropertyDataType.BODate;
            }
            catch (Exception)
            {
            }
            // Catches non-integer numbers such as "2.5" when the current culture uses a period as
            // the decimal sign. As with the int check, only nonzero values qualify.
            try
            {
                if (Convert.ToDouble(value) != 0)
                    return PropertyDataType.BODouble;
            }
            catch (Exception)
            {
            }
            try
            {
                // Only text that Convert.ToBoolean accepts, "true" or "false" in any letter case,
                // reaches BOBool.
                var b = Convert.ToBoolean(value);
                return PropertyDataType.BOBool;
            }
            catch (Exception)
            {
            }
            return PropertyDataType.BOString;
        }

        /// <summary>
        /// Maps an explicit OutputType name, trimmed and lowercased, to a data type. Any other
        /// name, such as "decimal", yields Unknown, which ConvertStringValue leaves as a string.
        /// </summary>
        private static PropertyDataType GetDataTypeByOutputType(string outputType)
        {
            switch (outputType.Trim().ToLower())
            {
                case "int":
                    return PropertyDataType.BOInt;

                case "string":
                    return PropertyDataType.BOString;

                case "bool":
                    return PropertyDataType.BOBool;

                case "date":
                    return PropertyDataType.BODate;

                case "double":
                    return PropertyDataType.BODouble;
            }
            return PropertyDataType.Unknown;
        }

        /// <summary>
        /// Sets p.Value from the source named by tmp[0] and the member named by tmp[1], plus tmp[2]
        /// for child items and controls. Unmatched sources or members leave p.Value as it was.
        /// </summary>
        public static void GetParameterValue(object sender, ActionParameter p, string[] tmp)
        {
            WorkflowsService _workflowsService = Locator.Current.GetService<WorkflowsService>();
            if (tmp[0].ToLower(CultureInfo.InvariantCulture).StartsWith("workflow"))
            {
                // Resolves the target workflow as in the combined path, except that Parent is
                // looked up through the WorkflowParentID header before falling back to the
                // previous stack entry.
                BusinessItem wfBi = _workflowsService.Workflow.DataBinding.Object;
                if (tmp[0].Contains(":"))
                {
                    var wfTemp = tmp[0].Split(':');
                    Workflow wf = null;
                    if (wfTemp[1].Trim(new char[] { '[', ']', '{', '}' }).Equals("Root", StringComparison.InvariantCultureIgnoreCase))
                    {
                        wf = GetRootWorkflow(_workflowsService, 0);
                    }
                    else if (wfTemp[1].Trim(new char[] { '[', ']', '{', '}' }).Equals("Parent", StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (_workflowsService.Workflow.DataBinding.Object.Header.Count(pr => pr.Name.Equals("WorkflowParentID", StringComparison.InvariantCultureIgnoreCase)) > 0)
                        {
                            var uid = _workflowsService.Workflow.DataBinding.Object.Header.GetValue<string>("WorkflowParentID");
                            wf = Locator.Current.GetService<Workflow>(uid.ToLower(CultureInfo.InvariantCulture));
                        }
                        else
                        {
                            wf = _workflowsService.Stack.ElementAtOrDefault(_workflowsService.Stack.CurrentPosition - 1);
                        }
                    }
                    else
                    {
                        wf = Locator.Current.GetService<Workflow>(wfTemp[1].ToLower(CultureInfo.InvariantCulture));
                    }

                    wfBi = wf.DataBinding.Object;
                }

                // "object" yields the whole business item as JSON, and "uid" yields its
                // WorkflowID.
                if (tmp[1].ToLower(CultureInfo.InvariantCulture) == "object")
                {
                    p.Value = JsonSerializer.Serialize(wfBi);
                }
                else if (tmp[1].ToLower(CultureInfo.InvariantCulture) == "uid")
                {
                    p.Value = wfBi.WorkflowID;
                }
                else
                if (tmp[1].ToLower(CultureInfo.InvariantCulture) == "storageunits")
                {
                    // Plates come from the resolved workflow's item plus the items of every stack
                    // workflow named editSU, in stack order.
                    List<LicensePlate> slp = new List<LicensePlate>();
                    slp.AddRange(wfBi.LicensePlates);
                    foreach (var wf in _workflowsService.Stack.Where(prp => prp.Name.Equals("editSU", StringComparison.InvariantCultureIgnoreCase)))
                    {
                        slp.AddRange(wf.DataBinding.Object.LicensePlates);
                    }
                    if (slp.Count > 0)
                    {
                        List<string> suTab = new List<string>();
                        List<LicensePlate> sus = new List<LicensePlate>();
                        foreach (var su in slp)
                        {
                            // A plate's SUCode is listed when its SUFullyPicked header is true or
                            // missing. A false flag drops only that plate's own code, not the
                            // codes of its children.
                            if (su.Header.Exists(h => h.Name.Equals("SUFullyPicked", StringComparison.InvariantCultureIgnoreCase)) ? su.Header.GetValue<bool>("SUFullyPicked") : true) //if su is picked in full to order we should not pick anything from it
                            {
                                suTab.Add(su.Header.GetValue<string>("SUCode"));
                            }
                            // Second-level plates are handled here, and everything deeper is
                            // walked breadth-first with sus as a queue: all children of tempssu
                            // are listed and queued, then the first queued plate becomes tempssu.
                            // Example: plate A holding B, with B holding C and D, gives codes A,
                            // B, C, D.
                            foreach (var ssu in su.LicensePlates)
                            {
                                var tempssu = ssu;
                                if (tempssu.Header.Exists(h => h.Name.Equals("SUFullyPicked", StringComparison.InvariantCultureIgnoreCase)) ? tempssu.Header.GetValue<bool>("SUFullyPicked") : true) //if su is picked in full to order we should not pick anything from it
                                {
                                    suTab.Add(tempssu.Header.GetValue<string>("SUCode"));
                                }
                                int leftToGet = tempssu.LicensePlates.Count;

                                while (true)
                                {
                                    while (leftToGet > 0)
                                    {
                                        foreach (var childSu in tempssu.LicensePlates)
                                        {
                                            // The existence check matches the header name
                                            // case-insensitively, so it finds the same
                                            // SUFullyPicked header that GetValue then reads.
                                            if (childSu.Header.Exists(h => h.Name.Equals("SUFUllyPicked", StringComparison.InvariantCultureIgnoreCase)) ? childSu.Header.GetValue<bool>("SUFullyPicked") : true) //if su is picked in full to order we should not pick anything from it
                                            {
                                                suTab.Add(childSu.Header.GetValue<string>("SUCode"));
                                            }
                                            sus.Add(childSu);
                                            leftToGet--;
                                        }
                                    }
                                    // The walk ends once no queued plate remains; a plate with no
                                    // children adds nothing and just advances the queue.
                                    if (sus.Count == 0) break;
                                    tempssu = sus[0];
                                    sus.Remove(tempssu);
                                    leftToGet = tempssu.LicensePlates.Count;
                                }
                            }
                        }
                        // Codes are comma-joined in visit order, with no removal of repeated
                        // codes.
                        p.Value = string.Join(",", suTab.ToArray());
                    }
                    else
                    {
                        p.Value = "";
                    }
                }
            }
            else
            if (tmp[0].ToLower(CultureInfo.InvariantCulture) == "header")
            {
                // The lookup is case-insensitive and searches only the current workflow's header.
                // A missing property gives an empty string.
                var hp = _workflowsService.Workflow.DataBinding.Object.Header.FirstOrDefault(pi => pi.Name.ToLower(CultureInfo.InvariantCulture) == tmp[1].ToLower(CultureInfo.InvariantCulture));
                if (hp != null)
                {
                    // Doubles are normalised so a decimal comma becomes a period: 1.5 formatted as
                    // "1,5" in a comma culture is sent as "1.5".
                    if (hp.Value is double)
                        p.Value = hp.Value.ToString().Replace(",", ".");
                    else
                        p.Value = hp.Value.ToString();
                }
                else
                {
                    p.Value = "";
                }
            }
            else
            if (tmp[0].ToLower(CultureInfo.InvariantCulture) == "child")
            {
                // "child.items.X" reads column X from the selected row of the sending collection
                // view, or from the current collection view when the sender is another type. With
                // no selection the value stays unchanged.
                if (tmp[1].ToLower(CultureInfo.InvariantCulture) == "items")
                {
                    if (sender is CT_CollectionView)
                    {
                        var cc = sender as CT_CollectionView;
                        if (cc != null && cc.GetSelectedItemsCount() > 0)
                        {
                            p.Value = cc.GetValue(tmp[2]);
                        }
                    }
                    else
                    {
                        var c = WorkflowPresenter.GetCUrrentCollectionView();
                        if (c != null && c.GetSelectedItemsCount() > 0)
                        {
                            p.Value = c.GetValue(tmp[2]);
                        }
                    }
                }
                else
                if (tmp[1].ToLower(CultureInfo.InvariantCulture) == "storageunits")
                {
                    // Lists the current workflow item's top-level plates by their "Code" property.
                    // The workflow storageunits member instead reads SUCode and walks nested
                    // plates.
                    var bi = _workflowsService.Workflow.DataBinding.Object;
                    if (bi.LicensePlates.Count > 0)
                    {
                        p.Value = string.Join(",", bi.LicensePlates.Select(su => $"{su["Code"]}").ToArray());
                    }
                    else
                    {
                        p.Value = "";
                    }
                }
            }
            else
            if (tmp[0].ToLower(CultureInfo.InvariantCulture) == "control")
            {
                // Controls inside row grids count too; tmp[2] names a public property that is
                // read by reflection.
                var obj = Locator.Current.GetService<MainPageController>().GetAllControls()
                    .FirstOrDefault(c => tmp[1].Equals(c.GetValue(CTControl.CTNameProperty)?.ToString(), StringComparison.InvariantCultureIgnoreCase));
                var propertyValue = obj?.GetType().GetProperty(tmp[2])?.GetValue(obj, null);
                // A missing control or a null property value leaves the parameter unchanged.
                if (propertyValue != null)
                {
                    p.Value = propertyValue.ToString();
                }
            }
            else
            {
                // "settings.Key" reads an app setting. "sequence.uid" lists the Uids of every
                // workflow on the stack, comma-joined in stack enumeration order.
                if (tmp[0].Equals("settings", StringComparison.InvariantCultureIgnoreCase))
                {
                    p.Value = SettingsManager.GetConfigAppSettingsValue(tmp[1]);
                }
                else if (tmp[0].Equals("sequence", StringComparison.InvariantCultureIgnoreCase) && tmp[1].Equals("uid", StringComparison.InvariantCultureIgnoreCase))
                {
                    p.Value = string.Join(",", _workflowsService.Stack.Select(w => w.Uid).ToArray());
                }
            }
        }

        /// <summary>
        /// Only the part before the first dot changes. A "[{Parent}]" suffix, matched as exact text
        /// ignoring case, or a Root suffix, matched after trimming brackets and braces, is replaced
        /// by that workflow's Uid. Any other suffix, or a workflow that cannot be resolved, leaves
        /// the value as given.
        /// </summary>
        public static string ProcessParameterSpecialString(string value)
        {
            string[] tmp = value.Split('.');
            if (tmp.Length > 1)
            {
                if (tmp[0].Contains(":"))
                {
                    WorkflowsService _workflowsService = Locator.Current.GetService<WorkflowsService>();
                    var wfTemp = tmp[0].Split(':');
                    Workflow wf = null;
                    // Parent is resolved from ParentWorkflowID, then WorkflowParentID, then the
                    // stack entry just below the current position.
                    if (wfTemp[1].Equals("[{Parent}]", StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (_workflowsService.Workflow.DataBinding.Object.Header.Count(pr => pr.Name.Equals("ParentWorkflowID", StringComparison.InvariantCultureIgnoreCase)) > 0)
                        {
                            var uid = _workflowsService.Workflow.DataBinding.Object.Header.GetValue<string>("ParentWorkflowID");
                            wf = Locator.Current.GetService<Workflow>(uid.ToLower(CultureInfo.InvariantCulture));
                        }
                        else
                        if (_workflowsService.Workflow.DataBinding.Object.Header.Count(pr => pr.Name.Equals("WorkflowParentID", StringComparison.InvariantCultureIgnoreCase)) > 0)
                        {
                            var uid = _workflowsService.Workflow.DataBinding.Object.Header.GetValue<string>("WorkflowParentID");
                            wf = Locator.Current.GetService<Workflow>(uid.ToLower(CultureInfo.InvariantCulture));
                        }
                        else
                        {
                            wf = _workflowsService.Stack.ElementAtOrDefault(_workflowsService.Stack.CurrentPosition - 1);
                        }
                    }
                    else
                    if (wfTemp[1].Trim(new char[] { '[', ']', '{', '}' }).Equals("Root", StringComparison.InvariantCultureIgnoreCase))
                    {
                        wf = GetRootWorkflow(_workflowsService, 0);
                    }
                    if (wf != null)
                        tmp[0] = string.Join(":", new string[] { wfTemp[0], wf.Uid });
                }
                // Rejoining with "." restores the remaining parts untouched, so
                // "workflow:[{Root}].object" keeps its ".object" member.
                return string.Join(".", tmp);
            }
            else
                return value;
        }

        /// <summary>
        /// Starting from the given stack position, entries whose name contains "Menu" or
        /// "Container" are skipped. Null when every entry is skipped.
        /// </summary>
        public static Workflow GetRootWorkflow(WorkflowsService workflowService, int position)
        {
            // Example: with a stack of MainMenu, OrderContainer, Picking, a call at position 0
            // skips the first two entries and returns Picking. ElementAtOrDefault yields null past
            // the end, which stops the recursion.
            Workflow wf = workflowService.Stack.ElementAtOrDefault(position);
            if (wf == null)
            {
                return null;
            }
            if (wf.Name.IndexOf("Menu", StringComparison.InvariantCultureIgnoreCase) >= 0 || wf.Name.IndexOf("Container", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                return GetRootWorkflow(workflowService, position + 1);
            }
            else
            {
                return wf;
            }
        }
    }
}
