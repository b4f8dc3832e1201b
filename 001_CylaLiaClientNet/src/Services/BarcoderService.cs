/*
 * Wraps the server's BarcodeDecoder API for decoders, decoder assignments, barcode tests and SQL
 * rule queries. Each method gets a ServerConnection from the Splat locator and sends a request to
 * the server. Most methods build an ActionDescription with a relative URL and parameters typed
 * "content" (a JSON body) or "uri" (named query values). Results come back in three styles: a
 * message string, an empty string on success, or a deserialized object with an out error message.
 * Failure gives null, an error string or an empty collection, depending on the method. Assignments
 * read here get their WMSTransactionCombo looked up in WMSTransactionManager's transaction
 * collection before they are returned.
 */
using CylaLia.Client.Net.CTBusinessItem;
using CylaLia.Client.Net.Models;
using CylaLia.Client.Net.Models.Barcoder;
using CylaLia.Client.Net.Models.Barcoder.FormData;
using CylaLia.Client.Net.Models.Enums;
using CylaLia.Client.Net.UI.AppDescription;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Text.Json;

namespace CylaLia.Client.Net.Services;
public class BarcoderService
{
    /// <summary>
    /// Sends the decoder as JSON in the request body. On HTTP 200 it copies the Code from the
    /// server's returned decoder into the passed object, changing the caller's instance. Both
    /// outcomes return a user-facing message, so a caller can tell success from failure only by the
    /// text.
    /// </summary>
    public string Save(BarcodeDecoderHeader decoder)
    {
        var ServerConnection = Splat.Locator.Current.GetService<ServerConnection>();
        ActionDescription action = new ActionDescription();
        action.Url = "api/BarcodeDecoder/Save";
        action.Parameters = new[]{
        new ActionParameter {
            Value= JsonSerializer.Serialize(decoder),
            Type = "content"
        }};
        var response = ServerConnection.Put("", action);
        var status = response.StatusCode;
        var content = response.ResponseContent;
        if (status == HttpStatusCode.OK)
        {
            var savedBarDecoder = JsonSerializer.Deserialize<BarcodeDecoderHeader>(content);
            decoder.Code = savedBarDecoder.Code;
            return "Save successful " + decoder.Code;
        }
        else
        {
            return "Error during save: " + content;
        }
    }
    /// <summary>
    /// Unlike the other calls, this uses the Get overload that returns the body as a string, so no
    /// status is checked. A null or empty body yields an empty list rather than null.
    /// </summary>
    public List<BarcodeDecoderHeader> GetAll()
    {
        var ServerConnection = Splat.Locator.Current.GetService<ServerConnection>();
        ActionDescription action = new ActionDescription();
        action.Url = "api/BarcodeDecoder/GetAllDecoders";
        action.Parameters = new[]{
        new ActionParameter {
        }};
        var response = ServerConnection.Get("", action);
        List<BarcodeDecoderHeader> decoders = new List<BarcodeDecoderHeader>();
        if (!string.IsNullOrEmpty(response))
        {
            decoders = JsonSerializer.Deserialize<List<BarcodeDecoderHeader>>(response);
        }
        return decoders;
    }

    /// <summary>
    /// Returns an empty string on success and a prefixed message otherwise, so callers can test
    /// with string.IsNullOrEmpty. The prefix keeps a failure result non-empty even when the server
    /// sends no body.
    /// </summary>
    public string Delete(BarcodeDecoderHeader decoder)
    {
        var ServerConnection = Splat.Locator.Current.GetService<ServerConnection>();
        ActionDescription action = new ActionDescription();
        action.Url = "api/BarcodeDecoder/DeleteDecoder";
        action.Parameters = new[]{
        new ActionParameter {
            Name="Code",
            Value=decoder.Code,
            Type = "uri"
        }};
        var response = ServerConnection.Put("", action);
        var status = response.StatusCode;
        var content = response.ResponseContent;
        if (status == HttpStatusCode.OK)
        {
            return string.Empty;
        }
        else
        {
            return "Error during delete: " + content;
        }
    }

    /// <summary>
    /// Fetches one decoder by code. On any non-200 status it returns null and passes the raw
    /// response body back through errorMsg, which is empty on success.
    /// </summary>
    public BarcodeDecoderHeader GetDecoder(string code, out string errorMsg)
    {
        var ServerConnection = Splat.Locator.Current.GetService<ServerConnection>();
        ActionDescription action = new ActionDescription();
        action.Url = "api/BarcodeDecoder/GetDecoder";
        action.Parameters = new[]{
        new ActionParameter {
            Name="Code",
            Value=code,
            Type = "uri"
        }};
        var response = ServerConnection.Put("", action);
        var status = response.StatusCode;
        var content = response.ResponseContent;
        if (status == HttpStatusCode.OK)
        {
            var decoder = JsonSerializer.Deserialize<BarcodeDecoderHeader>(content);
            errorMsg = string.Empty;
            return decoder;
        }
        else
        {
            errorMsg= content;    
            return null;
        }
    }

    /// <summary>
    /// Sends the decoder code and the barcode text as query values. It returns the parsed
    /// calculation result, or null with the response body in errorMsg.
    /// </summary>
    public BarcodeCalculationResult RunTest(string code, string barcode, out string errorMsg)
    {
        var ServerConnection = Splat.Locator.Current.GetService<ServerConnection>();
        ActionDescription action = new ActionDescription();
        action.Url = "api/BarcodeDecoder/RunTest";
        action.Parameters = new[]{
        new ActionParameter {
            Name="Code",
            Value=code,
            Type = "uri"
        },
        new ActionParameter {
            Name="barcode",
            Value=barcode,
            Type = "uri"
        }};
        var response = ServerConnection.Put("", action);
        var status = response.StatusCode;
        var content = response.ResponseContent;
        if (status == HttpStatusCode.OK)
        {
            var result = JsonSerializer.Deserialize<BarcodeCalculationResult>(content);
            errorMsg = string.Empty;
            return result;
        }
        else
        {
            errorMsg = content;
            return null;
        }
    }

    /// <summary>
    /// Works like RunTest but also sends formData.BItem as the JSON body. WMSFormDetailsService
    /// leaves BItem unset when called with skipBOProperties true, so such form data carries no
    /// business item here.
    /// </summary>
    public BarcodeCalculationResult RunTestWithBusinessItem(CurrentFormData formData, string code, string barcode, out string errorMsg)
    {
        var ServerConnection = Splat.Locator.Current.GetService<ServerConnection>();
        ActionDescription action = new ActionDescription();
        action.Url = "api/BarcodeDecoder/RunTestWithBusinessItem";
        action.Parameters = new[]{
        new ActionParameter {
            Value=JsonSerializer.Serialize(formData.BItem),
            Type = "content"
        },
        new ActionParameter {
            Name="Code",
            Value=code,
            Type = "uri"
        },
        new ActionParameter {
            Name="barcode",
            Value=barcode,
            Type = "uri"
        }};
        var response = ServerConnection.Put("", action);
        var status = response.StatusCode;
        var content = response.ResponseContent;
        if (status == HttpStatusCode.OK)
        {
            var result = JsonSerializer.Deserialize<BarcodeCalculationResult>(content);
            errorMsg = string.Empty;
            return result;
        }
        else
        {
            errorMsg = content;
            return null;
        }
    }

    /// <summary>
    /// Returns null on a non-200 status, unlike GetAll, which returns an empty list, so callers
    /// must check for null.
    /// </summary>
    public IEnumerable<BarcodeDecoderAssignment> GetDecoderAssignments(string transactionFilter, string formIdFilter)
    {
        var ServerConnection = Splat.Locator.Current.GetService<ServerConnection>();
        ActionDescription action = new ActionDescription();
        action.Url = "api/BarcodeDecoder/GetDecoderAssignments";       
        action.Parameters = new[]{
        new ActionParameter {
            Name="transactionFilter",
            Value=transactionFilter,
            Type = "uri"
        },
        new ActionParameter {
            Name="formIdFilter",
            Value=formIdFilter,
            Type = "uri"
        }};
        var response = ServerConnection.Put("", action);
        var status = response.StatusCode;
        var content = response.ResponseContent;
        if (status == HttpStatusCode.OK)
        {
            // System.Text.Json materializes IEnumerable<T> as a list, so the combo values set in
            // the loop stay on the same objects that are returned below.
            var assigns = JsonSerializer.Deserialize<IEnumerable<BarcodeDecoderAssignment>>(content);
            foreach (var assign in assigns)
            {
                // WMSTransaction holds a transaction id as text, and int.Parse throws on
                // non-numeric text, aborting the whole call. Example: "12" parses to 12 and
                // selects the transaction whose TransactionId is 12, or null if none matches.
                if (!string.IsNullOrEmpty(assign.WMSTransaction))
                {
                    int trId = int.Parse( assign.WMSTransaction);
                    assign.WMSTransactionCombo = WMSTransactionManager.GetTransactionsCollection().Where(x => x.TransactionId == trId).FirstOrDefault();
                }
                else
                {
                    // A null or empty transaction maps to the entry with TransactionId -1 if the
                    // collection has one; otherwise the combo becomes null.
                    assign.WMSTransactionCombo = WMSTransactionManager.GetTransactionsCollection().Where(x => x.TransactionId == -1).FirstOrDefault();
                }                
            }
            return assigns;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Mirrors Save: on 200 it writes the Code from the server's response into the passed
    /// assignment and returns a message containing that code.
    /// </summary>
    public string SaveAssignment(BarcodeDecoderAssignment assignment)
    {
        var ServerConnection = Splat.Locator.Current.GetService<ServerConnection>();
        ActionDescription action = new ActionDescription();
        action.Url = "api/BarcodeDecoder/SaveAssignment";
        action.Parameters = new[]{
        new ActionParameter {
            Value=JsonSerializer.Serialize(assignment),
            Type = "content"
        }};
        var response = ServerConnection.Put("", action);
        var status = response.StatusCode;
        var content = response.ResponseContent;
        if (status == HttpStatusCode.OK)
        {
            var savedAssignment = JsonSerializer.Deserialize<BarcodeDecoderAssignment>(content);
            assignment.Code = savedAssignment.Code;
            return "Save successful " + assignment.Code;
        }
        else
        {
            return "Error during save: " + content;
        }
    }
    /// <summary>
    /// Same contract as Delete: an empty string means success, and anything else is a prefixed
    /// error message.
    /// </summary>
    public string DeleteAssignment(BarcodeDecoderAssignment assignment)
    {
        var ServerConnection = Splat.Locator.Current.GetService<ServerConnection>();
        ActionDescription action = new ActionDescription();
        action.Url = "api/BarcodeDecoder/DeleteAssignment";
        action.Parameters = new[]{
        new ActionParameter {
            Name="Code",
            Value=assignment.Code,
            Type = "uri"
        }};
        var response = ServerConnection.Put("", action);
        var status = response.StatusCode;
        var content = response.ResponseContent;
        if (status == HttpStatusCode.OK)
        {
            return string.Empty;
        }
        else
        {
            return "Error during delete assignment: " + content;
        }
    }

    /// <summary>
    /// Asks which decoder applies to the current form. It sends the business item as the body plus
    /// the transaction and form id as query values, and returns null on failure with no error text.
    /// </summary>
    internal CurrentDecoderPlaceholder GetCurrentDecoder(CurrentFormData formData)
    {
        var ServerConnection = Splat.Locator.Current.GetService<ServerConnection>();
        ActionDescription action = new ActionDescription();
        action.Url = "api/BarcodeDecoder/GetCurrentDecoder";
        // The WMSTransaction enum is sent as its numeric value, so a member whose value is 3
        // travels as "3".
        action.Parameters = new[]{
        new ActionParameter {
            Value=JsonSerializer.Serialize(formData.BItem),
            Type = "content"
        },
        new ActionParameter {
            Name="WMSTransaction",
            Value=((int)formData.WMSTransaction).ToString(),
            Type = "uri"
        },
        new ActionParameter {
            Name="WMSFormId",
            Value=formData.WMSFormId,
            Type = "uri"
        }};
        var response = ServerConnection.Put("", action);
        var status = response.StatusCode;
        var content = response.ResponseContent;
        if (status == HttpStatusCode.OK)
        {
            return JsonSerializer.Deserialize<CurrentDecoderPlaceholder>(content);
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Takes a full URL, such as the one WMSFormDetailsService builds from the step's scanner
    /// action, and calls the Get overload that takes a URL and -1. Each string in the returned JSON
    /// array becomes a SimpleDataObject with only Value set. A failed call or a null array leaves
    /// the collection empty, so the method never returns null.
    /// </summary>
    internal ObservableCollection<SimpleDataObject> GetSupportedScanningSegments(string scannerSupportedSegmentsUrl)
    {
        var segments = new ObservableCollection<SimpleDataObject>();
        var ServerConnection = Splat.Locator.Current.GetService<ServerConnection>();
        var response = ServerConnection.Get(scannerSupportedSegmentsUrl, -1);
        var status = response.StatusCode;
        var content = response.ResponseContent;
        if (status == HttpStatusCode.OK)
        {
            var segmentsFromService = JsonSerializer.Deserialize<IEnumerable<string>>(content);
            if (segmentsFromService != null)
            {
                foreach (var serviceSegment in segmentsFromService)
                {
                    var segment = new SimpleDataObject();
                    segment.Value = serviceSegment;
                    segments.Add(segment);
                }
            }
        }
        return segments;
    }

    /// <summary>
    /// Fetches one assignment and resolves its WMSTransactionCombo by the same rules as
    /// GetDecoderAssignments. It returns null on failure.
    /// </summary>
    public BarcodeDecoderAssignment GetAssignmentByCode(string assignmentCode)
    {
        var ServerConnection = Splat.Locator.Current.GetService<ServerConnection>();
        ActionDescription action = new ActionDescription();
        action.Url = "api/BarcodeDecoder/GetDecoderAssignmentByCode";
        action.Parameters = new[]{
        new ActionParameter {
            Name="assignmentCode",
            Value=assignmentCode,
            Type = "uri"
        }};
        var response = ServerConnection.Put("", action);
        var status = response.StatusCode;
        var content = response.ResponseContent;
        if (status == HttpStatusCode.OK)
        {
            var assign = JsonSerializer.Deserialize<BarcodeDecoderAssignment>(content);
            if (!string.IsNullOrEmpty(assign.WMSTransaction))
            {
                // Throws if WMSTransaction is not an integer string.
                int trId = int.Parse(assign.WMSTransaction);
                assign.WMSTransactionCombo = WMSTransactionManager.GetTransactionsCollection().Where(x => x.TransactionId == trId).FirstOrDefault();
            }
            else
            {
                assign.WMSTransactionCombo = WMSTransactionManager.GetTransactionsCollection().Where(x => x.TransactionId == -1).FirstOrDefault();
            }
            return assign;
        }
        else
        {
            return null;
        }
    }
    /// <summary>
    /// msg is assigned first so the out parameter already has a value on the success path.
    /// </summary>
    public string RunTestQuery(BarcodeSQLRule barcodeSQLRule, out string msg)
    {
        msg = string.Empty;
        var ServerConnection = Splat.Locator.Current.GetService<ServerConnection>();
        ActionDescription action = new ActionDescription();
        action.Url = "api/BarcodeDecoder/RunTestQuery";
        action.Parameters = new[]{
        new ActionParameter {
            Value=JsonSerializer.Serialize(barcodeSQLRule),
            Type = "content"
        }};
        var response = ServerConnection.Put("", action);
        var status = response.StatusCode;
        var content = response.ResponseContent;
        if (status == HttpStatusCode.OK)
        {
            // The server returns a BarcodeSQLRule, and only its QueryResult goes back to the
            // caller. On failure the return is empty and msg carries the prefixed server text.
            var result = JsonSerializer.Deserialize<BarcodeSQLRule>(content);
            return result.QueryResult;
        }
        else
        {
            msg = "Error executing query: "+content;
            return string.Empty;
        }
    }

}
