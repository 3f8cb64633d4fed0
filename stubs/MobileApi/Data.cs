// Stands in for the utility's mobile API: the seed data it serves, what it keeps and records during a run,
// and the sums it makes from them (balances, overdue amounts).
using Tally.Engage.Models;
using Tally.Engage.Models.Core;
using Tally.Engage.Models.Customer;
using Tally.Engage.Models.CustomerCare;
using Tally.Engage.Models.Mimo;
using Tally.Engage.Models.NOC;

namespace MobileApi;

public class Seed
{
    public string BrandCode { get; set; }
    public string CurrencyCode { get; set; }
    public string CurrencyFormat { get; set; }
    public string Country { get; set; }
    public int AccessTokenSeconds { get; set; }
    public decimal PremiumFee { get; set; }
    public string CurrentAppVersion { get; set; }
    public string MinimumAppVersion { get; set; }
    public ContactUsDetails ContactUs { get; set; }
    public Dictionary<string, string> SystemParameters { get; set; }
    public Dictionary<string, List<LookupValueDisplay>> Lookups { get; set; }
    public List<UserData> Users { get; set; }
    public List<PartyData> Parties { get; set; }
}

public class UserData
{
    public string Login { get; set; }
    public string Password { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string Email { get; set; }
    public int PartyId { get; set; }
}

/// <summary>A customer account (party): its details, sites, contacts, ledger and the parties linked to it.</summary>
public class PartyData
{
    public int Id { get; set; }
    public string Project { get; set; }
    public string UnitNumber { get; set; }
    public CustomerDetails Details { get; set; }
    public List<SiteData> Sites { get; set; } = [];
    public List<Contact> Contacts { get; set; } = [];
    public List<Entry> Invoices { get; set; } = [];
    public List<Entry> Payments { get; set; } = [];
    public List<int> Linked { get; set; } = [];
    /// <summary>Days until an issued NOC expires; null when the party holds no NOC.</summary>
    public int? NocValidDays { get; set; }
    public DateTime? NocRequestDate { get; set; }
    public EFTDetails Eft { get; set; }

    public string Code => Details.AccountNo;
    public string Name => Details.AccountName;
    public decimal Balance => Invoices.Sum(i => i.Amount) - Payments.Sum(p => p.Amount);
    public bool Disconnected => Sites.Any(s => s.Status == "Disconnected");
    /// <summary>What is owed beyond the invoices not yet due.</summary>
    public decimal Overdue(DateTime today) => Math.Max(0, Balance - Invoices.Where(i => i.Due(today) >= today).Sum(i => i.Amount));
}

/// <summary>An invoice or a payment, dated <see cref="M"/> months from the current month (day <see cref="Day"/>, else the 1st).</summary>
public class Entry
{
    public long Id { get; set; }
    public int M { get; set; }
    public int Day { get; set; }
    public decimal Amount { get; set; }
    public string Method { get; set; }

    public DateTime Date(DateTime today) => new DateTime(today.Year, today.Month, 1).AddMonths(M).AddDays(Math.Max(Day, 1) - 1);
    /// <summary>An invoice is due on the last day of its month.</summary>
    public DateTime Due(DateTime today) => Date(today).AddMonths(1).AddDays(-Date(today).Day);
}

/// <summary>A supply site with its meter readings: one index at the start of each month from <see cref="ReadingsFrom"/> months ago.</summary>
public class SiteData : Site
{
    public int ReadingsFrom { get; set; }
    public List<decimal> Readings { get; set; } = [];
}

public class TokenPair
{
    public string Access { get; init; }
    public string Refresh { get; init; }
    public UserData User { get; init; }
    public string DeviceId { get; init; }
    public DateTime Expires { get; init; }
    public bool Revoked { get; set; }
    public bool Renewed { get; set; }
}

public record LoggedError(string Method, string Message);

public class PaymentOrder
{
    public string Reference { get; init; }
    public List<(PartyData Party, decimal Amount)> Accounts { get; init; }
    public decimal Total => Accounts.Sum(a => a.Amount);
    public string Premium { get; init; }
    public string Status { get; set; } = "Requested";
}

/// <summary>One server's run: the data it changes and everything it was asked to record.</summary>
public class ServerState(Seed data, int accessTokenSeconds)
{
    public Seed Data { get; } = data;
    public int AccessTokenSeconds { get; } = accessTokenSeconds;
    public List<TokenPair> Tokens { get; } = [];
    public List<LoggedError> Errors { get; } = [];
    public List<string> PasswordReminders { get; } = [];
    public List<PaymentOrder> PaymentRequests { get; } = [];
    public List<NOCRequest> NocRequests { get; } = [];
    public List<EFTDetails> EftDetails { get; } = [];
    public List<ServiceRequest> ServiceRequests { get; } = [];
    public List<DeregisterRequest> Deregistrations { get; } = [];
    public List<MoveOutRequest> MoveOuts { get; } = [];
    public List<UserDocument> Uploads { get; } = [];

    public PartyData Party(int id) => Data.Parties.First(p => p.Id == id);
    public UserData User(string login) => Data.Users.Find(u => string.Equals(u.Login, login, StringComparison.OrdinalIgnoreCase));

    public Tokens Issue(UserData user, string deviceId)
    {
        var pair = new TokenPair { Access = NewToken(), Refresh = NewToken(), User = user, DeviceId = deviceId, Expires = DateTime.UtcNow.AddSeconds(AccessTokenSeconds) };
        Tokens.Add(pair);
        return new Tokens { AccessToken = pair.Access, RefreshToken = pair.Refresh };
    }

    static string NewToken() => Convert.ToHexString(System.Security.Cryptography.RandomNumberGenerator.GetBytes(24));
}
