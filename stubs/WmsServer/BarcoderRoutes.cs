// Barcode decoders of the WmsServer stand-in, written from the
// client's BarcoderService: decoders and their assignments to WMS transactions and forms are kept in
// memory, first read from data/decoders.json and data/assignments.json. RunTest applies a decoder's
// enabled rules in order to a barcode, after reading its GS1 application identifiers (data/gs1.json:
// data length by AI, negative = variable up to that length, n = any digit) when the decoder uses the
// GS1 decoder. The stand-in has no database: SQL rules, RunTestQuery and assignment conditions can't run.
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

public static class BarcoderRoutes
{
    const string Api = "api/BarcodeDecoder/";
    const string NoDatabase = "This server has no database: SQL queries can't be run";

    public static void MapBarcoder(this WebApplication app)
    {
        var decoders = WmsServer.Read<List<JsonObject>>("decoders.json");
        var assignments = WmsServer.Read<List<JsonObject>>("assignments.json");
        var gs1 = WmsServer.Read<Dictionary<string, int>>("gs1.json");

        JsonObject Find(List<JsonObject> list, string code) => list.FirstOrDefault(o => Code(o) == code);
        IResult NotFound(string what, string code) => Results.Text(what + " " + code + " not found", statusCode: 404);
        // Keeps the object under its code, giving a new one the next code of its list (D0001, A0001).
        JsonObject Keep(List<JsonObject> list, JsonObject o, string prefix)
        {
            if (string.IsNullOrEmpty(Code(o)))
                o["Code"] = prefix + (list.Select(x => int.Parse(Code(x)[1..])).DefaultIfEmpty().Max() + 1).ToString("0000");
            else
                list.RemoveAll(x => Code(x) == Code(o));
            list.Add(o);
            return o;
        }
        // An assignment as the client lists it: with the name of its decoder.
        JsonObject Named(JsonObject a)
        {
            var copy = a.DeepClone().AsObject();
            copy["BarcodeDecoderName"] = (string)Find(decoders, (string)a["BarcodeDecoderCode"])?["Name"];
            return copy;
        }
        IResult Test(string code, string barcode, HttpRequest request)
        {
            lock (decoders)
            {
                var decoder = Find(decoders, code);
                return decoder == null ? NotFound("Decoder", code) : Results.Ok(Decode(decoder, barcode ?? "", gs1, request.Headers));
            }
        }

        app.MapPut(Api + "Save", (JsonObject decoder) =>
        {
            if (string.IsNullOrEmpty((string)decoder["Name"]))
                return Results.Text("Decoder name cannot be empty", statusCode: 400);
            lock (decoders)
                return Results.Ok(Keep(decoders, decoder, "D"));
        });
        app.MapGet(Api + "GetAllDecoders", () => { lock (decoders) return decoders.ToList(); });
        app.MapPut(Api + "GetDecoder", (string code) =>
        {
            lock (decoders)
                return Find(decoders, code) is { } decoder ? Results.Ok(decoder) : NotFound("Decoder", code);
        });
        app.MapPut(Api + "DeleteDecoder", (string code) =>
        {
            lock (decoders)
            {
                if (assignments.Any(a => (string)a["BarcodeDecoderCode"] == code))
                    return Results.Text("Decoder " + code + " is assigned: delete its assignments first", statusCode: 400);
                return decoders.RemoveAll(d => Code(d) == code) > 0 ? Results.Ok() : NotFound("Decoder", code);
            }
        });
        // "" is every transaction; the form id filter matches a part of the form id.
        app.MapPut(Api + "GetDecoderAssignments", (string transactionFilter, string formIdFilter) =>
        {
            lock (decoders)
                return assignments.Where(a => string.IsNullOrEmpty(transactionFilter) || (string)a["WMSTransaction"] == transactionFilter)
                    .Where(a => ((string)a["WMSFormId"] ?? "").Contains(formIdFilter ?? "", StringComparison.OrdinalIgnoreCase))
                    .OrderBy(a => (int)a["OrderId"]).Select(Named).ToList();
        });
        app.MapPut(Api + "SaveAssignment", (JsonObject assignment) =>
        {
            lock (decoders)
                return Find(decoders, (string)assignment["BarcodeDecoderCode"]) == null
                    ? NotFound("Decoder", (string)assignment["BarcodeDecoderCode"])
                    : Results.Ok(Named(Keep(assignments, assignment, "A")));
        });
        app.MapPut(Api + "DeleteAssignment", (string code) =>
        {
            lock (decoders)
                return assignments.RemoveAll(a => Code(a) == code) > 0 ? Results.Ok() : NotFound("Assignment", code);
        });
        app.MapPut(Api + "GetDecoderAssignmentByCode", (string assignmentCode) =>
        {
            lock (decoders)
                return Find(assignments, assignmentCode) is { } a ? Results.Ok(Named(a)) : NotFound("Assignment", assignmentCode);
        });
        // The enabled decoder of the most specific assignment: its form, then its transaction, then all
        // ("-1" or empty). An assignment with a condition would need the database: it never applies.
        app.MapPut(Api + "GetCurrentDecoder", (string WMSTransaction, string WMSFormId) =>
        {
            lock (decoders)
            {
                var found = assignments.Where(a => string.IsNullOrEmpty((string)a["Condition"]))
                    .Select(a => (a, tr: (string)a["WMSTransaction"], form: (string)a["WMSFormId"], decoder: Find(decoders, (string)a["BarcodeDecoderCode"])))
                    .Where(x => (bool?)x.decoder?["Enabled"] == true)
                    .Where(x => (string.IsNullOrEmpty(x.tr) || x.tr == "-1" || x.tr == WMSTransaction) && (string.IsNullOrEmpty(x.form) || x.form == WMSFormId))
                    .OrderBy(x => string.IsNullOrEmpty(x.form)).ThenBy(x => string.IsNullOrEmpty(x.tr) || x.tr == "-1").ThenBy(x => (int)x.a["OrderId"])
                    .FirstOrDefault();
                return found.a == null ? Results.Text("No decoder assigned", statusCode: 404)
                    : Results.Ok(new { Decoder = found.decoder, AssignmentCode = Code(found.a) });
            }
        });
        app.MapPut(Api + "RunTest", (string code, string barcode, HttpRequest request) => Test(code, barcode, request));
        // The business item would feed SQL rules only, which need the database.
        app.MapPut(Api + "RunTestWithBusinessItem", (string code, string barcode, HttpRequest request) => Test(code, barcode, request));
        app.MapPut(Api + "RunTestQuery", () => Results.Text(NoDatabase, statusCode: 400));
    }

    static string Code(JsonObject o) => (string)o["Code"];

    /// <summary>Applies the decoder to the barcode: the BarcodeCalculationResult of its outputs and pass-to-output variables.</summary>
    static object Decode(JsonObject decoder, string barcode, Dictionary<string, int> gs1, IHeaderDictionary headers)
    {
        char Header(string name, char standard) => int.TryParse(headers[name], out var c) ? (char)c : standard;
        barcode = barcode.TrimStart(Header("scannerPrefix", '\x02')).TrimEnd(Header("scannerSufix", '\x03'));
        var variables = decoder["BarcodeVariables"]?.AsArray().Select(v => v.AsObject()).ToList() ?? [];
        var errors = new List<string>();
        // Variable id -> value; the first input variable (BARCODE) holds the barcode.
        var values = new Dictionary<int, string>();
        if (variables.FirstOrDefault(v => (int)v["Type"] == 0) is { } first)
            values[(int)first["Id"]] = barcode;
        if ((bool?)decoder["UseGs1Decoder"] == true)
        {
            var ais = Gs1(barcode, gs1, Header("scannerGroupSeparator", '\x1d'), errors);
            foreach (var v in variables.Where(v => (int)v["Type"] == 0 && v["GS1"] is JsonObject))
                if (ais.TryGetValue((string)v["GS1"]["Code"] ?? "", out var value))
                    values[(int)v["Id"]] = value;
        }
        string Name(JsonNode v) => (string)variables.FirstOrDefault(x => (int)x["Id"] == (int)v["Id"])?["Name"] ?? (string)v["Name"];
        foreach (var rule in decoder["Rules"]?.AsArray().Where(r => (bool?)r["Enabled"] == true) ?? [])
        {
            string failure;
            try
            {
                failure = Apply(rule, values, Name);
            }
            catch (ArgumentException e)
            {
                failure = e.Message;
            }
            if (failure == null)
                continue;
            errors.Add(rule["Name"] + ": " + failure);
            if ((bool?)rule["StopProcessingNextOnFailure"] == true)
                break;
        }
        return new
        {
            Errors = errors,
            Results = variables.Where(v => (int)v["Type"] == 2 || (bool?)v["PassToOutput"] == true).Select(v =>
            {
                var result = v.DeepClone();
                result["Value"] = values.GetValueOrDefault((int)v["Id"]);
                result["Calculated"] = values.ContainsKey((int)v["Id"]);
                return result;
            }).ToList(),
        };
    }

    /// <summary>Applies one rule (Replace 0, Regexp 1, SQL 2) to the values; null, or why it failed.</summary>
    static string Apply(JsonNode rule, Dictionary<int, string> values, Func<JsonNode, string> name)
    {
        if ((int)rule["RuleType"] == 2)
            return NoDatabase;
        var input = rule["InputVariables"]?.AsArray().FirstOrDefault();
        var outputs = rule["OutputVariables"]?.AsArray().Where(v => v != null).ToList() ?? [];
        if (input == null || outputs.Count == 0)
            return "input and output variables are not set";
        if (!values.TryGetValue((int)input["Id"], out var text))
            return "variable " + name(input) + " has no value";
        if ((int)rule["RuleType"] == 0)
        {
            var old = (string)rule["OldValue"];
            values[(int)outputs[0]["Id"]] = string.IsNullOrEmpty(old) ? text : text.Replace(old, (string)rule["NewValue"] ?? "");
            return null;
        }
        // Regexp: each output variable takes the named group of its name.
        var match = Regex.Match(text, (string)rule["Pattern"] ?? "");
        if (!match.Success)
            return "pattern " + rule["Pattern"] + " does not match " + name(input) + " '" + text + "'";
        var missing = new List<string>();
        foreach (var output in outputs)
            if (match.Groups[name(output)] is { Success: true } group)
                values[(int)output["Id"]] = group.Value;
            else
                missing.Add(name(output));
        return missing.Count == 0 ? null : "no group " + string.Join(", ", missing) + " in pattern " + rule["Pattern"];
    }

    /// <summary>The GS1 element string's application identifiers and their data (a symbology identifier like ]C1 first is skipped).</summary>
    static Dictionary<string, string> Gs1(string barcode, Dictionary<string, int> table, char separator, List<string> errors)
    {
        var ais = new Dictionary<string, string>();
        var i = Regex.IsMatch(barcode, @"^\][A-Za-z]\d") ? 3 : 0;
        while (i < barcode.Length)
        {
            if (barcode[i] == separator)
            {
                i++;
                continue;
            }
            var ai = Enumerable.Range(2, 3).Where(n => i + n <= barcode.Length).Select(n => barcode.Substring(i, n))
                .FirstOrDefault(a => table.ContainsKey(a) || table.ContainsKey(a[..^1] + "n") || table.ContainsKey(a[..^2] + "nn"));
            if (ai == null)
            {
                errors.Add("GS1: no application identifier at '" + barcode[i..] + "'");
                break;
            }
            var length = table.GetValueOrDefault(ai, table.GetValueOrDefault(ai[..^1] + "n", table.GetValueOrDefault(ai[..^2] + "nn")));
            i += ai.Length;
            var end = length > 0 ? Math.Min(i + length, barcode.Length) : barcode.IndexOf(separator, i) is var s and >= 0 ? s : barcode.Length;
            if (length > 0 && end - i < length)
                errors.Add("GS1 (" + ai + "): " + length + " characters expected");
            ais[ai] = barcode[i..end];
            i = end;
        }
        return ais;
    }
}
