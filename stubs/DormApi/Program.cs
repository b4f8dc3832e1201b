// Stand-in for the backend of part 002 (OgrenciYurduTakipMobil), see DESIGN.md "Server stand-ins":
// an ASP.NET Core minimal API that keeps everything in memory, seeded from seed.json. The client names
// no routes; these were chosen together with its *ApiService classes. Login hands out a bearer token;
// every other call but the public student count and images needs it, and the group's role (401 otherwise).
//   dotnet run --project stubs/DormApi -- --urls http://127.0.0.1:5149
using System.Globalization;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

DormServer.Build(args).Run();

public static class DormServer
{
    const string Student = "Student", Admin = "Admin", Breakfast = "Kahvalti", Dinner = "Aksam Yemegi";
    const int MaxUpcomingLeaves = 2, AnnouncementLimit = 5, SurveyLimit = 3, AnnouncementDays = 14;
    const decimal LaundryPrice = 30m;
    /// <summary>A leave may be created, edited or deleted until this time on its departure day.</summary>
    internal static readonly TimeSpan CreationCloses = new(13, 20, 0);
    static readonly string[] Categories = ["Çorba", "Ana Yemek", "Yan Yemek", "Tatlı", "Kahvaltılık"], RecordKinds = ["notes", "attendance", "late"];
    static readonly CultureInfo Tr = CultureInfo.GetCultureInfo("tr-TR");

    public static WebApplication Build(string[] args)
    {
        var app = WebApplication.CreateBuilder(args).Build();
        var db = JsonSerializer.Deserialize<Db>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")), JsonSerializerOptions.Web)!.Init();
        var gate = new SemaphoreSlim(1);

        // Bearer token of a live session and, when the group names one, its role; one call at a time.
        RouteGroupBuilder Group(string prefix, string? role) => app.MapGroup(prefix).AddEndpointFilter(async (ctx, next) =>
        {
            var auth = ctx.HttpContext.Request.Headers.Authorization.ToString();
            await gate.WaitAsync();
            try
            {
                if (!auth.StartsWith("Bearer ") || !db.Sessions.TryGetValue(auth[7..], out var user) || role != null && user.Role != role)
                    return Results.Unauthorized();
                ctx.HttpContext.Items["me"] = user;
                return await next(ctx);
            }
            finally { gate.Release(); }
        });
        static User Me(HttpContext c) => (User)c.Items["me"]!;
        static IResult Done(string? error, string ok = "Kaydedildi.") =>
            error is null ? Results.Ok(new { success = true, message = ok }) : Results.BadRequest(new { success = false, message = error });
        IEnumerable<User> Students() => db.Users.Where(u => u.Role == Student);
        User? StudentById(int id) => Students().FirstOrDefault(u => u.Id == id);
        object Profile(User u) => new
        {
            userId = u.Id, studentProfileId = u.Id, u.Username, u.FullName, u.StudentNumber, u.RoomNumber,
            roomCategory = db.Rooms.FirstOrDefault(r => r.Number == u.RoomNumber)?.Category, u.Department, u.University, u.ClassYear,
            u.Phone, u.NationalId, u.District, identityNumberMasked = u.NationalId is { Length: > 4 } n ? n[..2] + new string('*', n.Length - 4) + n[^2..] : u.NationalId,
            u.BirthDate, u.CollectionStatus, u.LaundryDebt, u.MaintenanceDebt, u.StudentNote, u.ProfileImagePath
        };
        object ListItem(User u) => new { userId = u.Id, studentProfileId = u.Id, u.FullName, u.RoomNumber, u.ClassYear, u.Department, u.ProfileImagePath };
        string Store(string folder, IFormFile file)
        {
            using var bytes = new MemoryStream();
            file.CopyTo(bytes);
            var path = $"images/{folder}/{Guid.NewGuid():N}{Path.GetExtension(file.FileName)}";
            db.Images[path] = (bytes.ToArray(), file.ContentType ?? "application/octet-stream");
            return path;
        }
        void Notify(string title, string message) =>
            db.Notifications.Add(new() { Id = db.NextId(), Title = title, Message = message, CreatedDate = DateTime.Now });

        app.MapPost("api/auth/login", (LoginRequest r) =>
        {
            var u = db.Users.FirstOrDefault(x => string.Equals(x.Username, r.Username?.Trim(), StringComparison.OrdinalIgnoreCase) && x.Password == r.Password);
            if (u is null)
                return Results.Unauthorized();
            var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24));
            db.Sessions[token] = u;
            return Results.Ok(new { token, userId = u.Id, fullName = u.FullName, role = u.Role });
        });
        app.MapGet("api/public/student-count", () => new { count = Students().Count() });
        app.MapGet("images/{**path}", (string path) =>
            db.Images.TryGetValue("images/" + path, out var f) ? Results.File(f.Bytes, f.Type) : Results.NotFound());

        // ---- any signed-in user: push token, account deletion
        var any = Group("api", null);
        any.MapPost("devices", (HttpContext c, DeviceRequest r) => { db.Devices[r.Token] = Me(c).Id; return Results.NoContent(); });
        any.MapDelete("devices/{token}", (string token) => { db.Devices.Remove(token); return Results.NoContent(); });
        any.MapGet("account-deletion", (HttpContext c) => db.Deletions.GetValueOrDefault(Me(c).Id) is { } d
            ? Results.Ok(new { d.State, d.Email, d.CodeExpiresAt, d.AttemptsRemaining, d.EffectiveAt }) : Results.Ok(new { state = 0 }));
        any.MapPost("account-deletion/start", (HttpContext c, DeletionStart r) =>
        {
            if (string.IsNullOrWhiteSpace(r.Email) || !r.Email.Contains('@'))
                return Done("Geçerli bir e-posta adresi gir.");
            var d = db.Deletions[Me(c).Id] = new() { UserId = Me(c).Id, Email = r.Email.Trim(), Reason = r.Reason, State = 1, AttemptsRemaining = 3,
                Code = RandomNumberGenerator.GetInt32(100000, 1000000).ToString(), CodeExpiresAt = DateTime.Now.AddMinutes(10) };
            // No mail can be sent from here: the code goes to the console, as a development mail sink would show it.
            Console.WriteLine($"DormApi: account deletion code for {d.Email}: {d.Code}");
            return Done(null, "Doğrulama kodu e-posta adresine gönderildi.");
        });
        any.MapPost("account-deletion/verify", (HttpContext c, DeletionVerify r) =>
        {
            if (db.Deletions.GetValueOrDefault(Me(c).Id) is not { State: 1 } d || d.CodeExpiresAt < DateTime.Now)
                return Done("Kodun süresi doldu; yeniden kod iste.");
            if (r.Code?.Trim() != d.Code)
            {
                if (--d.AttemptsRemaining <= 0)
                    db.Deletions.Remove(d.UserId);
                return Done($"Kod hatalı. Kalan deneme: {Math.Max(d.AttemptsRemaining, 0)}");
            }
            (d.State, d.VerifiedAt, d.EffectiveAt, d.CodeExpiresAt) = (2, DateTime.Now, DateTime.Now.AddDays(7), null);
            Notify("Hesap silme talebi", $"{Me(c).FullName} hesabını silme talebini doğruladı.");
            return Done(null, "Hesabın 7 gün sonra silinecek.");
        });
        any.MapPost("account-deletion/cancel", (HttpContext c) => Done(db.Deletions.Remove(Me(c).Id) ? null : "Bekleyen bir silme talebi yok.", "Silme talebi iptal edildi."));

        // ---- student
        var s = Group("api/student", Student);
        s.MapGet("profile", (HttpContext c) => Profile(Me(c)));
        s.MapPut("profile", (HttpContext c, ProfileEdit e) =>
        {
            // A mobile number is 05 and nine digits; a national ID is eleven digits.
            if (e.Phone is { } p && !Regex.IsMatch(p, @"^05\d{9}$") || e.NationalId is { } n && !Regex.IsMatch(n, @"^\d{11}$"))
                return Results.BadRequest();
            e.ApplyTo(Me(c), admin: false);
            return Results.NoContent();
        });
        s.MapPost("profile/photo", async (HttpContext c) =>
        {
            var file = (await c.Request.ReadFormAsync()).Files.FirstOrDefault();
            if (file is null)
                return Results.BadRequest();
            Me(c).ProfileImagePath = Store("profiles", file);
            return Results.Ok(new { profileImagePath = Me(c).ProfileImagePath });
        });

        s.MapGet("announcements/feed", (HttpContext c) => new
        {
            announcements = db.Announcements.Where(a => a.IsActive).OrderByDescending(a => a.CreatedDate)
                .Select(a => new { a.Id, a.Title, a.Content, a.ImagePath, a.CreatedDate, a.UpdatedDate, isUnread = !a.SeenBy.Contains(Me(c).Id) }),
            surveys = db.Surveys.Where(v => v.EndDate >= DateTime.Now).Select(v => v.View(Me(c).Id)),
        });
        s.MapGet("announcements/unread-count", (HttpContext c) => db.Announcements.Count(a => a.IsActive && !a.SeenBy.Contains(Me(c).Id)));
        s.MapPost("announcements/seen", (HttpContext c) =>
        {
            foreach (var a in db.Announcements.Where(a => a.IsActive))
                a.SeenBy.Add(Me(c).Id);
            return Results.NoContent();
        });
        s.MapPost("surveys/vote", (HttpContext c, VoteRequest r) =>
        {
            var v = db.Surveys.FirstOrDefault(v => v.Id == r.SurveyId && v.EndDate >= DateTime.Now);
            if (v is null || v.Options.All(o => o.Id != r.SurveyOptionId) || !v.Votes.TryAdd(Me(c).Id, r.SurveyOptionId))
                return Results.BadRequest();
            return Results.NoContent();
        });

        Message? Mine(HttpContext c, int id) => db.Messages.FirstOrDefault(m => m.Id == id && m.StudentUserId == Me(c).Id);
        s.MapGet("messages", (HttpContext c) => db.Messages.Where(m => m.StudentUserId == Me(c).Id).OrderByDescending(m => m.SentAt).Select(m => new
        {
            messageId = m.Id, m.AdminUserId, adminFullName = db.Users.FirstOrDefault(u => u.Id == m.AdminUserId)?.FullName, m.SentAt,
            isUnread = !m.IsRead, wasOpened = m.IsRead, actionStateText = m.ReplyText != null ? "Yanıtlandı" : m.IsRead ? "Okundu" : "Yeni",
        }));
        s.MapGet("messages/unread-count", (HttpContext c) => db.Messages.Count(m => m.StudentUserId == Me(c).Id && !m.IsRead));
        s.MapGet("messages/{id:int}", (HttpContext c, int id) => Mine(c, id) is { } m ? Results.Ok(new
        {
            messageId = m.Id, m.AdminUserId, adminFullName = db.Users.FirstOrDefault(u => u.Id == m.AdminUserId)?.FullName, m.Content, m.SentAt,
            canRespond = m.ReplyText == null, studentActionType = m.ReplyText != null ? "REPLIED" : m.IsRead ? "READ" : "", studentReplyText = m.ReplyText ?? "",
        }) : Results.NotFound());
        s.MapPost("messages/{id:int}/read", (HttpContext c, int id) =>
        {
            if (Mine(c, id) is not { } m)
                return Results.NotFound();
            if (!m.IsRead)
                db.Notices.Add(new() { NotificationId = db.NextId(), DirectMessageId = m.Id, Title = "Mesaj okundu", Message = $"{Me(c).FullName} mesajını okudu.", NotificationType = "MESSAGE_READ", CreatedDate = DateTime.Now });
            m.IsRead = true;
            return Results.NoContent();
        });
        s.MapPost("messages/{id:int}/reply", (HttpContext c, int id, ReplyRequest r) =>
        {
            if (Mine(c, id) is not { } m)
                return Results.NotFound();
            if (string.IsNullOrWhiteSpace(r.Text) || m.ReplyText != null)
                return Results.BadRequest();
            (m.ReplyText, m.IsRead) = (r.Text.Trim(), true);
            db.Notices.Add(new() { NotificationId = db.NextId(), DirectMessageId = m.Id, Title = "Öğrenci yanıtladı", Message = $"{Me(c).FullName} mesajını yanıtladı.", StudentReplyText = m.ReplyText, NotificationType = "STUDENT_REPLIED", CreatedDate = DateTime.Now });
            return Results.NoContent();
        });
        s.MapDelete("messages/resolved", (HttpContext c) => Results.Ok(db.Messages.RemoveAll(m => m.StudentUserId == Me(c).Id && m.IsRead)));

        Menu? MenuOf(DateTime date, string type) => db.Menus.FirstOrDefault(m => m.Date == date.Date && m.MealType == type);
        IEnumerable<MealDef> Dishes(Menu m) => m.Items.Select(id => db.Meals.First(x => x.Id == id));
        s.MapGet("meals", (DateTime date, string? mealType) =>
        {
            var type = mealType ?? Dinner;
            var menu = MenuOf(date, type);
            return new
            {
                selectedDate = date.Date, selectedMealType = type, hasMenu = menu != null, totalCalories = menu is null ? 0 : Dishes(menu).Sum(d => d.Calories),
                mealTypeOptions = new[] { Breakfast, Dinner },
                dayChips = Enumerable.Range(0, 7).Select(i => DateTime.Today.AddDays(i)).Select(d => new
                    { date = d, isSelected = d == date.Date, hasBreakfastMenu = MenuOf(d, Breakfast) != null, hasDinnerMenu = MenuOf(d, Dinner) != null }),
                items = menu is null ? [] : Dishes(menu).Select((d, i) => new { sortOrder = i + 1, d.Category, mealName = d.Name, d.Calories, isEmpty = false }),
            };
        });

        s.MapGet("laundry", (HttpContext c) => db.Laundry.Where(l => l.UserId == Me(c).Id).OrderByDescending(l => l.UsedAt));
        s.MapPost("laundry", (HttpContext c) =>
        {
            db.Laundry.Add(new() { Id = db.NextId(), UserId = Me(c).Id, UsedAt = DateTime.Now, Amount = LaundryPrice });
            Me(c).LaundryDebt += LaundryPrice;
            return Done(null, $"Kullanım kaydedildi, borcuna {LaundryPrice:N0} TL eklendi.");
        });

        object ComplaintView(Complaint x) => new { x.Id, x.Category, x.SubCategory, x.Description, x.RoomNumber, studentFullName = db.Users.FirstOrDefault(u => u.Id == x.UserId)?.FullName, x.IsResolved, x.CreatedDate };
        s.MapGet("complaints", (HttpContext c) => db.Complaints.Where(x => x.UserId == Me(c).Id).OrderByDescending(x => x.CreatedDate).Select(ComplaintView));
        s.MapPost("complaints", (HttpContext c, ComplaintRequest r) =>
        {
            if (string.IsNullOrWhiteSpace(r.Category))
                return Results.BadRequest();
            var x = new Complaint { Id = db.NextId(), UserId = Me(c).Id, Category = r.Category, SubCategory = r.SubCategory ?? "", Description = r.Description ?? "", RoomNumber = Me(c).RoomNumber, CreatedDate = DateTime.Now };
            db.Complaints.Add(x);
            Notify("Yeni şikayet", $"{Me(c).FullName}: {x.Category}");
            return Results.Ok(ComplaintView(x));
        });

        // Weekend leave: Friday to Sunday of the next four weeks; today's day only until CreationCloses.
        bool Selectable(DateTime d, DateTime now) => d.Date >= now.Date && d.Date < now.Date.AddDays(28)
            && d.DayOfWeek is DayOfWeek.Friday or DayOfWeek.Saturday or DayOfWeek.Sunday && (d.Date > now.Date || now.TimeOfDay < CreationCloses);
        List<Leave> Upcoming(int userId, DateTime now) => db.Leaves.Where(l => l.UserId == userId && l.ReturnDate.Date >= now.Date).ToList();
        string? LeaveError(User me, DateTime? dep, DateTime? ret, string? dest, Leave? editing)
        {
            var now = DateTime.Now;
            if (string.IsNullOrWhiteSpace(dest))
                return "Hedef seçilmedi.";
            if (dep is null || ret is null || ret.Value.Date < dep.Value.Date)
                return "Dönüş tarihi, gidiş tarihinden önce olamaz.";
            if (!Selectable(dep.Value, now) || !Selectable(ret.Value, now) || (ret.Value.Date - dep.Value.Date).Days > 2)
                return "Seçili aralık izin verilen hafta sonu günleri dışında.";
            if (editing != null && now >= editing.EditWindowEnd)
                return "Bu iznin düzenleme süresi doldu.";
            var mine = Upcoming(me.Id, now).Where(l => l != editing).ToList();
            if (mine.Any(l => dep.Value.Date <= l.ReturnDate.Date && ret.Value.Date >= l.DepartureDate.Date))
                return "Bu tarihlerde zaten bir izin kaydın var.";
            return editing == null && mine.Count >= MaxUpcomingLeaves ? $"En fazla {MaxUpcomingLeaves} ileri tarihli izin kaydın olabilir." : null;
        }
        s.MapGet("weekend-leave", (HttpContext c) =>
        {
            var now = DateTime.Now;
            var mine = Upcoming(Me(c).Id, now);
            return new
            {
                months = Enumerable.Range(0, 28).Select(i => now.Date.AddDays(i)).GroupBy(d => d.Month).Select(g => new
                {
                    monthTitle = g.First().ToString("MMMM yyyy", Tr),
                    days = g.Select(d => new { date = d, isToday = d == now.Date, isSelectable = Selectable(d, now), isLocked = !Selectable(d, now),
                        isInSavedRange = mine.Any(l => l.Covers(d)), savedLeaveCount = db.Leaves.Count(l => l.Covers(d)) }),
                }),
                summary = new
                {
                    isCreationAllowed = mine.Count < MaxUpcomingLeaves,
                    creationClosedReason = mine.Count < MaxUpcomingLeaves ? null : $"En fazla {MaxUpcomingLeaves} ileri tarihli izin kaydın olabilir.",
                    upcomingLeaves = mine.OrderBy(l => l.DepartureDate).Select(l => new
                        { l.Id, l.Destination, l.DepartureDate, l.ReturnDate, l.EditWindowEnd, isEditable = now < l.EditWindowEnd, l.Status }),
                },
            };
        });
        s.MapGet("weekend-leave/count", (HttpContext c) => Upcoming(Me(c).Id, DateTime.Now).Count);
        s.MapPost("weekend-leave", (HttpContext c, LeaveRequest r) =>
        {
            var error = LeaveError(Me(c), r.DepartureDate, r.ReturnDate, r.Destination, null);
            if (error is null)
                db.Leaves.Add(new() { Id = db.NextId(), UserId = Me(c).Id, DepartureDate = r.DepartureDate!.Value.Date, ReturnDate = r.ReturnDate!.Value.Date, Destination = r.Destination!.Trim() });
            return Done(error, "Hafta sonu izin kaydın oluşturuldu.");
        });
        s.MapPut("weekend-leave/{id:int}", (HttpContext c, int id, LeaveRequest r) =>
        {
            if (db.Leaves.FirstOrDefault(l => l.Id == id && l.UserId == Me(c).Id) is not { } leave)
                return Results.NotFound();
            var error = LeaveError(Me(c), r.DepartureDate, r.ReturnDate, r.Destination, leave);
            if (error is null)
                (leave.DepartureDate, leave.ReturnDate, leave.Destination) = (r.DepartureDate!.Value.Date, r.ReturnDate!.Value.Date, r.Destination!.Trim());
            return Done(error, "İzin düzenlemesi kaydedildi.");
        });
        s.MapDelete("weekend-leave/{id:int}", (HttpContext c, int id) =>
        {
            if (db.Leaves.FirstOrDefault(l => l.Id == id && l.UserId == Me(c).Id) is not { } leave)
                return Results.NotFound();
            if (DateTime.Now >= leave.EditWindowEnd)
                return Done("Bu iznin düzenleme süresi doldu.");
            db.Leaves.Remove(leave);
            return Done(null, "İzin silindi.");
        });

        // ---- admin
        var a = Group("api/admin", Admin);
        IEnumerable<Survey> ActiveSurveys() => db.Surveys.Where(v => v.EndDate >= DateTime.Now);
        object AdminAnnouncement(Announcement x) => new
            { x.Id, x.Title, x.Content, x.ImagePath, x.IsActive, x.CreatedDate, x.UpdatedDate, remainingDays = (x.CreatedDate.Date.AddDays(AnnouncementDays) - DateTime.Today).Days };
        a.MapGet("announcements", () => new
        {
            adminUnreadNotificationCount = db.Notifications.Count(n => !n.IsRead),
            activeAnnouncementCount = db.Announcements.Count(x => x.IsActive), activeAnnouncementLimit = AnnouncementLimit,
            activeSurveyCount = ActiveSurveys().Count(), activeSurveyLimit = SurveyLimit,
            templateOptions = db.Templates,
            activeAnnouncements = db.Announcements.Where(x => x.IsActive).OrderByDescending(x => x.CreatedDate).Select(AdminAnnouncement),
            inactiveAnnouncements = db.Announcements.Where(x => !x.IsActive).OrderByDescending(x => x.CreatedDate).Select(AdminAnnouncement),
            activeSurveys = ActiveSurveys().Select(v => v.View(0)),
        });
        // Multipart: title, content, isActive, selectedTemplatePath and an optional image file.
        async Task<IResult> SaveAnnouncement(HttpRequest req, int? id)
        {
            var form = await req.ReadFormAsync();
            var x = id is null ? new Announcement { Id = db.NextId(), CreatedDate = DateTime.Now } : db.Announcements.FirstOrDefault(x => x.Id == id);
            if (x is null)
                return Results.NotFound();
            var active = form["isActive"] != "false";
            if (string.IsNullOrWhiteSpace(form["title"]) || string.IsNullOrWhiteSpace(form["content"]))
                return Results.BadRequest();
            if (active && !(x.IsActive && id != null) && db.Announcements.Count(a => a.IsActive) >= AnnouncementLimit)
                return Results.Conflict();
            (x.Title, x.Content, x.IsActive) = (form["title"].ToString().Trim(), form["content"].ToString().Trim(), active);
            x.ImagePath = form.Files.Count > 0 ? Store("announcements", form.Files[0])
                : string.IsNullOrWhiteSpace(form["selectedTemplatePath"]) ? x.ImagePath : form["selectedTemplatePath"].ToString().TrimStart('/');
            if (id is null)
                db.Announcements.Add(x);
            else
                x.UpdatedDate = DateTime.Now;
            return Results.Ok(AdminAnnouncement(x));
        }
        a.MapPost("announcements", (HttpRequest req) => SaveAnnouncement(req, null));
        a.MapPut("announcements/{id:int}", (HttpRequest req, int id) => SaveAnnouncement(req, id));
        a.MapPut("announcements/{id:int}/active/{value:bool}", (int id, bool value) =>
        {
            if (db.Announcements.FirstOrDefault(x => x.Id == id) is not { } x)
                return Results.NotFound();
            if (value && !x.IsActive && db.Announcements.Count(a => a.IsActive) >= AnnouncementLimit)
                return Results.Conflict();
            (x.IsActive, x.UpdatedDate) = (value, DateTime.Now);
            return Results.NoContent();
        });
        a.MapDelete("announcements/{id:int}", (int id) => db.Announcements.RemoveAll(x => x.Id == id) > 0 ? Results.NoContent() : Results.NotFound());
        a.MapPost("surveys", (SurveyRequest r) =>
        {
            var options = r.Options?.Where(o => !string.IsNullOrWhiteSpace(o)).ToList() ?? [];
            if (string.IsNullOrWhiteSpace(r.Title) || options.Count is < 2 or > 4 || r.VisibilityHours <= 0)
                return Results.BadRequest();
            if (ActiveSurveys().Count() >= SurveyLimit)
                return Results.Conflict();
            db.Surveys.Add(new() { Id = db.NextId(), Title = r.Title.Trim(), CreatedDate = DateTime.Now, EndDate = DateTime.Now.AddHours(r.VisibilityHours),
                Options = options.Select(o => new SurveyOption { Id = db.NextId(), Text = o.Trim() }).ToList() });
            return Results.NoContent();
        });
        a.MapDelete("surveys/{id:int}", (int id) => db.Surveys.RemoveAll(x => x.Id == id) > 0 ? Results.NoContent() : Results.NotFound());

        a.MapGet("complaints", () => db.Complaints.OrderByDescending(x => x.CreatedDate).Select(ComplaintView));

        object? Section(Menu? m) => m is null ? null : new
            { menuId = m.Id, totalCalories = Dishes(m).Sum(d => d.Calories), items = Dishes(m).Select(d => new { d.Name, d.Category, d.Calories }) };
        a.MapGet("meals", (DateTime date, string? mealType) => new
        {
            selectedMenuDate = date.Date, selectedMealType = mealType ?? Dinner, categoryOptions = Categories, mealTypeOptions = new[] { Breakfast, Dinner },
            mealDefinitions = db.Meals.OrderBy(m => m.Name),
            soupOptions = db.Meals.Where(m => m.Category == "Çorba"), mainCourseOptions = db.Meals.Where(m => m.Category == "Ana Yemek"),
            sideOptions = db.Meals.Where(m => m.Category == "Yan Yemek"), fourthMealOptions = db.Meals.Where(m => m.Category == "Tatlı"),
            breakfastOptions = db.Meals.Where(m => m.Category == "Kahvaltılık"),
            existingMenus = db.Menus.OrderByDescending(m => m.Date).Select(m => new
            {
                m.Id, menuDate = m.Date, m.MealType, totalCalories = Dishes(m).Sum(d => d.Calories),
                items = Dishes(m).Select((d, i) => new { sortOrder = i + 1, mealDefinitionId = d.Id, mealName = d.Name, d.Category, d.Calories }),
            }),
            calendarDays = Enumerable.Range(0, 14).Select(i => DateTime.Today.AddDays(i)).Select(d => new
                { date = d, hasBreakfastMenu = MenuOf(d, Breakfast) != null, hasDinnerMenu = MenuOf(d, Dinner) != null, isSelected = d == date.Date }),
        });
        a.MapGet("meals/day", (DateTime date) => new { date = date.Date, dateLabel = date.ToString("d MMMM yyyy, dddd", Tr), breakfast = Section(MenuOf(date, Breakfast)), dinner = Section(MenuOf(date, Dinner)) });
        a.MapPost("meals/definitions", (MealDef r) =>
        {
            if (string.IsNullOrWhiteSpace(r.Name) || !Categories.Contains(r.Category) || r.Calories < 0 || db.Meals.Any(m => string.Equals(m.Name, r.Name.Trim(), StringComparison.OrdinalIgnoreCase)))
                return Results.BadRequest();
            (r.Id, r.Name, r.CreatedAt) = (db.NextId(), r.Name.Trim(), DateTime.Now);
            db.Meals.Add(r);
            return Results.Ok(r);
        });
        a.MapPut("meals/definitions/rename", (RenameRequest r) =>
        {
            if (db.Meals.FirstOrDefault(m => m.Id == r.Id) is not { } m)
                return Results.NotFound();
            if (string.IsNullOrWhiteSpace(r.NewName))
                return Results.BadRequest();
            m.Name = r.NewName.Trim();
            return Results.NoContent();
        });
        a.MapPost("meals/menus", (MenuRequest r) =>
        {
            int?[] slots = r.MealType == Breakfast ? [r.BreakfastMealDefinitionId1, r.BreakfastMealDefinitionId2]
                : r.MealType == Dinner ? [r.SoupMealDefinitionId, r.MainCourseMealDefinitionId, r.SideMealDefinitionId, r.FourthMealDefinitionId] : [];
            var items = slots.OfType<int>().ToList();
            if (items.Count == 0 || items.Any(id => db.Meals.All(m => m.Id != id)))
                return Results.BadRequest();
            var menu = MenuOf(r.MenuDate, r.MealType!);
            if (menu is null)
                db.Menus.Add(menu = new() { Id = db.NextId(), Date = r.MenuDate.Date, MealType = r.MealType! });
            menu.Items = items;
            return Results.Ok(new { menu.Id });
        });

        a.MapGet("messages/notifications", () => db.Notices.OrderByDescending(n => n.CreatedDate));
        a.MapDelete("messages/notifications", () => { db.Notices.Clear(); return Results.NoContent(); });
        a.MapGet("messages/students", (string? term) => Students()
            .Where(u => string.IsNullOrWhiteSpace(term) || u.FullName.Contains(term.Trim(), StringComparison.CurrentCultureIgnoreCase) || u.StudentNumber == term.Trim() || u.RoomNumber == term.Trim())
            .Select(u => new { studentUserId = u.Id, u.FullName, u.StudentNumber, u.RoomNumber }));
        a.MapPost("messages", (HttpContext c, SendRequest r) =>
        {
            if (StudentById(r.StudentUserId) is null || string.IsNullOrWhiteSpace(r.Content))
                return Results.BadRequest();
            db.Messages.Add(new() { Id = db.NextId(), AdminUserId = Me(c).Id, StudentUserId = r.StudentUserId, Content = r.Content.Trim(), SentAt = DateTime.Now });
            return Results.NoContent();
        });
        a.MapGet("messages/history/{studentUserId:int}", (int studentUserId) => db.Messages.Where(m => m.StudentUserId == studentUserId).OrderByDescending(m => m.SentAt).Select(m => new
        {
            notificationId = m.Id, directMessageId = m.Id, title = "Gönderilen mesaj", message = m.Content, studentReplyText = m.ReplyText,
            notificationType = m.ReplyText != null ? "STUDENT_REPLIED" : m.IsRead ? "MESSAGE_READ" : null, createdDate = m.SentAt, isUnread = !m.IsRead,
        }));

        a.MapGet("notifications", () => new { notifications = db.Notifications.OrderByDescending(n => n.CreatedDate), unreadCount = db.Notifications.Count(n => !n.IsRead) });
        a.MapDelete("notifications/{id:int}", (int id) => db.Notifications.RemoveAll(n => n.Id == id) > 0 ? Results.NoContent() : Results.NotFound());

        a.MapGet("rooms", () =>
        {
            var rooms = db.Rooms.Select(r => new
            {
                roomNumber = r.Number, r.Floor, r.Slot, r.Capacity, occupancy = Students().Count(u => u.RoomNumber == r.Number),
                hasUnresolvedComplaint = db.Complaints.Any(x => !x.IsResolved && x.RoomNumber == r.Number),
                students = Students().Where(u => u.RoomNumber == r.Number).Select(ListItem),
                complaints = db.Complaints.Where(x => !x.IsResolved && x.RoomNumber == r.Number).Select(x => new { x.Id, x.Category, x.SubCategory }),
            }).ToList();
            return new
            {
                rooms, totalRoomCount = rooms.Count, availableRoomCount = rooms.Count(r => r.occupancy < r.Capacity),
                problemRoomCount = rooms.Count(r => r.hasUnresolvedComplaint), unresolvedComplaintCount = db.Complaints.Count(x => !x.IsResolved),
            };
        });

        a.MapGet("users", (int? selectedUserId) => new
        {
            students = Students().OrderBy(u => u.FullName).Select(ListItem),
            selectedStudent = selectedUserId is { } id && StudentById(id) is { } u ? Profile(u) : null, selectedUserId,
            adminUnreadNotificationCount = db.Notifications.Count(n => !n.IsRead),
        });
        a.MapGet("users/new-form", () => new
        {
            generatedUsername = Enumerable.Range(1, 10000).Select(i => "ogrenci" + i).First(n => db.Users.All(u => u.Username != n)),
            roomOccupancies = db.Rooms.Select(r => (r, n: Students().Count(u => u.RoomNumber == r.Number)))
                .Select(x => new { roomNumber = x.r.Number, x.r.Floor, x.r.Capacity, occupancy = x.n, isFull = x.n >= x.r.Capacity }),
        });
        a.MapPost("users", (NewStudent r) =>
        {
            var room = db.Rooms.FirstOrDefault(x => x.Number == r.RoomNumber);
            var error = string.IsNullOrWhiteSpace(r.GeneratedUsername) || db.Users.Any(u => u.Username == r.GeneratedUsername) ? "Kullanıcı adı kullanılamaz."
                : string.IsNullOrWhiteSpace(r.FullName) ? "Ad soyad gerekli."
                : room is null ? "Oda seçilmedi."
                : Students().Count(u => u.RoomNumber == room.Number) >= room.Capacity ? "Seçilen oda dolu."
                : (r.Password?.Length ?? 0) < 6 ? "Şifre en az 6 karakter olmalı."
                : r.Password != r.ConfirmPassword ? "Şifreler eşleşmiyor." : null;
            if (error != null)
                return Results.BadRequest(new { success = false, message = error });
            var u = new User { Id = db.NextId(), Username = r.GeneratedUsername!, Password = r.Password!, Role = Student, CollectionStatus = r.CollectionStatus ?? "Normal" };
            r.ApplyTo(u, admin: true);
            db.Users.Add(u);
            return Results.Ok(new { success = true, message = "Öğrenci kaydedildi.", userId = u.Id, username = u.Username });
        });
        a.MapGet("users/{id:int}", (int id) => StudentById(id) is { } u ? Results.Ok(Profile(u)) : Results.NotFound());
        IResult OnStudent(int id, Func<User, IResult?> change) => StudentById(id) is { } u ? change(u) ?? Results.NoContent() : Results.NotFound();
        a.MapPut("users/{id:int}", (int id, ProfileEdit e) => OnStudent(id, u =>
        {
            if (e.RoomNumber != null && db.Rooms.All(r => r.Number != e.RoomNumber))
                return Results.BadRequest();
            e.ApplyTo(u, admin: true);
            return null;
        }));
        a.MapPut("users/{id:int}/password", (int id, PasswordRequest r) => OnStudent(id, u =>
        {
            if ((r.NewPassword?.Length ?? 0) < 6)
                return Results.BadRequest();
            u.Password = r.NewPassword!;
            return null;
        }));
        a.MapPost("users/{id:int}/maintenance-debt", (int id, AmountRequest r) => OnStudent(id, u =>
        {
            if (r.Amount <= 0)
                return Results.BadRequest();
            u.MaintenanceDebt += r.Amount;
            return null;
        }));
        a.MapDelete("users/{id:int}/maintenance-debt", (int id) => OnStudent(id, u => { u.MaintenanceDebt = 0; return null; }));
        a.MapDelete("users/{id:int}/laundry-debt", (int id) => OnStudent(id, u => { u.LaundryDebt = 0; return null; }));
        a.MapDelete("users/{id:int}", (int id) => OnStudent(id, u =>
        {
            db.Users.Remove(u);
            foreach (var token in db.Sessions.Where(x => x.Value == u).Select(x => x.Key).ToList())
                db.Sessions.TryRemove(token, out _);
            db.Deletions.Remove(id);
            db.Leaves.RemoveAll(l => l.UserId == id);
            db.Messages.RemoveAll(m => m.StudentUserId == id);
            return null;
        }));
        // Notes, attendance and late-arrival records: kept as sent, with id and times added here.
        a.MapGet("users/{id:int}/{kind}", (int id, string kind) => RecordKinds.Contains(kind)
            ? Results.Ok(db.Records.Where(r => r.UserId == id && r.Kind == kind).Select(r => r.Data)) : Results.NotFound());
        a.MapPost("users/{id:int}/{kind}", (int id, string kind, JsonObject body) =>
        {
            if (!RecordKinds.Contains(kind) || StudentById(id) is null)
                return Results.NotFound();
            (body["id"], body["createdAt"]) = (db.NextId(), DateTime.Now);
            db.Records.Add(new(id, kind, body));
            return Results.Ok(body);
        });
        a.MapPut("records/{id:int}", (int id, JsonObject body) =>
        {
            if (db.Records.FirstOrDefault(r => (int)r.Data["id"]! == id) is not { } rec)
                return Results.NotFound();
            (body["id"], body["createdAt"], body["updatedAt"]) = (id, rec.Data["createdAt"]?.DeepClone(), DateTime.Now);
            db.Records[db.Records.IndexOf(rec)] = rec with { Data = body };
            return Results.Ok(body);
        });
        a.MapDelete("records/{id:int}", (int id) => db.Records.RemoveAll(r => (int)r.Data["id"]! == id) > 0 ? Results.NoContent() : Results.NotFound());

        object PaymentView(LatePayment p) => new { p.Id, p.StudentProfileId, studentFullName = StudentById(p.StudentProfileId)?.FullName, StudentById(p.StudentProfileId)?.RoomNumber, p.DueDate, p.PaidDate, p.Amount, p.Status, p.Note };
        a.MapGet("late-payments", (int studentProfileId) => db.LatePayments.Where(p => p.StudentProfileId == studentProfileId).OrderBy(p => p.DueDate).Select(PaymentView));
        a.MapPost("late-payments", (LatePayment p) =>
        {
            if (StudentById(p.StudentProfileId) is null || p.Amount <= 0)
                return Results.BadRequest();
            p.Id = db.NextId();
            db.LatePayments.Add(p);
            Notify("Geç ödeme", $"{StudentById(p.StudentProfileId)!.FullName}: {p.Amount:N2} TL");
            return Results.Ok(PaymentView(p));
        });
        a.MapPut("late-payments/{id:int}", (int id, LatePayment p) =>
        {
            var i = db.LatePayments.FindIndex(x => x.Id == id);
            if (i < 0)
                return Results.NotFound();
            if (p.Amount <= 0)
                return Results.BadRequest();
            (p.Id, p.StudentProfileId) = (id, db.LatePayments[i].StudentProfileId);
            db.LatePayments[i] = p;
            return Results.Ok(PaymentView(p));
        });
        a.MapDelete("late-payments/{id:int}", (int id) => db.LatePayments.RemoveAll(x => x.Id == id) > 0 ? Results.NoContent() : Results.NotFound());

        // State filter: "active" (away today), "upcoming" or "completed".
        a.MapGet("weekend-leave", (string? search, string? destination, string? state) =>
        {
            var today = DateTime.Today;
            var weekStart = today.AddDays(-(((int)today.DayOfWeek + 6) % 7));
            string State(Leave l) => l.DepartureDate > today ? "upcoming" : l.ReturnDate < today ? "completed" : "active";
            var leaves = db.Leaves.Select(l => (l, u: db.Users.First(u => u.Id == l.UserId)))
                .Where(x => string.IsNullOrWhiteSpace(search) || x.u.FullName.Contains(search.Trim(), StringComparison.CurrentCultureIgnoreCase) || x.u.RoomNumber == search.Trim())
                .Where(x => string.IsNullOrWhiteSpace(destination) || x.l.Destination == destination)
                .Where(x => string.IsNullOrWhiteSpace(state) || State(x.l) == state)
                .OrderBy(x => x.l.DepartureDate)
                .Select(x => new
                {
                    x.l.Id, studentUserId = x.u.Id, studentFullName = x.u.FullName, x.u.RoomNumber, x.u.Department, x.l.Destination, x.l.DepartureDate, x.l.ReturnDate,
                    isActiveNow = State(x.l) == "active", isUpcoming = State(x.l) == "upcoming", isCompleted = State(x.l) == "completed",
                    statusText = State(x.l) switch { "active" => "İzinde", "upcoming" => "Yaklaşan", _ => "Tamamlandı" },
                });
            return new
            {
                todayAwayCount = db.Leaves.Count(l => State(l) == "active"),
                weekTotalCount = db.Leaves.Count(l => l.DepartureDate <= weekStart.AddDays(6) && l.ReturnDate >= weekStart),
                returningTodayCount = db.Leaves.Count(l => l.ReturnDate == today), upcomingCount = db.Leaves.Count(l => State(l) == "upcoming"),
                leaves, destinations = db.Leaves.Select(l => l.Destination).Distinct().Order(),
            };
        });
        a.MapDelete("weekend-leave/{id:int}", (int id) => db.Leaves.RemoveAll(l => l.Id == id) > 0 ? Results.NoContent() : Results.NotFound());

        a.MapGet("deletions", () => new
        {
            items = db.Deletions.Values.Where(d => d.State == 2).Select(d => (d, u: db.Users.First(u => u.Id == d.UserId)))
                .Select(x => new { x.d.UserId, x.u.FullName, x.u.Role, x.d.Reason, x.d.VerifiedAt, x.d.EffectiveAt }),
        });
        return app;
    }
}

public class Db
{
    int _nextId = 1000;
    public int NextId() => _nextId++;
    public List<User> Users { get; set; } = [];
    public List<Room> Rooms { get; set; } = [];
    public List<MealDef> Meals { get; set; } = [];
    public List<Menu> Menus { get; set; } = [];
    public List<JsonObject> Templates { get; set; } = [];
    public List<Announcement> Announcements { get; set; } = [];
    public List<Survey> Surveys { get; set; } = [];
    public System.Collections.Concurrent.ConcurrentDictionary<string, User> Sessions = [];
    public Dictionary<string, int> Devices = [];
    public Dictionary<string, (byte[] Bytes, string Type)> Images = [];
    public Dictionary<int, Deletion> Deletions = [];
    public List<Message> Messages = [];
    public List<AdminNotice> Notices = [];
    public List<SystemNotification> Notifications { get; set; } = [];
    public List<Complaint> Complaints = [];
    public List<Leave> Leaves = [];
    public List<LaundryUse> Laundry = [];
    public List<LatePayment> LatePayments = [];
    public List<Record> Records = [];

    /// <summary>Dates in the seed are relative to the start: menus by day offset, announcements and surveys from now.</summary>
    public Db Init()
    {
        foreach (var m in Menus)
            m.Date = DateTime.Today.AddDays(m.DayOffset);
        foreach (var a in Announcements)
            a.CreatedDate = DateTime.Now;
        foreach (var s in Surveys)
            (s.CreatedDate, s.EndDate, s.Options) = (DateTime.Now, DateTime.Now.AddHours(s.VisibilityHours), s.OptionTexts.Select(t => new SurveyOption { Id = NextId(), Text = t }).ToList());
        return this;
    }
}

public class User
{
    public int Id { get; set; }
    public string Username { get; set; } = "";
    public string Password { get; set; } = "";
    public string FullName { get; set; } = "";
    public string Role { get; set; } = "";
    public string? StudentNumber { get; set; }
    public string? RoomNumber { get; set; }
    public string? Department { get; set; }
    public string? University { get; set; }
    public string? ClassYear { get; set; }
    public string? Phone { get; set; }
    public string? NationalId { get; set; }
    public string? District { get; set; }
    public DateTime? BirthDate { get; set; }
    public string? CollectionStatus { get; set; }
    public decimal LaundryDebt { get; set; }
    public decimal MaintenanceDebt { get; set; }
    public string? StudentNote { get; set; }
    public string? ProfileImagePath { get; set; }
}

/// <summary>Profile fields as the app sends them: a student changes only their own contact and school fields.</summary>
public record ProfileEdit(string? FullName, string? RoomNumber, string? StudentNumber, string? Department, string? University, string? ClassYear,
    string? Phone, string? NationalId, DateTime? BirthDate, string? CollectionStatus, decimal? LaundryDebt, decimal? MaintenanceDebt, string? StudentNote)
{
    public void ApplyTo(User u, bool admin)
    {
        (u.StudentNumber, u.Department, u.University, u.ClassYear, u.Phone, u.NationalId, u.BirthDate) =
            (StudentNumber ?? u.StudentNumber, Department ?? u.Department, University ?? u.University, ClassYear ?? u.ClassYear, Phone ?? u.Phone, NationalId ?? u.NationalId, BirthDate ?? u.BirthDate);
        if (admin)
            (u.FullName, u.RoomNumber, u.CollectionStatus, u.LaundryDebt, u.MaintenanceDebt, u.StudentNote) =
                (FullName?.Trim() ?? u.FullName, RoomNumber ?? u.RoomNumber, CollectionStatus ?? u.CollectionStatus, LaundryDebt ?? u.LaundryDebt, MaintenanceDebt ?? u.MaintenanceDebt, StudentNote ?? u.StudentNote);
    }
}

public record NewStudent(string? GeneratedUsername, string? FullName, string? RoomNumber, string? Password, string? ConfirmPassword, string? Phone, string? ClassYear,
    string? University, string? Department, DateTime? BirthDate, string? NationalId, string? CollectionStatus)
    : ProfileEdit(FullName, RoomNumber, null, Department, University, ClassYear, Phone, NationalId, BirthDate, CollectionStatus, null, null, null);

public class Room
{
    public string Number { get; set; } = "";
    public int Floor { get; set; }
    public int Slot { get; set; }
    public int Capacity { get; set; }
    public string Category { get; set; } = "";
}

public class MealDef
{
    public int Id { get; set; }
    public string Name { get; set; } = "";
    public string Category { get; set; } = "";
    public int Calories { get; set; }
    public bool IsActive { get; set; } = true;
    public DateTime CreatedAt { get; set; }
}

public class Menu
{
    public int Id { get; set; }
    public int DayOffset { get; set; }
    public DateTime Date { get; set; }
    public string MealType { get; set; } = "";
    public List<int> Items { get; set; } = [];
}

public class Announcement
{
    public int Id { get; set; }
    public string Title { get; set; } = "";
    public string Content { get; set; } = "";
    public string? ImagePath { get; set; }
    public bool IsActive { get; set; }
    public DateTime CreatedDate { get; set; }
    public DateTime? UpdatedDate { get; set; }
    public HashSet<int> SeenBy = [];
}

public class SurveyOption
{
    public int Id { get; set; }
    public string Text { get; set; } = "";
}

public class Survey
{
    public int Id { get; set; }
    public string Title { get; set; } = "";
    public int VisibilityHours { get; set; }
    [System.Text.Json.Serialization.JsonPropertyName("options")]
    public List<string> OptionTexts { get; set; } = [];
    public DateTime CreatedDate, EndDate;
    public List<SurveyOption> Options = [];
    /// <summary>Option voted, by user id: one vote each.</summary>
    public Dictionary<int, int> Votes = [];

    public object View(int userId) => new
    {
        Id, Title, CreatedDate, EndDate, hasVoted = Votes.ContainsKey(userId), totalVoteCount = Votes.Count,
        options = Options.Select(o => (o, n: Votes.Values.Count(v => v == o.Id))).Select(x => new
            { x.o.Id, x.o.Text, voteCount = x.n, percentage = Votes.Count == 0 ? 0 : x.n * 100 / Votes.Count, isSelected = Votes.GetValueOrDefault(userId) == x.o.Id }),
    };
}

public class Message
{
    public int Id, AdminUserId, StudentUserId;
    public string Content = "";
    public DateTime SentAt;
    public bool IsRead;
    public string? ReplyText;
}

public class AdminNotice
{
    public int NotificationId { get; set; }
    public int? DirectMessageId { get; set; }
    public string Title { get; set; } = "";
    public string Message { get; set; } = "";
    public string? StudentReplyText { get; set; }
    public string NotificationType { get; set; } = "";
    public DateTime CreatedDate { get; set; }
    public bool IsUnread { get; set; } = true;
}

public class SystemNotification
{
    public int Id { get; set; }
    public string Title { get; set; } = "";
    public string Message { get; set; } = "";
    public string? NotificationType { get; set; }
    public bool IsRead { get; set; }
    public DateTime CreatedDate { get; set; }
}

public class Complaint
{
    public int Id, UserId;
    public string Category = "", SubCategory = "", Description = "";
    public string? RoomNumber;
    public bool IsResolved;
    public DateTime CreatedDate;
}

public class Leave
{
    public int Id, UserId;
    public DateTime DepartureDate, ReturnDate;
    public string Destination = "", Status = "Approved";
    public DateTime EditWindowEnd => DepartureDate.Date + DormServer.CreationCloses;
    public bool Covers(DateTime day) => DepartureDate.Date <= day && day <= ReturnDate.Date;
}

public class LaundryUse
{
    public int Id { get; set; }
    public int UserId { get; set; }
    public DateTime UsedAt { get; set; }
    public decimal Amount { get; set; }
}

public class LatePayment
{
    public int Id { get; set; }
    public int StudentProfileId { get; set; }
    public DateTime DueDate { get; set; }
    public DateTime? PaidDate { get; set; }
    public decimal Amount { get; set; }
    public string Status { get; set; } = "";
    public string? Note { get; set; }
}

public class Deletion
{
    public int UserId, State, Reason, AttemptsRemaining;
    public string Email = "", Code = "";
    public DateTime? CodeExpiresAt, VerifiedAt, EffectiveAt;
}

public record Record(int UserId, string Kind, JsonObject Data);
public record LoginRequest(string? Username, string? Password);
public record DeviceRequest(string Token);
public record DeletionStart(string? Email, int Reason);
public record DeletionVerify(string? Code);
public record VoteRequest(int SurveyId, int SurveyOptionId);
public record ReplyRequest(string? Text);
public record ComplaintRequest(string? Category, string? SubCategory, string? Description);
public record LeaveRequest(DateTime? DepartureDate, DateTime? ReturnDate, string? Destination);
public record SurveyRequest(string? Title, int VisibilityHours, List<string>? Options);
public record RenameRequest(int Id, string? NewName);
public record MenuRequest(DateTime MenuDate, string? MealType, int? MainCourseMealDefinitionId, int? SideMealDefinitionId, int? SoupMealDefinitionId,
    int? FourthMealDefinitionId, int? BreakfastMealDefinitionId1, int? BreakfastMealDefinitionId2);
public record SendRequest(int StudentUserId, string? Content);
public record PasswordRequest(string? NewPassword);
public record AmountRequest(decimal Amount);
