// Stand-in for the customer's weight scale service (WMSSettings.WeightScaleServiceAdress), served
// by the part 001 server stand-in under scale/ (see Program.cs), in the protocol of the client's
// WeightScaleHttpService: GET scales, GET scales/{id}/weight[?stable=true], POST
// scales/{id}/control/{n} (2 = tare, 3 = zero). Each scale's load comes from data/scales.json;
// zero and tare are kept in memory: gross = load - zero, net = gross - tare.
using System.Collections.Concurrent;
using System.Text.Json.Nodes;

public static class ScaleRoutes
{
    public static void MapScales(this WebApplication app)
    {
        var scales = WmsServer.Read<List<JsonObject>>("scales.json");
        // scale id -> (zero, tare).
        var state = new ConcurrentDictionary<string, (decimal Zero, decimal Tare)>();
        JsonObject Find(string id) => scales.FirstOrDefault(s => (string)s["ID"] == id);
        decimal Gross(JsonObject s) => (decimal)s["Load"] - state.GetValueOrDefault((string)s["ID"]).Zero;

        app.MapGet("scale/scales", () => scales.Select(s => new { ID = (string)s["ID"], Name = (string)s["Name"] }));
        app.MapGet("scale/scales/{id}/weight", (string id) => Find(id) is { } s
            ? Results.Ok(new { NetWeight = Gross(s) - state.GetValueOrDefault(id).Tare, GrossWeight = Gross(s), UoM = (string)s["UoM"] })
            : Results.NotFound());
        app.MapPost("scale/scales/{id}/control/{n:int}", (string id, int n) =>
        {
            if (Find(id) is not { } s)
                return Results.NotFound();
            if (n == 2)
                state[id] = (state.GetValueOrDefault(id).Zero, Gross(s));
            else if (n == 3)
                state[id] = ((decimal)s["Load"], 0);
            return Results.Ok();
        });
    }

    /// <summary>The WMS settings with a relative scale service address made absolute on this server.</summary>
    internal static JsonNode Settings(JsonNode settings, HttpRequest request)
    {
        var copy = settings.DeepClone();
        var address = (string)copy["WeightScaleServiceAdress"];
        if (!string.IsNullOrEmpty(address) && !Uri.IsWellFormedUriString(address, UriKind.Absolute))
            copy["WeightScaleServiceAdress"] = $"{request.Scheme}://{request.Host}/{address}";
        return copy;
    }
}
