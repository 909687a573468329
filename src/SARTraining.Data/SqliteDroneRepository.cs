/*
 * Stores each drone as a row holding its Id, an archive flag and a JSON copy of the whole Drone
 * model; reads turn that JSON back into a Drone and then overwrite IsArchived from the column, so
 * the column decides the flag. Each public method opens its own short-lived SarDbContext from the
 * stored path, so calls share no tracked state. Archive writes the flag into both the column and
 * the JSON so the two copies agree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Microsoft.EntityFrameworkCore;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.Data
{
    public class SqliteDroneRepository : IDroneRepository
    {
        private readonly string _dbPath;

        public SqliteDroneRepository(string dbPath)
        {
            _dbPath = dbPath;
        }

        private SarDbContext Create() => new(_dbPath);

        public IReadOnlyList<Drone> GetAll(bool includeArchived = false)
        {
            using var ctx = Create();
            var q = ctx.Drones.AsNoTracking().AsQueryable();
            if (!includeArchived) q = q.Where(d => !d.IsArchived);
            // Rows whose JSON is blank or fails to deserialize come back from Map as null and are
            // dropped here, so this list can be shorter than Count, which reads only the column.
            return [.. q.ToList().Select(Map).Where(d => d != null).Select(d => d!)];
        }

        public Drone? GetById(Guid id)
        {
            using var ctx = Create();
            var e = ctx.Drones.AsNoTracking().FirstOrDefault(d => d.Id == id);
            // Null means either that no row has this Id or that its JSON could not be read.
            return e == null ? null : Map(e);
        }

        public void Add(Drone drone)
        {
            using var ctx = Create();
            ctx.Drones.Add(ToEntity(drone));
            ctx.SaveChanges();
        }

        public void Update(Drone drone)
        {
            using var ctx = Create();
            var e = ctx.Drones.FirstOrDefault(d => d.Id == drone.Id);
            // An unknown Id is ignored: Update never inserts a new row.
            if (e == null) return;
            e.IsArchived = drone.IsArchived;
            // The whole model is serialized again, so every property in the JSON is replaced; the
            // Id column is left as it is.
            e.Json = JsonSerializer.Serialize(drone, JsonOptions);
            ctx.SaveChanges();
        }

        public void Archive(Guid id)
        {
            using var ctx = Create();
            var e = ctx.Drones.FirstOrDefault(d => d.Id == id);
            if (e == null) return;
            e.IsArchived = true;
            // Reflect into the JSON blob too so the Core model is consistent.
            var model = Map(e);
            // If the stored JSON cannot be read, only the column flag changes and the blob keeps
            // its old value.
            if (model != null)
            {
                model.IsArchived = true;
                e.Json = JsonSerializer.Serialize(model, JsonOptions);
            }
            ctx.SaveChanges();
        }

        public int Count()
        {
            using var ctx = Create();
            // Rows with unreadable JSON are still counted here, though GetAll skips them.
            return ctx.Drones.Count(d => !d.IsArchived);
        }

        /// <summary>
        /// Reads and writes use the same options: enums are stored by name and null properties are
        /// left out, so renaming an enum member makes older rows fail to read and Map returns null
        /// for them.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOptions = new()
        {
            WriteIndented = false,
            DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull,
            Converters = { new System.Text.Json.Serialization.JsonStringEnumConverter() }
        };

        private static Drone? Map(DroneEntity e)
        {
            if (string.IsNullOrWhiteSpace(e.Json)) return null;
            try
            {
                var d = JsonSerializer.Deserialize<Drone>(e.Json, JsonOptions);
                // The column overrides whatever IsArchived value the JSON holds.
                if (d != null) d.IsArchived = e.IsArchived;
                return d;
            }
            catch
            {
                // Any deserialization exception gives null rather than being thrown to the caller.
                return null;
            }
        }

        private static DroneEntity ToEntity(Drone d) => new()
        {
            Id = d.Id,
            IsArchived = d.IsArchived,
            Json = JsonSerializer.Serialize(d, JsonOptions)
        };
    }
}
