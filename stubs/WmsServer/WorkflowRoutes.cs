// Workflow routes of the part 001 server stand-in (see Program.cs). A workflow is served from
// data/workflows/<name>.json; an action PUT to it is answered from the "Server" rules of that file,
// applied to the posted business item: Reject (500 with a message), Confirm (a question), Options
// (a choice), then the sent uri values and Set go into the item, Number gives the next document
// number, and Next returns another workflow holding the item. Numbers given are kept in memory.
using System.Collections.Concurrent;
using System.Globalization;
using System.Text.Json.Nodes;

public static class WorkflowRoutes
{
    static readonly string[] Reserved = ["name", "action", "ignoreQuestion"];

    internal static JsonObject Workflow(string name, out JsonNode rules)
    {
        var workflow = WmsServer.Read<JsonObject>(Path.Combine("workflows", Path.GetFileName(name) + ".json"));
        rules = workflow["Server"];
        workflow.Remove("Server");
        return workflow;
    }

    public static void MapWorkflows(this WebApplication app)
    {
        // workflow name -> last document number given.
        var numbers = new ConcurrentDictionary<string, int>();

        app.MapPut("api/Workflow/Action", (string name, string action, JsonObject bi, HttpRequest request, HttpResponse response) =>
        {
            Workflow(name, out var all);
            var rules = all?[action];
            if (rules == null)
                return Results.NotFound();
            var header = bi["Header"].AsArray();
            JsonNode Field(string field) => header.FirstOrDefault(p => ((string)p["Name"]).Equals(field, StringComparison.OrdinalIgnoreCase));
            double Number(string field) => double.TryParse(Field(field)?["Value"]?.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : 0;
            void Set(string field, string value)
            {
                if (Field(field) is JsonNode p)
                    p["Value"] = value;
                else
                    header.Add(new JsonObject { ["Name"] = field, ["DataType"] = 3, ["Value"] = value, ["Required"] = false, ["FormatString"] = "" });
            }
            IResult Ask(string type, JsonNode body)
            {
                response.Headers["WMSContentType"] = type;
                return Results.Ok(body);
            }

            foreach (var reject in rules["Reject"]?.AsArray() ?? [])
            {
                var field = (string)reject["Field"];
                if (reject["Min"] == null ? string.IsNullOrEmpty(Field(field)?["Value"]?.ToString()) : Number(field) < (double)reject["Min"])
                    return Results.Content((string)reject["Message"], "text/plain", statusCode: 500);
            }
            if (rules["Confirm"] is JsonNode confirm && request.Query["ignoreQuestion"] != "true" && Number((string)confirm["Field"]) > (double)confirm["Above"])
                return Ask("Question", confirm["Question"]);
            if (rules["Options"] is JsonNode options && !request.Query.ContainsKey((string)options["KeyName"]))
                return Ask("Options", options);
            // What the client sent with the action (its resolved parameters, the chosen option) is kept in the item.
            foreach (var q in request.Query.Where(q => !Reserved.Contains(q.Key)))
                Set(q.Key, q.Value.ToString());
            foreach (var s in rules["Set"]?.AsObject() ?? [])
                Set(s.Key, s.Value.ToString());
            if (rules["Number"] != null)
                Set((string)rules["Number"], numbers.AddOrUpdate(name, 1, (_, n) => n + 1).ToString());
            if (rules["Next"] == null)
                return Results.Ok(bi);
            var next = Workflow((string)rules["Next"], out _);
            next["DataBinding"] = new JsonObject { ["Object"] = bi };
            return Results.Ok(next);
        });
    }
}
