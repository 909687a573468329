/*
 * Keeps accounts in the SQLite store, opening and disposing a new SarDbContext for each call and
 * copying fields between the Account model and AccountEntity. Role is stored as the integer value
 * of UserRole and cast back on read.
 */
using SARTraining.Core.Models;
using SARTraining.Core.Services;
using Microsoft.EntityFrameworkCore;

namespace SARTraining.Data;

public class SqliteAccountRepository : IAccountRepository
{
    private readonly string _dbPath;
    public SqliteAccountRepository(string dbPath) => _dbPath = dbPath;
    /// <summary>
    /// A fresh context per call means no tracked state carries over between calls.
    /// </summary>
    private SarDbContext Create() => new(_dbPath);

    public IReadOnlyList<Account> GetAll()
    {
        using var db = Create();
        // ToList runs the query first, so Map runs in memory rather than being translated to SQL.
        return db.Accounts.AsNoTracking().ToList().Select(Map).ToList();
    }

    public Account? GetByUsername(string username)
    {
        using var db = Create();
        // The equality becomes an SQL comparison, which under SQLite's default binary collation is
        // case-sensitive.
        var e = db.Accounts.AsNoTracking().FirstOrDefault(a => a.Username == username);
        return e is null ? null : Map(e);
    }

    public int Count()
    {
        using var db = Create();
        return db.Accounts.Count();
    }

    public void Add(Account a)
    {
        using var db = Create();
        db.Accounts.Add(ToEntity(a));
        db.SaveChanges();
    }

    public void Update(Account a)
    {
        using var db = Create();
        // Loaded with tracking so the property edits below are saved; an unknown Id returns
        // without any change.
        var e = db.Accounts.FirstOrDefault(x => x.Id == a.Id);
        if (e is null) return;
        e.Username = a.Username;
        e.DisplayName = a.DisplayName;
        e.Email = a.Email;
        e.Role = (int)a.Role;
        e.PasswordHash = a.PasswordHash;
        e.IsActive = a.IsActive;
        // CreatedAtUtc is not copied, so the stored creation time stays as first written.
        e.LastLoginUtc = a.LastLoginUtc;
        db.SaveChanges();
    }

    private static Account Map(AccountEntity e) => new()
    {
        Id = e.Id, Username = e.Username, DisplayName = e.DisplayName, Email = e.Email,
        Role = (UserRole)e.Role, PasswordHash = e.PasswordHash, IsActive = e.IsActive,
        CreatedAtUtc = e.CreatedAtUtc, LastLoginUtc = e.LastLoginUtc
    };

    private static AccountEntity ToEntity(Account a) => new()
    {
        Id = a.Id, Username = a.Username, DisplayName = a.DisplayName, Email = a.Email,
        Role = (int)a.Role, PasswordHash = a.PasswordHash, IsActive = a.IsActive,
        CreatedAtUtc = a.CreatedAtUtc, LastLoginUtc = a.LastLoginUtc
    };
}
