// List routes of the part 001 server stand-in (see Program.cs): the rows of data/lists/<name>.json,
// paged (pageSize, default 5, and page; NextPageLink "" on the last page), narrowed by the client's
// $filter (substring('text', Column) joined by "||" or "or": a row matches when one of the columns
// holds the text, quotes doubled) and by names (the columns sent). A PUT posts a business item:
// only rows whose columns equal its non-empty header fields of the same name are served. Uploaded
// attachments are kept under attachments/ in the output folder; the answer is their link.
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

public static class ListRoutes
{
    public static void MapLists(this WebApplication app)
    {
        IResult Rows(string name, HttpRequest request, HttpResponse response, JsonObject bi)
        {
            var rows = WmsServer.Read<List<Dictionary<string, string>>>(Path.Combine("lists", Path.GetFileName(name) + ".json"));
            foreach (var p in bi?["Header"]?.AsArray() ?? [])
            {
                var (field, value) = ((string)p["Name"], p["Value"]?.ToString());
                if (!string.IsNullOrEmpty(value))
                    rows = rows.Where(r => !r.TryGetValue(field, out var v) || v == value).ToList();
            }
            var filters = Regex.Matches(request.Query["$filter"].ToString(), @"substring\('((?:[^']|'')*)', *(\w+)\)")
                .Select(m => (Text: m.Groups[1].Value.Replace("''", "'"), Column: m.Groups[2].Value)).ToList();
            if (filters.Count > 0)
                rows = rows.Where(r => filters.Any(f => r.TryGetValue(f.Column, out var v) && v.Contains(f.Text, StringComparison.OrdinalIgnoreCase))).ToList();
            var names = request.Query["names"].ToString().Split(',', StringSplitOptions.RemoveEmptyEntries);
            var size = int.TryParse(request.Query["pageSize"], out var s) && s > 0 ? s : 5;
            var page = int.TryParse(request.Query["page"], out var n) && n > 1 ? n : 1;
            var pages = Math.Max(1, (rows.Count + size - 1) / size);
            var link = (int p) => p < 1 || p > pages ? "" : $"{request.Scheme}://{request.Host}{request.Path}?page={p}&pageSize={size}" + (names.Length > 0 ? "&names=" + string.Join(",", names) : "");
            var result = WmsServer.Paged(response, rows.Skip((page - 1) * size).Take(size)
                .Select(r => WmsServer.Item(r.Where(c => names.Length == 0 || names.Contains(c.Key, StringComparer.OrdinalIgnoreCase)).Select(c => (c.Key, c.Value)).ToArray())));
            response.Headers["X-Pagination"] = System.Text.Json.JsonSerializer.Serialize(new { TotalCount = rows.Count, TotalPages = pages, PrevPageLink = link(page - 1), NextPageLink = link(page + 1) });
            return result;
        }

        app.MapGet("api/Lists/{name}", (string name, HttpRequest request, HttpResponse response) => Rows(name, request, response, null));
        app.MapPut("api/Lists/{name}", (string name, JsonObject bi, HttpRequest request, HttpResponse response) => Rows(name, request, response, bi));
        app.MapPost("api/attachments/loafile", async (HttpRequest request) =>
        {
            var file = (await request.ReadFormAsync()).Files[0];
            var folder = Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, "attachments")).FullName;
            var saved = Guid.NewGuid().ToString("N")[..8] + "_" + Path.GetFileName(file.FileName);
            await using (var stream = File.Create(Path.Combine(folder, saved)))
                await file.CopyToAsync(stream);
            return $"{request.Scheme}://{request.Host}/attachments/{saved}";
        }).DisableAntiforgery();
    }
}
