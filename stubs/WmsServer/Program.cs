// Stand-in for part 001's warehouse server (an ERP-backed WMS server): an ASP.NET Core minimal API
// written from the client's requests. Users, company databases
// and settings are read from data/; sessions are kept in memory. Routes match case-insensitively;
// JSON is PascalCase with numeric enums, as the client reads it.
// Start: dotnet run --project stubs/WmsServer -- --urls http://127.0.0.1:5080
using System.Collections.Concurrent;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

WmsServer.Create(args).Run();

public record User(string UserNameWMS, string Password, string BarCode, string UserNameSAP);

public record Company(string ServerName, string CompanyName, string DatabaseName, string Version);

public static class WmsServer
{
    internal static readonly string Data = Path.Combine(AppContext.BaseDirectory, "data");

    internal static T Read<T>(string file) => JsonSerializer.Deserialize<T>(File.ReadAllText(Path.Combine(Data, file)));

    public static WebApplication Create(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
        var app = builder.Build();

        var server = Read<JsonObject>("server.json");
        var users = Read<List<User>>("users.json");
        var companies = Read<List<Company>>("companies.json");
        var multiTenant = (bool)server["MultiTenant"];
        // token -> user of each open session.
        var sessions = new ConcurrentDictionary<string, User>();

        User Find(string name, string password, string barcode) => string.IsNullOrEmpty(barcode)
            ? users.FirstOrDefault(u => u.UserNameWMS.Equals(name, StringComparison.OrdinalIgnoreCase) && u.Password == password)
            : users.FirstOrDefault(u => u.BarCode == barcode);

        // Basic credentials: hardwareKey'terminal'server'database'user'password'barcode.
        IResult Identify(HttpRequest request)
        {
            var f = AuthenticationHeaderValue.TryParse(request.Headers.Authorization, out var auth) && auth.Scheme == "Basic"
                ? Encoding.UTF8.GetString(Convert.FromBase64String(auth.Parameter ?? "")).Split('\'') : [];
            if (f.Length != 7)
                return Results.Ok(new { ErrorMessage = "Invalid credentials" });
            var user = Find(f[4], f[5], f[6]);
            if (user == null)
                return Results.Ok(new { ErrorMessage = string.IsNullOrEmpty(f[6]) ? "Invalid user name or password" : "Unknown login barcode" });
            // No database chosen yet: the first one is the default.
            var company = f[3] == "" ? companies[0] : companies.FirstOrDefault(c => c.DatabaseName.Equals(f[3], StringComparison.OrdinalIgnoreCase));
            if (company == null)
                return Results.Ok(new { ErrorMessage = "Unknown company database " + f[3] });
            var token = Guid.NewGuid().ToString("N");
            sessions[token] = user;
            return Results.Ok(new
            {
                Token = token, TerminalName = f[1], HardwareKey = f[0], company.ServerName, company.DatabaseName,
                user.UserNameSAP, PasswordSAP = "", user.UserNameWMS, PasswordWMS = "", BarCode = f[6], ErrorMessage = "",
            });
        }

        User Session(HttpRequest request) => sessions.GetValueOrDefault(request.Headers["token"].ToString());

        app.MapGet("Api/info", () => new { ServerVersion = (string)server["ServerVersion"], ErrorMsg = (string)null });
        app.MapGet("api/Identity/checkIsMultiTenant", () => multiTenant);
        app.MapPost("api/Identity", Identify);
        app.MapPost("api/ConfirmationUser", Identify);
        app.MapGet("api/Identity/Logout", (HttpRequest request) => sessions.TryRemove(request.Headers["token"].ToString(), out _));
        // A multi-tenant server lists the databases only to a known user; none is 204.
        app.MapGet("api/CompanyList", (string userNameWMS, string passwordWMS, HttpResponse response) =>
            Paged(response, multiTenant && Find(userNameWMS, passwordWMS, null) == null ? [] : companies.Select(c => Item(
                ("ServerName", c.ServerName), ("CompanyName", c.CompanyName), ("Version", c.Version), ("DatabaseName", c.DatabaseName)))));
        app.MapGet("Api/GetWMSSettings", (HttpRequest request) => Session(request) == null ? Results.StatusCode(403) : Results.Ok(ScaleRoutes.Settings(server["Settings"], request)));
        app.MapMenu(Session);
        app.MapSettings();
        app.MapBarcoder();
        app.MapWorkflows();
        app.MapLists();
        app.MapItems();
        app.MapScales();
        return app;
    }

    /// <summary>A SimpleBusinessItem of string properties (DataType 3 = BOString).</summary>
    internal static object Item(params (string Name, string Value)[] header) => new
    {
        Header = header.Select(p => new { p.Name, DataType = 3, p.Value, Required = false, FormatString = "" }),
        UserFields = Array.Empty<object>(),
    };

    /// <summary>Rows in one page, with the X-Pagination response header the client reads; no rows is 204.</summary>
    internal static IResult Paged(HttpResponse response, IEnumerable<object> rows)
    {
        var list = rows.ToList();
        response.Headers["X-Pagination"] = JsonSerializer.Serialize(new { TotalCount = list.Count, TotalPages = 1, PrevPageLink = "", NextPageLink = "" });
        return list.Count == 0 ? Results.NoContent() : Results.Ok(list);
    }
}
