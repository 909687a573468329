/*
 * Get, Save and Clear all work on the row with Id 1, and each uses its own short-lived context.
 * Get turns the row into a PhiConfig holding two salts and two wrapped values. Save inserts the
 * row or overwrites all four fields. Clear deletes the row, after which Get returns null.
 */
using System.Linq;
using Microsoft.EntityFrameworkCore;
using SARTraining.Core.Services;

namespace SARTraining.Data;

/// <summary>SQLite-backed PHI config store: reads/writes the single <c>PhiConfig</c> row
/// (Id = 1).</summary>
public class SqlitePhiConfigRepository : IPhiConfigRepository
{
    private readonly string _dbPath;

    public SqlitePhiConfigRepository(string dbPath) => _dbPath = dbPath;

    private SarDbContext Create() => new(_dbPath);

    public PhiConfig? Get()
    {
        using var db = Create();
        var e = db.PhiConfig.AsNoTracking().FirstOrDefault(c => c.Id == 1);
        // A row whose WrappedByPass is empty reads as no configuration even if the other fields
        // are set. Saving such a config therefore looks the same to Get as Clear.
        return e == null || string.IsNullOrEmpty(e.WrappedByPass)
            ? null
            : new PhiConfig(e.SaltPass, e.SaltRecovery, e.WrappedByPass, e.WrappedByRecovery);
    }

    public void Save(PhiConfig config)
    {
        using var db = Create();
        // The lookup is tracked, so the field assignments below are saved as an update.
        var e = db.PhiConfig.FirstOrDefault(c => c.Id == 1);
        if (e == null)
        {
            db.PhiConfig.Add(new PhiConfigEntity
            {
                Id = 1,
                SaltPass = config.SaltPass,
                SaltRecovery = config.SaltRecovery,
                WrappedByPass = config.WrappedByPass,
                WrappedByRecovery = config.WrappedByRecovery
            });
        }
        else
        {
            e.SaltPass = config.SaltPass;
            e.SaltRecovery = config.SaltRecovery;
            e.WrappedByPass = config.WrappedByPass;
            e.WrappedByRecovery = config.WrappedByRecovery;
        }
        db.SaveChanges();
    }

    public void Clear()
    {
        using var db = Create();
        var e = db.PhiConfig.FirstOrDefault(c => c.Id == 1);
        // Clearing when no row exists does nothing.
        if (e == null) return;
        db.PhiConfig.Remove(e);
        db.SaveChanges();
    }
}
