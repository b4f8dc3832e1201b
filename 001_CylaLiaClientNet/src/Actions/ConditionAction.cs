/*
 * Decides whether an action's condition holds for a business item; true lets the action proceed.
 * With CompareValue, comma-separated Field names are resolved to text and compared by position,
 * ignoring case, with the comma-separated Value list. Otherwise, with Empty, each field's IsValue
 * flag is compared with a boolean from Value and combined by AND or OR. A null condition, or one
 * with neither mode set, gives true.
 */
using CylaLia.Client.Net.CTBusinessItem;
using CylaLia.Client.Net.Presenters;
using CylaLia.Client.Net.UI.AppDescription;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.Client.Net.Actions;

public class ConditionAction
{
    private const string UserFields = "UserFields";

    public static bool ToDoLoad(BusinessItem value, ActionDescription action)
    {
        if (action.Condition != null)
        {

            if (action.Condition.CompareValue)
            {
                var fields = action.Condition.Field.Split(',');
                var values = action.Condition.Value.Split(',');
                List<string> fieldValues = new List<string>();
                foreach (var itm in fields)
                {
                    if (itm.StartsWith(ConditionAction.UserFields))
                    {
                        // Drops the prefix and one separator character, so "UserFields.Priority"
                        // looks up "Priority"; a missing user field yields the text "null", which
                        // a Value entry "null" matches.
                        var itmv = itm.Substring(ConditionAction.UserFields.Length + 1);
                        if (value.UserFields != null && value.UserFields.Exists(prp => prp.Name.Equals(itmv, StringComparison.InvariantCultureIgnoreCase)))
                            fieldValues.Add(value.UserFields.FirstOrDefault(prp => prp.Name.Equals(itmv, StringComparison.InvariantCultureIgnoreCase)).Value.ToString());
                        else fieldValues.Add("null");
                    }
                    else
                    {
                        // Other names are tried as header properties first, then as a dotted
                        // parameter path through PresenterTools.GetParameterValue with a null
                        // first argument.
                        if (value.Header.Exists(prp => prp.Name.Equals(itm, StringComparison.InvariantCultureIgnoreCase)))
                        {
                            fieldValues.Add(value.Header.FirstOrDefault(prp => prp.Name.Equals(itm, StringComparison.InvariantCultureIgnoreCase)).Value.ToString());
                        }
                        else
                        {
                            ActionParameter param = new ActionParameter();
                            PresenterTools.GetParameterValue(null, param, itm.Split('.'));
                            fieldValues.Add(param.Value.ToString());
                        }
                    }
                }
                // Fewer field values than Value entries gives false; extra fields beyond the
                // values are ignored. For Field "Status" and Value "open", a header Status of
                // "Open" passes.
                for (int i = 0; i < values.Count(); i++)
                {
                    if (fieldValues.Count - 1 < i) return false;
                    if (!values[i].Equals(fieldValues[i], StringComparison.InvariantCultureIgnoreCase))
                        return false;
                }
            }
            else if (action.Condition.Empty)
            {
                List<bool> boolField = new List<bool>();
                List<bool> boolCondition = new List<bool>();
                var conditions = action.Condition.Value.Split(',');

                foreach (var condition in conditions)
                {
                    var result = false;
                    // An entry that does not parse as a boolean counts as false.
                    bool.TryParse(condition, out result);
                    boolCondition.Add(result);
                }

                var fields = action.Condition.Field.Split(',');

                foreach (var field in fields)
                {
                    boolField.Add(value.Header.FirstOrDefault(prp => prp.Name.Equals(field, StringComparison.InvariantCultureIgnoreCase)).IsValue());
                }

                if (string.IsNullOrEmpty(action.Condition.CompareType) ||
                     action.Condition.CompareType.Equals("AND", StringComparison.InvariantCultureIgnoreCase))
                {
                    // AND is the default for an empty CompareType. Fields are indexed by the Value
                    // positions, so Field needs at least as many names as Value.
                    for (int i = 0; i < boolCondition.Count; i++)
                    {
                        if (boolField[i] != boolCondition[i])
                            return false;
                    }
                }
                else  if (action.Condition.CompareType.Equals("OR", StringComparison.InvariantCultureIgnoreCase))
                {
                    // OR returns true as soon as any field matches its expected flag, and
                    // false if none does. An unknown CompareType falls through to true.
                    for (int i = 0; i < boolCondition.Count; i++)
                    {
                        if (boolField[i] == boolCondition[i])
                            return true;
                    }
                    return false;
                }





            }
        }
        return true;


    }
}
