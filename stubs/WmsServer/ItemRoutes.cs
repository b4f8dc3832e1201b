// Item routes of the part 001 server stand-in (see Program.cs), from data/items.json: a scanner
// action (api/Items/Scan) finds the item by its barcode (or code) and puts its fields (ItemCode,
// UomCode) into the scanned business item; its supported scanning segments; the units of measure the calculator converts between.
using System.Text.Json.Nodes;

public static class ItemRoutes
{
    public static void MapItems(this WebApplication app)
    {
        var items = WmsServer.Read<List<JsonObject>>("items.json");

        // The body is the client's ScannerPlaceholder: ScannerData (the scan) and the step's BusinessItem.
        app.MapPut("api/Items/Scan", (JsonObject placeholder) =>
        {
            var barcode = (string)placeholder["ScannerData"]?["Data"];
            var item = items.FirstOrDefault(i => (string)i["Barcode"] == barcode || (string)i["ItemCode"] == barcode);
            if (item == null)
                return Results.Text("Unknown barcode " + barcode, statusCode: 500);
            var bi = placeholder["BusinessItem"].AsObject();
            foreach (var p in bi["Header"].AsArray())
                if (item[(string)p["Name"]] is JsonValue value)
                    p["Value"] = value.DeepClone();
            return Results.Ok(bi);
        });
        app.MapGet("api/Items/Scan/GetSupportedScanningSegments", () => items.SelectMany(i => i["Segments"].AsArray().Select(s => (string)s)).Distinct());
        // A SimpleBusinessItem per unit (DataType 1 = BOInteger, 2 = BODouble, 3 = BOString); no units is 204.
        app.MapGet("api/items/uoms", (string itemCode) =>
        {
            var uoms = items.FirstOrDefault(i => (string)i["ItemCode"] == itemCode)?["Uoms"].AsArray();
            return uoms == null ? Results.NoContent() : Results.Ok(uoms.Select(u => new
            {
                Header = u.AsObject().Select(p => new { Name = p.Key, DataType = p.Key == "UomCode" ? 3 : p.Key == "UomEntry" ? 1 : 2, Value = p.Value.DeepClone(), Required = false, FormatString = "" }),
                UserFields = Array.Empty<object>(),
            }));
        });
    }
}
