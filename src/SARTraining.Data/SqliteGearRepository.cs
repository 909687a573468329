/*
 * Keeps gear items in one table and their maintenance records in a child table linked by
 * GearItemId. Reads load the child records eagerly with Include and copy both levels into Core
 * models. Update rewrites every scalar field and replaces the whole maintenance history, while
 * Archive only sets the flag and keeps the history. Each call uses its own short-lived
 * SarDbContext.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.Data
{
    public class SqliteGearRepository : IGearRepository
    {
        private readonly string _dbPath;

        public SqliteGearRepository(string dbPath)
        {
            _dbPath = dbPath;
        }

        private SarDbContext Create() => new(_dbPath);

        public IReadOnlyList<GearItem> GetAll(bool includeArchived = false)
        {
            using var ctx = Create();
            // Include is needed so Map can copy the maintenance history; without it those records
            // would not be loaded.
            var q = ctx.GearItems
                .Include(g => g.MaintenanceHistory)
                .AsNoTracking()
                .AsQueryable();
            if (!includeArchived) q = q.Where(g => !g.IsArchived);
            // Unlike the JSON-backed repositories, every row maps to a model, so no rows are
            // dropped.
            return [.. q.ToList().Select(Map)];
        }

        public GearItem? GetById(Guid id)
        {
            using var ctx = Create();
            var e = ctx.GearItems.Include(g => g.MaintenanceHistory).AsNoTracking()
                .FirstOrDefault(g => g.Id == id);
            return e == null ? null : Map(e);
        }

        public int Count()
        {
            using var ctx = Create();
            return ctx.GearItems.Count(g => !g.IsArchived);
        }

        public void Add(GearItem item)
        {
            using var ctx = Create();
            // ToEntity also builds the child records, so the item and its history are inserted in
            // one SaveChanges; record Ids are kept unless they are empty.
            ctx.GearItems.Add(ToEntity(item));
            ctx.SaveChanges();
        }

        public void Update(GearItem item)
        {
            using var ctx = Create();
            // This query is tracked so the field changes are saved, and Include loads the current
            // history so RemoveRange can delete it.
            var e = ctx.GearItems.Include(x => x.MaintenanceHistory).FirstOrDefault(x => x.Id == item.Id);
            if (e == null) return;

            e.Name = item.Name;
            e.Category = item.Category;
            e.MakeModel = item.MakeModel;
            e.AssetTag = item.AssetTag;
            e.Condition = (int)item.Condition;
            e.Status = (int)item.Status;
            e.PurchaseDate = item.PurchaseDate;
            e.PurchaseCost = item.PurchaseCost;
            e.Location = item.Location;
            e.Notes = item.Notes;
            e.AssignedToMemberId = item.AssignedToMemberId;
            e.ServiceIntervalDays = item.ServiceIntervalDays;
            e.LastServicedOn = item.LastServicedOn;
            e.IsArchived = item.IsArchived;

            // The history is replaced as a whole: stored rows are removed and each incoming record
            // is added again with a fresh Id. Reusing the incoming Ids would put a removed entry
            // and an added entry with the same key into one context. For example, an item with 3
            // stored records updated with 2 ends up with 2 rows, both with new Ids, so
            // MaintenanceRecord Ids do not stay the same across updates.
            ctx.MaintenanceRecords.RemoveRange(e.MaintenanceHistory);
            foreach (var r in item.MaintenanceHistory)
                ctx.MaintenanceRecords.Add(ToRecordEntity(item.Id, r, forceNewId: true));
            ctx.SaveChanges();
        }

        public void Archive(Guid id)
        {
            using var ctx = Create();
            var e = ctx.GearItems.FirstOrDefault(x => x.Id == id);
            if (e == null) return;
            // Only the flag changes; maintenance records stay in place and GetAll(true) still
            // returns them.
            e.IsArchived = true;
            ctx.SaveChanges();
        }

        private static GearItem Map(GearItemEntity e) => new()
        {
            Id = e.Id,
            Name = e.Name,
            Category = e.Category,
            MakeModel = e.MakeModel,
            AssetTag = e.AssetTag,
            Condition = (GearCondition)e.Condition,
            Status = (GearStatus)e.Status,
            PurchaseDate = e.PurchaseDate,
            PurchaseCost = e.PurchaseCost,
            Location = e.Location,
            Notes = e.Notes,
            AssignedToMemberId = e.AssignedToMemberId,
            ServiceIntervalDays = e.ServiceIntervalDays,
            LastServicedOn = e.LastServicedOn,
            IsArchived = e.IsArchived,
            MaintenanceHistory = e.MaintenanceHistory.Select(r => new MaintenanceRecord
            {
                Id = r.Id,
                Date = r.Date,
                Type = r.Type,
                PerformedBy = r.PerformedBy,
                Notes = r.Notes,
                Cost = r.Cost,
                Passed = r.Passed
            }).ToList()
        };

        private static GearItemEntity ToEntity(GearItem i) => new()
        {
            Id = i.Id,
            Name = i.Name,
            Category = i.Category,
            MakeModel = i.MakeModel,
            AssetTag = i.AssetTag,
            Condition = (int)i.Condition,
            Status = (int)i.Status,
            PurchaseDate = i.PurchaseDate,
            PurchaseCost = i.PurchaseCost,
            Location = i.Location,
            Notes = i.Notes,
            AssignedToMemberId = i.AssignedToMemberId,
            ServiceIntervalDays = i.ServiceIntervalDays,
            LastServicedOn = i.LastServicedOn,
            IsArchived = i.IsArchived,
            MaintenanceHistory = i.MaintenanceHistory
                .Select(r => ToRecordEntity(i.Id, r))
                .ToList()
        };

        /// <summary>
        /// The Id is chosen in this order: forceNewId always gets a new Guid, then an empty Id gets
        /// a new Guid, and otherwise the record keeps its own Id.
        /// </summary>
        private static MaintenanceRecordEntity ToRecordEntity(Guid gearId, MaintenanceRecord r, bool forceNewId = false) => new()
        {
            Id = forceNewId || r.Id == Guid.Empty ? Guid.NewGuid() : r.Id,
            GearItemId = gearId,
            Date = r.Date,
            Type = r.Type,
            PerformedBy = r.PerformedBy,
            Notes = r.Notes,
            Cost = r.Cost,
            Passed = r.Passed
        };
    }
}
