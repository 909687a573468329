/*
 * Stores training codes one row per code, converting between row and model with Map and ToEntity.
 * Nothing here deletes a code. Update can mark a code retired, and GetAll returns retired and
 * active codes alike, in whatever order the query yields.
 */
using Microsoft.EntityFrameworkCore;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.Data;

public class SqliteTrainingCodeRepository(string dbPath) : ITrainingCodeRepository
{
    private readonly string _dbPath = dbPath;

    private SarDbContext Create() => new(_dbPath);

    public IReadOnlyList<TrainingCode> GetAll()
    {
        using var db = Create();
        return db.TrainingCodes.AsNoTracking()
            .ToList()
            .Select(Map)
            .ToList();
    }

    public void Add(TrainingCode code)
    {
        using var db = Create();
        // ToEntity stores a new Guid when the model's Id is empty. The caller's object is not
        // updated with that Id.
        db.TrainingCodes.Add(ToEntity(code));
        db.SaveChanges();
    }

    public void Update(TrainingCode code)
    {
        using var db = Create();
        var ent = db.TrainingCodes.FirstOrDefault(x => x.Id == code.Id);
        // Updating an id with no row is a silent no-op rather than an insert.
        if (ent is null) return;
        ent.Code = code.Code;
        ent.Name = code.Name;
        ent.Category = code.Category;
        ent.IsRetired = code.IsRetired;
        db.SaveChanges();
    }

    public int Count()
    {
        using var db = Create();
        // The count includes retired codes.
        return db.TrainingCodes.Count();
    }

    private static TrainingCode Map(TrainingCodeEntity e) => new()
    {
        Id = e.Id,
        Code = e.Code,
        Name = e.Name,
        Category = e.Category,
        IsRetired = e.IsRetired
    };

    private static TrainingCodeEntity ToEntity(TrainingCode c) => new()
    {
        Id = c.Id == Guid.Empty ? Guid.NewGuid() : c.Id,
        Code = c.Code,
        Name = c.Name,
        Category = c.Category,
        IsRetired = c.IsRetired
    };
}
