// Stands in for the utility's mobile API: every route the app's managers call under /api, each answered from
// the seed data and the request, plus the billing gateway and survey pages the API hands out.
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Tally.Engage.Models;
using Tally.Engage.Models.Core;
using Tally.Engage.Models.Customer;
using Tally.Engage.Models.CustomerCare;
using Tally.Engage.Models.Mimo;
using Tally.Engage.Models.Mobile;
using Tally.Engage.Models.NOC;
using Tally.Engage.Models.Payment;

namespace MobileApi;

static class Routes
{
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    const string Stamp = "MM/dd/yyyy HH:mm:ss";
    static readonly Regex EmailRule = new(@"^[^@\s]+@[^@\s]+\.[A-Za-z]{2,}$");

    class Refused(int status) : Exception { public int Status { get; } = status; }

    static string Money(decimal d) => d.ToString("0.00", Inv);
    static string Day(DateTime d) => d.ToString("dd/MM/yyyy", Inv);
    static DateTime Today => DateTime.Today;
    static string Base(HttpContext http) => $"{http.Request.Scheme}://{http.Request.Host}";
    static ResponseMessage Msg(ResponseMessageType type, string code, string text) => new() { MessageType = type, Code = code, Message = text };
    static ValidationResponse V(ResponseMessageType type, string code, string text) => new() { ResponseMessages = [Msg(type, code, text)] };
    static ValidationResponse V(List<string> errors, string okText) =>
        errors.Count == 0 ? V(ResponseMessageType.Information, "OK", okText) : new() { ResponseMessages = errors.Select(e => Msg(ResponseMessageType.Error, "INVALID", e)).ToList() };
    static decimal? Amount(string text) => decimal.TryParse(text, NumberStyles.Number, Inv, out var d) ? d : null;

    public static void Map(WebApplication app)
    {
        var s = app.Services.GetRequiredService<ServerState>();
        var gate = new SemaphoreSlim(1);
        // One request at a time changes the run's data.
        async ValueTask<object?> OneAtATime(EndpointFilterInvocationContext ctx, EndpointFilterDelegate next)
        {
            await gate.WaitAsync();
            try { return await next(ctx); }
            catch (Refused r) { return Results.StatusCode(r.Status); }
            finally { gate.Release(); }
        }
        var api = app.MapGroup("/api").AddEndpointFilter(OneAtATime);
        var pages = app.MapGroup("").AddEndpointFilter(OneAtATime);
        // Authorized routes: a Bearer access token issued here, not revoked and not expired.
        var auth = api.MapGroup("").AddEndpointFilter(async (ctx, next) =>
        {
            var header = ctx.HttpContext.Request.Headers.Authorization.ToString();
            var pair = header.StartsWith("Bearer ") ? s.Tokens.Find(t => t.Access == header[7..]) : null;
            if (pair == null || pair.Revoked || pair.Expires <= DateTime.UtcNow)
                return Results.Unauthorized();
            ctx.HttpContext.Items["user"] = pair.User;
            return await next(ctx);
        });

        // The party a request names (by id or account number), which must be the caller's own or linked to it.
        PartyData Party(HttpContext http, string? key)
        {
            var own = s.Party(((UserData)http.Items["user"]!).PartyId);
            if (string.IsNullOrEmpty(key) || key == "-1")
                return own;
            var party = s.Data.Parties.Find(p => p.Id.ToString() == key || p.Code == key) ?? throw new Refused(404);
            return party == own || own.Linked.Contains(party.Id) ? party : throw new Refused(403);
        }
        User UserOf(UserData u) => new()
        {
            Id = u.PartyId, FirstName = u.FirstName, LastName = u.LastName, Email = u.Email, PartyId = u.PartyId,
            PartyCode = s.Party(u.PartyId).Code, AccountName = s.Party(u.PartyId).Name, IsPassChange = false, IsFirstMobileLogin = false
        };
        List<LookupValueDisplay> Codes(string code) => s.Data.Lookups.GetValueOrDefault(code.ToUpperInvariant()) ?? [];
        string Cur() => s.Data.CurrencyCode;

        // customer-users
        api.MapPost("/customer-users/validate-user", (LoginCredentials c) =>
        {
            var u = s.User(c.OSSLogin);
            if (u == null || u.Password != c.Password)
                return new UserResponse { ResponseMessage = Msg(ResponseMessageType.Error, "INVALID_LOGIN", "The username or password is incorrect.") };
            return new UserResponse { ResponseMessage = Msg(ResponseMessageType.Success, "OK", "Signed in."), Result = UserOf(u), Token = s.Issue(u, c.DeviceID) };
        });
        api.MapPost("/customer-users/validate-biometrics", (Tokens t) =>
        {
            var pair = s.Tokens.Find(p => p.Access == t.AccessToken && !p.Revoked);
            if (pair == null || (int.TryParse(t.PartyId, out var id) && id != pair.User.PartyId))
                return new UserResponse { ResponseMessage = Msg(ResponseMessageType.Error, "INVALID_TOKEN", "Fingerprint sign-in is no longer valid. Please sign in with your password.") };
            return new UserResponse { ResponseMessage = Msg(ResponseMessageType.Success, "OK", "Signed in."), Result = UserOf(pair.User), Token = s.Issue(pair.User, pair.DeviceId) };
        });
        api.MapPost("/customer-users/generate-token/{partyId}", (string partyId, LoginCredentials c) =>
        {
            var u = s.User(c.OSSLogin);
            return u != null && u.Password == c.Password && u.PartyId.ToString() == partyId ? Results.Ok(s.Issue(u, c.DeviceID)) : Results.Unauthorized();
        });
        api.MapPost("/customer-users/refresh-token", (Tokens t) =>
        {
            var pair = s.Tokens.Find(p => p.Access == t.AccessToken && p.Refresh == t.RefreshToken && !p.Revoked && !p.Renewed);
            if (pair == null)
                return Results.Unauthorized();
            pair.Renewed = true;
            return Results.Ok(s.Issue(pair.User, pair.DeviceId));
        });
        api.MapPost("/customer-users/logout-user", (BaseModel m) =>
        {
            s.Tokens.Where(p => p.User.PartyId.ToString() == m.PartyId).ToList().ForEach(p => p.Revoked = true);
            return V(ResponseMessageType.Information, "OK", "You have been signed out.");
        });
        api.MapPost("/customer-users/send-password-reminder", (LoginCredentials c) =>
        {
            var u = s.User(c.OSSLogin);
            if (u == null)
                return V(ResponseMessageType.Error, "UNKNOWN_LOGIN", $"No account is registered with the username {c.OSSLogin}.");
            s.PasswordReminders.Add(u.Login);
            return V(ResponseMessageType.Information, "OK", $"A password reminder has been sent to the e-mail address registered for {u.Login}.");
        });
        api.MapGet("/customer-users/log-error/{method}/{**message}", (string method, string? message) =>
        {
            // The server decodes the path except an escaped slash (%2F), which the message may hold.
            s.Errors.Add(new LoggedError(method, message?.Replace("%2F", "/", StringComparison.OrdinalIgnoreCase) ?? ""));
            return V(ResponseMessageType.Information, "OK", "Logged.");
        });

        // customer-care, configuration, lookups and system parameters
        api.MapPost("/customer-care/get-contact-us-details", (BaseModel m) => s.Data.ContactUs);
        auth.MapPost("/customer-care/service-request", (ServiceRequest r, HttpContext http) =>
        {
            Party(http, r.PartyId);
            var errors = new List<string>();
            if (!Codes("SERVREQ").Any(l => l.Code == r.RequestType)) errors.Add("Choose the type of your request.");
            if (string.IsNullOrWhiteSpace(r.RequestBody)) errors.Add("Describe your request.");
            if (errors.Count == 0) s.ServiceRequests.Add(r);
            return V(errors, $"Your request SR-{1000 + s.ServiceRequests.Count} has been received. We will reply within two working days.");
        });
        api.MapGet("/configuration/{clientCode}", (string clientCode) =>
            !string.Equals(clientCode, s.Data.BrandCode, StringComparison.OrdinalIgnoreCase) ? Results.NotFound() : Results.Ok(new AuthenticatedConfiguration
            {
                ContactUsDetails = s.Data.ContactUs,
                ServiceRequestTypes = new Lookup { lookupItemValues = Codes("SERVREQ") },
                Locale = new() { Languages = new Lookup { lookupItemValues = Codes("PREFLANG") }, Cultures = new Lookup { lookupItemValues = Codes("MOBILELANG") }, Country = s.Data.Country },
                CurrencyFormat = s.Data.CurrencyFormat
            }));
        api.MapGet("/lookup/{code}", (string code) => Codes(code));
        api.MapGet("/system/{code}", (string code) => new SystemParameter { Code = code, Value = s.Data.SystemParameters.GetValueOrDefault(code) });
        auth.MapGet("/system/voc-details/{partyId}/{code}", (string partyId, string code, HttpContext http) =>
        {
            var p = Party(http, partyId);
            if (s.Data.SystemParameters.GetValueOrDefault(code) is not { } path)
                return new VOCDetailsResponse { ResponseMessage = Msg(ResponseMessageType.Error, "UNKNOWN", $"No survey is set up for {code}.") };
            return new VOCDetailsResponse
            {
                ResponseMessage = Msg(ResponseMessageType.Information, "OK", "Survey available."),
                Result = new VOCDetails { PartyId = p.Id.ToString(), PartyName = p.Name, Project = p.Project, UnitNumber = p.UnitNumber, VOCURL = Base(http) + path, SubmitURL = Base(http) + path + "/submitted" }
            };
        });

        // customer-accounts
        auth.MapPost("/customer-accounts/get-customer-accounts", (BaseModel m, HttpContext http) =>
        {
            var p = Party(http, m.PartyId);
            return p.Linked.Select(s.Party).Prepend(p)
                .Select(a => new CustomerAccount { AccountId = a.Id, AccountNo = a.Code, AccountName = a.Name, AccountNameAlt = a.Details.AccountNameAlt, CustomerBalance = a.Balance }).ToList();
        });
        auth.MapPost("/customer-accounts/get-linked-accounts", (BaseModelNew m, HttpContext http) =>
        {
            var p = Party(http, m.PartyId);
            var all = p.Linked.Select(s.Party).Prepend(p).ToList();
            // For payments only the accounts with something to pay are offered.
            var shown = m.Mode == "PAYMENTS" ? all.Where(a => a.Balance > 0) : all;
            return new LinkedAccountResponse
            {
                ResultCode = "SUCCESS",
                ResultMsg = new ResultMsg
                {
                    LinkedAccounts = new LinkedAccounts
                    {
                        PartyId = p.Id, NumLinkedAccounts = p.Linked.Count, TotalOutstanding = (double)all.Sum(a => Math.Max(a.Balance, 0)),
                        Account = shown.Select(a => new Account
                        {
                            AccountNumber = long.Parse(a.Code), AccountId = a.Id, SupplyAddress = a.Sites.FirstOrDefault()?.Address,
                            AccountType = a.Sites.FirstOrDefault()?.CustomerTypeCode, SiteStatus = a.Sites.FirstOrDefault()?.Status,
                            TotalOutstanding = (double)a.Balance, TotalAmount = (double)Math.Max(a.Balance, 0)
                        }).ToArray()
                    }
                }
            };
        });
        auth.MapPost("/customer-accounts/link-customer-accounts", (LinkAccountRequest r, HttpContext http) =>
        {
            var p = Party(http, r.LinkPartyID);
            var number = r.PartyCode?.Trim();
            var target = s.Data.Parties.Find(a => a.Code == number);
            string refusal = target == null ? $"No account with the number {number} was found."
                : target == p ? "This is your own account; it cannot be linked to itself."
                : p.Linked.Contains(target.Id) ? $"Account {number} is already linked." : null;
            if (refusal != null)
                return new AccountResponse { ResultCode = "FAILED", ResultMsg = refusal };
            p.Linked.Add(target!.Id);
            return new AccountResponse { ResultCode = "SUCCESS", ResultMsg = $"Account {number} is now linked." };
        });
        auth.MapPost("/customer-accounts/delink-customer-accounts", (DelinkAccountRequest r, HttpContext http) =>
        {
            var p = Party(http, r.PartyId);
            var ids = r.DelinkedAccounts?.DelinkedAccount?.Select(d => d.DelinkPartyID).ToList() ?? [];
            var targets = ids.Select(id => p.Linked.Select(s.Party).FirstOrDefault(a => a.Id.ToString() == id)).ToList();
            if (ids.Count == 0 || targets.Contains(null))
                return new AccountResponse { ResultCode = "FAILED", ResultMsg = ids.Count == 0 ? "No account was chosen." : "That account is not linked to yours." };
            targets.ForEach(a => p.Linked.Remove(a!.Id));
            return new AccountResponse { ResultCode = "SUCCESS", ResultMsg = $"Account {string.Join(", ", targets.Select(a => a!.Code))} is no longer linked." };
        });
        auth.MapPost("/customer-accounts/get-customer-sites", (BaseModel m, HttpContext http) => Party(http, m.PartyId).Sites.Cast<Site>().ToList());
        auth.MapPost("/customer-accounts/get-customer-contacts", (BaseModel m, HttpContext http) => Party(http, m.PartyId).Contacts);
        auth.MapPost("/customer-accounts/get-dashboard-details", (DashBoardRequest r, HttpContext http) =>
        {
            var p = Party(http, r.BaseDetails?.PartyId);
            return new DashBoardDetails { InvoiceDetails = CurrentInvoice(s, p, false), PremiumDetails = Premium(s, p) };
        });
        auth.MapPost("/customer-accounts/get-premium-fee", (PremiumFeeRequest r, HttpContext http) =>
            new PremiumFeeDetailsResponse { ResponseMessage = Msg(ResponseMessageType.Success, "OK", ""), Result = Premium(s, Party(http, r.PartyId)) });
        auth.MapPost("/customer-accounts/get-customer-invoice", (BaseModel m, HttpContext http) => CurrentInvoice(s, Party(http, m.PartyId), false));
        auth.MapPost("/customer-accounts/get-user-details", (BaseModel m, HttpContext http) =>
            new UserResponse { ResponseMessage = Msg(ResponseMessageType.Success, "OK", ""), Result = UserOf((UserData)http.Items["user"]!) });
        auth.MapPost("/customer-accounts/get-customer-details", (BaseModel m, HttpContext http) =>
        {
            var p = Party(http, m.PartyId);
            p.Details.SitesList = p.Sites;
            p.Details.ContactsList = p.Contacts;
            return p.Details;
        });
        auth.MapPost("/customer-accounts/customer-details", (CustomerDetails d, HttpContext http) =>
        {
            var p = Party(http, d.PartyId);
            var errors = new List<string>();
            if (string.IsNullOrWhiteSpace(d.Email) || !EmailRule.IsMatch(d.Email)) errors.Add("Enter a valid e-mail address.");
            if (string.IsNullOrWhiteSpace(d.PostalAddress)) errors.Add("The postal address is required.");
            if (string.IsNullOrWhiteSpace(d.Suburb)) errors.Add("The emirate is required.");
            if (string.IsNullOrWhiteSpace(d.MobileNo)) errors.Add("The mobile number is required.");
            if (string.IsNullOrWhiteSpace(d.CustIdCode)) errors.Add("The identity document number is required.");
            if (d.CustIdType is not ("EMIRATES" or "PASSPORT")) errors.Add("Choose Emirates Id or Passport.");
            if (!DateTime.TryParseExact(d.CustIdDate, "dd/MM/yyyy", Inv, DateTimeStyles.None, out var idDate)) errors.Add("Enter the identity document date.");
            if (errors.Count == 0)
            {
                var k = p.Details;
                (k.Email, k.PostalAddress, k.Address, k.Suburb, k.State, k.PhoneNo, k.MobileNo) = (d.Email, d.PostalAddress, d.PostalAddress, d.Suburb, d.State, d.PhoneNo, d.MobileNo);
                (k.CustIdType, k.CustIdCode, k.CustIdDate) = (d.CustIdType, d.CustIdCode, idDate.ToString(Stamp, Inv));
                s.Data.Users.Where(u => u.PartyId == p.Id).ToList().ForEach(u => u.Email = d.Email);
            }
            return V(errors, "Your details have been updated.");
        });
        auth.MapPost("/customer-accounts/update-password", (ChangePasswordRequest r, HttpContext http) =>
        {
            var u = (UserData)http.Items["user"]!;
            var n = r.NewPassword ?? "";
            var errors = new List<string>();
            if (r.OldPassword != u.Password) errors.Add("The current password is incorrect.");
            else if (n == u.Password) errors.Add("The new password must differ from the current one.");
            else if (n.Length < 8 || !n.Any(char.IsUpper) || !n.Any(char.IsLower) || !n.Any(char.IsDigit) || n.All(char.IsLetterOrDigit))
                errors.Add("The new password needs at least 8 characters, with upper and lower case letters, a digit and a symbol.");
            if (errors.Count == 0) u.Password = n;
            return V(errors, "Your password has been changed.");
        });
        auth.MapPost("/customer-accounts/deregister-device", (DeregisterRequest r, HttpContext http) =>
        {
            var p = Party(http, r.PartyId);
            if (string.IsNullOrEmpty(r.DeviceRef))
                return V(ResponseMessageType.Error, "INVALID", "No device was given.");
            s.Deregistrations.Add(r);
            s.Tokens.Where(t => t.DeviceId == r.DeviceRef && t.User.PartyId == p.Id).ToList().ForEach(t => t.Revoked = true);
            return V(ResponseMessageType.Information, "OK", "This device has been deregistered.");
        });
        auth.MapPost("/customer-accounts/check-app-version", (DeviceDetails d) =>
        {
            if (!Version.TryParse(d.AppVersion, out var version))
                return V(ResponseMessageType.Error, "VERSION", "The app version could not be read. Please update the app.");
            if (version < Version.Parse(s.Data.MinimumAppVersion))
                return V(ResponseMessageType.Error, "VERSION", $"App is out of date: version {s.Data.MinimumAppVersion} or later is needed. Please update the app.");
            if (version < Version.Parse(s.Data.CurrentAppVersion))
                return V(ResponseMessageType.Warning, "VERSION", $"App is out of date: version {s.Data.CurrentAppVersion} is available.");
            return new ValidationResponse();
        });

        // transactions and documents
        auth.MapPost("/transactions/{id}", (long id, BaseModel m, HttpContext http) =>
        {
            var p = Party(http, id.ToString());
            var rows = p.Invoices.Select(e => (E: e, Date: e.Date(Today), Amount: e.Amount, IsInvoice: true))
                .Concat(p.Payments.Select(e => (E: e, Date: e.Date(Today), Amount: -e.Amount, IsInvoice: false)))
                .OrderBy(r => r.Date).ThenBy(r => r.IsInvoice ? 0 : 1).ToList();
            decimal running = 0;
            var months = rows.GroupBy(r => r.Date.ToString("MMMM yyyy", Inv))
                .Select(g => new MonthGroup { MonthName = g.Key, RunningBalance = Money(running += g.Sum(r => r.Amount)) }).ToList();
            months.Reverse();
            return new Transactions
            {
                MonthItemValues = months,
                StatementsList = rows.AsEnumerable().Reverse().Select(r => new Statement
                {
                    Id = r.E.Id, TranType = r.IsInvoice ? "Invoice" : "Receipt", TranDate = Day(r.Date), TranAmount = Money(r.Amount),
                    TranDescription = r.IsInvoice ? $"Invoice INV-{r.E.Id}" : $"Payment RCT-{r.E.Id}",
                    Descr = r.IsInvoice ? $"Invoice INV-{r.E.Id}, due {Day(r.E.Due(Today))}" : $"Payment RCT-{r.E.Id} by {r.E.Method}",
                    Colour = r.IsInvoice ? "#a94442" : "#3c763d", Icon = "download.png", MonthName = r.Date.ToString("MMMM yyyy", Inv), IsInvoice = true, Actioned = true
                }).ToList()
            };
        });
        auth.MapGet("/documents/{customerId}/{documentId}", (string customerId, long documentId, string? documentCategory, HttpContext http) =>
        {
            var p = Party(http, customerId);
            var receipt = string.Equals(documentCategory, nameof(DocumentCategory.Receipt), StringComparison.OrdinalIgnoreCase);
            var entry = (receipt ? p.Payments : p.Invoices).Find(e => e.Id == documentId);
            if (entry == null)
                return new DocumentResponse { ResponseMessage = Msg(ResponseMessageType.Error, "NOT_FOUND", "The document was not found.") };
            var name = (receipt ? "RCT-" : "INV-") + entry.Id;
            var data = Pdf(receipt
                ? [$"{s.Data.BrandCode} - Payment receipt {name}", $"Account {p.Code}  {p.Name}", $"Received on {Day(entry.Date(Today))} by {entry.Method}", $"Amount received: {Money(entry.Amount)} {Cur()}"]
                : [$"{s.Data.BrandCode} - Tax invoice {name}", $"Account {p.Code}  {p.Name}", $"Invoice date {Day(entry.Date(Today))}, due {Day(entry.Due(Today))}", $"Amount due: {Money(entry.Amount)} {Cur()}"]);
            return new DocumentResponse
            {
                ResponseMessage = Msg(ResponseMessageType.Success, "OK", ""),
                Result = new UserDocument
                {
                    DocumentID = (int)entry.Id, DocData = data, DocSize = data.Length, DocType = "application/pdf", FileName = name + ".pdf", FileExtension = ".pdf",
                    FileCode = name, DocCategory = receipt ? DocumentCategory.Receipt : DocumentCategory.Invoice, PartyId = p.Id.ToString()
                }
            };
        });
        auth.MapPost("/documents", (UserDocument d, HttpContext http) =>
        {
            Party(http, d.PartyId);
            if (d.DocData is not { Length: > 0 })
                return V(ResponseMessageType.Error, "INVALID", "The document is empty.");
            s.Uploads.Add(d);
            return V(ResponseMessageType.Information, "OK", $"Document {d.FileName} received.");
        });

        // chart
        auth.MapPost("/chart/get-invoice-usage-data", (UsageRequest r, HttpContext http) =>
        {
            var p = Party(http, r.PartyId);
            var site = p.Sites.Find(x => x.Id.ToString() == r.SiteID);
            if (site == null)
                return new UsageResponse { ResponseMessage = Msg(ResponseMessageType.Error, "NO_SITE", $"Site {r.SiteID} is not on this account.") };
            var until = DateTime.TryParse(r.SelectedDate, Inv, DateTimeStyles.None, out var d) ? d : DateTime.Now;
            var first = new DateTime(Today.Year, Today.Month, 1).AddMonths(site.ReadingsFrom);
            // A month's use is the difference between the readings at its start and at the next month's start.
            var months = Enumerable.Range(0, Math.Max(site.Readings.Count - 1, 0))
                .Select(i => (Month: first.AddMonths(i), Use: site.Readings[i + 1] - site.Readings[i]))
                .Where(x => x.Month.AddMonths(1) <= until).TakeLast(12).ToList();
            var average = months.Count > 0 ? Math.Round(months.Average(x => x.Use), 2) : 0;
            InvoiceUsage Point(DateTime month, decimal value, string style, string series)
            {
                var daily = Math.Round(value / DateTime.DaysInMonth(month.Year, month.Month), 2);
                return new InvoiceUsage
                {
                    Category = month.ToString("MM/yyyy", Inv), CategoryAlt = month.ToString("MMM yyyy", Inv), ReadValue = value, ReadValueAlt = value.ToString("0.##", Inv),
                    AvgDailyUsage = daily, AvgDailyUsageAlt = daily.ToString("0.##", Inv), DisplayStyle = style, SeriesName = series, SeriesOrder = style == "COLUMN" ? "1" : "2"
                };
            }
            return new UsageResponse
            {
                ResponseMessage = Msg(ResponseMessageType.Success, "OK", ""),
                Result = new UsageResult
                {
                    PartyId = p.Id.ToString(), XAxisTitle = "Month", YAxisTitle = "Consumption (kWh)", YAxisMeasure = "kWh",
                    MaxYAxisValue = (double)(Math.Ceiling(months.Select(x => x.Use).DefaultIfEmpty(0).Max() * 1.1m / 100) * 100),
                    RangeStartDate = months.Count > 0 ? Day(months[0].Month) : null, RangeEndDate = months.Count > 0 ? Day(months[^1].Month.AddMonths(1).AddDays(-1)) : null,
                    UsageChartData = months.Select(x => new UsageData { UtlAccountId = site.UtlAccountId, Category = x.Month.ToString("MM/yyyy", Inv), ReadDateTime = x.Month, ReadValue = x.Use, ChartType = "COLUMN" }).ToList(),
                    InvoiceUsage = months.Select(x => Point(x.Month, x.Use, "COLUMN", "Consumption (kWh)"))
                        .Concat(months.Select(x => Point(x.Month, average, "LINE", "Average (kWh)"))).ToList()
                }
            };
        });

        // payments
        auth.MapPost("/payments/customer/payment-info/{mode}", (string mode, PaymentInfo info, HttpContext http) =>
            new InvoiceResponse { ResponseMessage = Msg(ResponseMessageType.Success, "OK", ""), Result = CurrentInvoice(s, Party(http, info.PartyId), info.Premium == "Y") });
        auth.MapPost("/payments/customer/{gate}/payment-request/{source}", (string gate, string source, PaymentRequest r, HttpContext http) =>
        {
            if (!Enum.TryParse<Gateway>(gate, true, out _) || !Enum.TryParse<Source>(source, true, out _))
                return new Payments { Code = "INVALID", Message = $"Payments through {gate} from {source} are not accepted." };
            var wanted = r.MultiPay == "Y"
                ? (r.SubmissionFields?.Parameters?.Accounts?.Account ?? []).Select(a => (Party: Party(http, a.LinkedPartyId), Text: a.Amount)).ToList()
                : [(Party: Party(http, r.PartyId), Text: r.Amount ?? r.TotalAmount)];
            if (wanted.Count == 0)
                return new Payments { Code = "INVALID", Message = "Choose at least one account to pay." };
            var accounts = new List<(PartyData Party, decimal Amount)>();
            foreach (var (party, text) in wanted)
            {
                // The premium charge for same-day reconnection may be paid on top of the balance.
                var max = party.Balance + (r.Premium == "Y" && party.Disconnected ? s.Data.PremiumFee : 0);
                if (Amount(text) is not { } amount || amount <= 0 || amount > max)
                    return new Payments { Code = "INVALID_AMOUNT", Message = max <= 0 ? $"Account {party.Code} has nothing to pay." : $"Enter an amount above 0.00 and up to {Money(max)} {Cur()} for account {party.Code}." };
                accounts.Add((party, amount));
            }
            var order = new PaymentOrder { Reference = "PAY" + Convert.ToHexString(Guid.NewGuid().ToByteArray()[..5]), Accounts = accounts, Premium = r.Premium };
            s.PaymentRequests.Add(order);
            return new Payments { ProviderName = gate, OutputValue = order.Reference, FormUrl = $"{Base(http)}/gateway/{order.Reference}", Code = "REQUESTED", Message = "Continue on the payment gateway." };
        });
        auth.MapPost("/payments/customer/{gate}/payment-response/{source}", (string gate, string source, PaymentRequest r) =>
        {
            var order = s.PaymentRequests.Find(o => o.Reference == r.OrderId);
            if (order == null)
                return new Payments { Code = "NOT_FOUND", Message = $"No payment has the reference {r.OrderId}." };
            order.Status = "Not paid";
            return new Payments { ProviderName = gate, OutputValue = order.Reference, Code = "NOT_PAID", Message = $"The payment {order.Reference} of {Money(order.Total)} {Cur()} was not made." };
        });

        // request-noc and mimo
        auth.MapGet("/request-noc/validate-customer/{customerId}", (string customerId, HttpContext http) =>
        {
            var p = Party(http, customerId);
            return p.Balance > 0
                ? V(ResponseMessageType.Warning, "BALANCE", $"Account {p.Code} has {Money(p.Balance)} {Cur()} outstanding; it is added to the final invoice.")
                : V(ResponseMessageType.Information, "OK", $"Account {p.Code} can request a NOC.");
        });
        auth.MapGet("/request-noc/validate-expirydate/{customerId}", (string customerId, HttpContext http) =>
        {
            var p = Party(http, customerId);
            return new NOCExpiryDetailsResponse
            {
                ResponseMessage = Msg(ResponseMessageType.Success, "OK", ""),
                Result = new NOCExpiryDetails
                {
                    NOCRequestDate = p.NocRequestDate?.ToString(Stamp, Inv), NOCValid = p.NocValidDays != null ? "Y" : "N",
                    NOCExpiryDate = p.NocValidDays is { } days ? Today.AddDays(days).ToString(Stamp, Inv) : null
                }
            };
        });
        // A date within MOMAXDAYS of today: after it when positive, before it when negative.
        string? DateRefusal(string? text, out DateTime date)
        {
            var days = int.Parse(s.Data.SystemParameters["MOMAXDAYS"]);
            var (min, max) = days > 0 ? (Today, Today.AddDays(days)) : (Today.AddDays(days), Today);
            date = DateTime.TryParse(text, Inv, DateTimeStyles.None, out var d) ? d.Date : DateTime.MinValue;
            return date >= min && date <= max ? null : $"Choose a date from {Day(min)} to {Day(max)}.";
        }
        auth.MapPost("/request-noc/process-request", (NOCRequest r, HttpContext http) =>
        {
            var p = Party(http, r.PartyId);
            if (p.NocRequestDate != null)
                return V(ResponseMessageType.Warning, "PENDING", $"A NOC request for account {p.Code} is already in progress.");
            var errors = new List<string>();
            if (DateRefusal(r.NocDate, out var date) is { } refusal) errors.Add(refusal);
            if (string.IsNullOrWhiteSpace(r.EmailAddress) || !EmailRule.IsMatch(r.EmailAddress)) errors.Add("Enter a valid e-mail address.");
            if (errors.Count == 0)
            {
                s.NocRequests.Add(r);
                p.NocRequestDate = date;
            }
            return V(errors, $"Your NOC request NOC-{5000 + s.NocRequests.Count} for {Day(date)} has been received.");
        });
        auth.MapPost("/mimo/move-out-page-data", (BaseModel m, HttpContext http) =>
        {
            var p = Party(http, m.PartyId);
            var site = p.Sites.FirstOrDefault();
            return new MoveOutPageData
            {
                CustomerResidentialStatus = new ResidentialStatusResponse
                {
                    ResponseMessage = Msg(ResponseMessageType.Success, "OK", ""),
                    Result = new ResidentialStatus { CustomerAccountId = p.Id, PartyId = p.Id, AccountId = p.Code, SiteId = site?.Id, StatusCode = site?.Status }
                },
                Details = p.Details
            };
        });
        auth.MapPost("/mimo/eft-details", (EFTDetails e, HttpContext http) =>
        {
            var p = Party(http, e.PartyId);
            var errors = new List<string>();
            if (e.EFTOptOut != "Y")
            {
                var iban = (e.EFTIBAN ?? "").Replace(" ", "").ToUpperInvariant();
                if (string.IsNullOrWhiteSpace(e.EFTBeneficiary)) errors.Add("The beneficiary name is required.");
                if (!Regex.IsMatch(iban, @"^AE\d{21}$")) errors.Add("The IBAN must be AE followed by 21 digits.");
                if (!Codes("ARBANKLIST").Any(b => b.Code == e.EFTBankCode)) errors.Add("Choose the bank from the list.");
            }
            if (errors.Count == 0)
            {
                s.EftDetails.Add(e);
                p.Eft = e;
            }
            return V(errors, e.EFTOptOut == "Y" ? "No refund bank details will be kept; any refund is sent by cheque." : "Your refund bank details have been saved.");
        });
        auth.MapPost("/mimo/move-out", (MoveOutRequest r, HttpContext http) =>
        {
            Party(http, r.PartyId);
            var errors = new List<string>();
            if (DateRefusal(r.MoveOutDate, out var date) is { } refusal) errors.Add(refusal);
            if (string.IsNullOrWhiteSpace(r.EmailAddress) || !EmailRule.IsMatch(r.EmailAddress)) errors.Add("Enter a valid e-mail address.");
            if (errors.Count == 0) s.MoveOuts.Add(r);
            return V(errors, $"Your move-out on {Day(date)} has been booked.");
        });

        // Pages the API hands out: the billing gateway (a stand-in that never takes money) and the survey.
        pages.MapGet("/gateway/{reference}", (string reference) =>
        {
            var order = s.PaymentRequests.Find(o => o.Reference == reference);
            if (order == null)
                return Results.NotFound();
            order.Status = "Not paid";
            return Page("Payment not made", $"Billing stand-in: the payment {order.Reference} of {Money(order.Total)} {Cur()} for account {string.Join(", ", order.Accounts.Select(a => a.Party.Code))} was not made. No money has been taken.");
        });
        pages.MapGet("/survey", (HttpContext http) => Page("Survey", $"How satisfied are you with your request? (account {http.Request.Query["acc"]}) <a href=\"/survey/submitted\">Submit</a>"));
        pages.MapGet("/survey/submitted", () => Page("Thank you", "Thank you for your answer."));
    }

    static IResult Page(string title, string body) =>
        Results.Content($"<!DOCTYPE html><html><head><title>{title}</title></head><body><h1>{title}</h1><p>{body}</p></body></html>", "text/html");

    /// <summary>The current invoice of a party: its latest invoice with the balance, overdue amount and payment limits.</summary>
    static Invoice CurrentInvoice(ServerState s, PartyData p, bool premium)
    {
        var last = p.Invoices.Where(i => i.Date(Today) <= Today).MaxBy(i => i.Date(Today));
        var paid = p.Payments.MaxBy(x => x.Date(Today));
        var max = Math.Max(p.Balance + (premium && p.Disconnected ? s.Data.PremiumFee : 0), 0);
        return new Invoice
        {
            Id = last?.Id ?? 0, PartyCode = p.Code, AccountName = p.Name, TotalBalance = Money(p.Balance), CurrencyCode = s.Data.CurrencyCode,
            InvoiceNumber = last == null ? null : $"INV-{last.Id}", InvoiceDate = last == null ? null : Day(last.Date(Today)), InvoiceDueDate = last == null ? null : Day(last.Due(Today)),
            InvoiceAmount = last?.Amount ?? 0, InvoiceDiscountedAmount = last?.Amount ?? 0, AmountDue = Math.Max(p.Balance, 0), OverdueAmount = p.Overdue(Today),
            TransactionTotal = Money(p.Invoices.Sum(i => i.Amount)),
            RecentPayments = Money(p.Payments.Where(x => last == null || x.Date(Today) >= last.Date(Today)).Sum(x => x.Amount)),
            PaymentMethod = paid?.Method, PaymentMethodDesc = paid?.Method, LastPayDate = paid == null ? null : Day(paid.Date(Today)), LastPayAmount = paid == null ? null : Money(paid.Amount),
            BillCycleDesc = "Monthly", NextReadDate = Day(new DateTime(Today.Year, Today.Month, 1).AddMonths(1)),
            MinPaymentAmount = max > 0 ? 0.01m : 0, MaxPaymentAmount = max,
            DisplayReconFee = p.Disconnected ? "Y" : "N",
            PaymentMessage = p.Disconnected ? $"The supply is reconnected once the overdue {Money(p.Overdue(Today))} {s.Data.CurrencyCode} is paid." : null
        };
    }

    /// <summary>The reconnection premium (offered when a site is disconnected) and the overdue notice with its pay link.</summary>
    static PremiumFeeDetails Premium(ServerState s, PartyData p)
    {
        var overdue = Money(p.Overdue(Today)) + " " + s.Data.CurrencyCode;
        return new PremiumFeeDetails
        {
            DisplayPremiumFee = p.Disconnected ? "Y" : "N",
            ChargeAmount = p.Disconnected ? s.Data.PremiumFee : 0,
            DisconnectionMessage = p.Disconnected ? $"Your supply is disconnected for an overdue balance of {overdue}. <a href=\"payment\">Pay now</a> to have it reconnected."
                : p.Overdue(Today) > 0 ? $"Your account is overdue by {overdue}. <a href=\"payment\">Pay now</a> to avoid disconnection." : null,
            PremiumMessage = p.Disconnected ? $"Same-day reconnection adds a premium charge of {Money(s.Data.PremiumFee)} {s.Data.CurrencyCode}." : null
        };
    }

    /// <summary>A one-page PDF with the given lines of text.</summary>
    static byte[] Pdf(string[] lines)
    {
        var text = string.Concat(lines.Select((l, i) => $"BT /F1 12 Tf 50 {780 - i * 20} Td ({Regex.Replace(l, @"[^\x20-\x7E]", "?").Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")}) Tj ET\n"));
        string[] objects =
        [
            "<< /Type /Catalog /Pages 2 0 R >>",
            "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
            "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
            "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
            $"<< /Length {text.Length} >>\nstream\n{text}endstream"
        ];
        var pdf = new StringBuilder("%PDF-1.4\n");
        var offsets = new List<int>();
        for (var i = 0; i < objects.Length; i++)
        {
            offsets.Add(pdf.Length);
            pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
        }
        var xref = pdf.Length;
        pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
        offsets.ForEach(o => pdf.Append($"{o:D10} 00000 n \n"));
        pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
        return Encoding.ASCII.GetBytes(pdf.ToString());
    }
}
