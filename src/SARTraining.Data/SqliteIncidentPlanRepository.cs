/*
 * Stores at most one plan per incident: each row is keyed by IncidentId and holds the whole
 * IncidentPlan as JSON. Upsert and Delete find the row by IncidentId. Reads deserialize the JSON
 * and then set IncidentId from the column, so the key decides which incident the plan belongs to.
 * Each call opens and disposes its own context.
 */
using System;
using System.Linq;
using System.Text.Json;
using Microsoft.EntityFrameworkCore;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.Data
{
    public class SqliteIncidentPlanRepository : IIncidentPlanRepository
    {
        private readonly string _dbPath;

        public SqliteIncidentPlanRepository(string dbPath)
        {
            _dbPath = dbPath;
        }

        private SarDbContext Create() => new(_dbPath);

        public IncidentPlan? GetForIncident(Guid incidentId)
        {
            using var ctx = Create();
            var e = ctx.IncidentPlans.AsNoTracking()
                .FirstOrDefault(p => p.IncidentId == incidentId);
            // Null means either that the incident has no plan or that its JSON is blank or cannot
            // be read.
            return e == null ? null : Map(e);
        }

        public void Upsert(IncidentPlan plan)
        {
            using var ctx = Create();
            var e = ctx.IncidentPlans.FirstOrDefault(p => p.IncidentId == plan.IncidentId);
            // The plan is serialized once before the branch, so an insert and an overwrite store
            // the same text.
            var json = JsonSerializer.Serialize(plan, JsonOptions);
            if (e == null)
            {
                ctx.IncidentPlans.Add(new IncidentPlanEntity
                {
                    IncidentId = plan.IncidentId,
                    Json = json
                });
            }
            else
            {
                // An update replaces the whole blob, so fields the caller leaves out or sets to
                // null are lost.
                e.Json = json;
            }
            ctx.SaveChanges();
        }

        public void Delete(Guid incidentId)
        {
            using var ctx = Create();
            var e = ctx.IncidentPlans.FirstOrDefault(p => p.IncidentId == incidentId);
            if (e == null) return;
            ctx.IncidentPlans.Remove(e);
            ctx.SaveChanges();
        }

        public int Count()
        {
            using var ctx = Create();
            // Every row is counted, including rows whose JSON Map would reject.
            return ctx.IncidentPlans.Count();
        }

        /// <summary>
        /// Enums are written by name and null properties are left out; reading uses the same
        /// options, so renaming an enum member breaks older plans.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOptions = new()
        {
            WriteIndented = false,
            DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull,
            Converters = { new System.Text.Json.Serialization.JsonStringEnumConverter() }
        };

        private static IncidentPlan? Map(IncidentPlanEntity e)
        {
            if (string.IsNullOrWhiteSpace(e.Json)) return null;
            try
            {
                var p = JsonSerializer.Deserialize<IncidentPlan>(e.Json, JsonOptions);
                // The column key overrides any IncidentId stored inside the JSON.
                if (p != null) p.IncidentId = e.IncidentId;
                return p;
            }
            catch { return null; }
        }
    }
}
