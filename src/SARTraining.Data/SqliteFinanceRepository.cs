/*
 * Keeps dues records and donations in two tables, copying fields one by one between the Core
 * models and their entities, with enums stored as ints. Both upserts look up the row by Id: if
 * they find one they overwrite its fields, and if not they insert a new row. Each call opens and
 * disposes its own SarDbContext, and reads use no tracking.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.Data
{
    public class SqliteFinanceRepository : IFinanceRepository
    {
        private readonly string _dbPath;

        public SqliteFinanceRepository(string dbPath)
        {
            _dbPath = dbPath;
        }

        private SarDbContext Create() => new(_dbPath);

        public IReadOnlyList<DuesRecord> GetDues()
        {
            using var ctx = Create();
            // Rows are read into memory with ToList, then MapDues turns each one into a model.
            return ctx.Dues.AsNoTracking().ToList().Select(MapDues).ToList();
        }

        public void UpsertDues(DuesRecord d)
        {
            using var ctx = Create();
            var e = ctx.Dues.FirstOrDefault(x => x.Id == d.Id);
            // A missing row means insert: this covers both a new record and an Id that was deleted
            // elsewhere.
            if (e == null)
            {
                // An empty Guid is replaced with a fresh one, so a record built without an Id
                // still gets a key of its own.
                ctx.Dues.Add(new DuesRecordEntity
                {
                    Id = d.Id == Guid.Empty ? Guid.NewGuid() : d.Id,
                    MemberId = d.MemberId,
                    Year = d.Year,
                    Amount = d.Amount,
                    Status = (int)d.Status,
                    DatePaid = d.DatePaid,
                    Method = d.Method,
                    Notes = d.Notes
                });
            }
            else
            {
                // All editable fields are overwritten, including with nulls, so the caller must
                // send the full record; the Id itself never changes.
                e.MemberId = d.MemberId;
                e.Year = d.Year;
                e.Amount = d.Amount;
                // The enum is stored as its numeric value, so reordering or renumbering DuesStatus
                // members changes the meaning of rows already saved.
                e.Status = (int)d.Status;
                e.DatePaid = d.DatePaid;
                e.Method = d.Method;
                e.Notes = d.Notes;
            }
            ctx.SaveChanges();
        }

        public void DeleteDues(Guid id)
        {
            using var ctx = Create();
            var e = ctx.Dues.FirstOrDefault(x => x.Id == id);
            // Deleting an Id that does not exist does nothing and raises no error.
            if (e == null) return;
            ctx.Dues.Remove(e);
            ctx.SaveChanges();
        }

        public IReadOnlyList<Donation> GetDonations()
        {
            using var ctx = Create();
            return ctx.Donations.AsNoTracking().ToList().Select(MapDonation).ToList();
        }

        public void UpsertDonation(Donation d)
        {
            using var ctx = Create();
            var e = ctx.Donations.FirstOrDefault(x => x.Id == d.Id);
            if (e == null)
            {
                // As with dues, an empty Id is replaced with a new Guid, and both enums are stored
                // as ints.
                ctx.Donations.Add(new DonationEntity
                {
                    Id = d.Id == Guid.Empty ? Guid.NewGuid() : d.Id,
                    DonorName = d.DonorName,
                    DonorType = (int)d.DonorType,
                    Amount = d.Amount,
                    Date = d.Date,
                    Kind = (int)d.Kind,
                    Fund = d.Fund,
                    Acknowledged = d.Acknowledged,
                    Notes = d.Notes
                });
            }
            else
            {
                // Every field is replaced from the incoming donation, so a partial object would
                // blank out stored values.
                e.DonorName = d.DonorName;
                e.DonorType = (int)d.DonorType;
                e.Amount = d.Amount;
                e.Date = d.Date;
                e.Kind = (int)d.Kind;
                e.Fund = d.Fund;
                e.Acknowledged = d.Acknowledged;
                e.Notes = d.Notes;
            }
            ctx.SaveChanges();
        }

        public void DeleteDonation(Guid id)
        {
            using var ctx = Create();
            var e = ctx.Donations.FirstOrDefault(x => x.Id == id);
            if (e == null) return;
            ctx.Donations.Remove(e);
            ctx.SaveChanges();
        }

        /// <summary>
        /// The cast back to the enum does no check: a stored Status of 2 becomes whichever
        /// DuesStatus member has value 2, and a number with no matching member still comes through
        /// as an unnamed enum value.
        /// </summary>
        private static DuesRecord MapDues(DuesRecordEntity e) => new()
        {
            Id = e.Id,
            MemberId = e.MemberId,
            Year = e.Year,
            Amount = e.Amount,
            Status = (DuesStatus)e.Status,
            DatePaid = e.DatePaid,
            Method = e.Method,
            Notes = e.Notes
        };

        /// <summary>
        /// DonorType and Kind are read back the same way, with unchecked casts from their stored
        /// ints.
        /// </summary>
        private static Donation MapDonation(DonationEntity e) => new()
        {
            Id = e.Id,
            DonorName = e.DonorName,
            DonorType = (DonorType)e.DonorType,
            Amount = e.Amount,
            Date = e.Date,
            Kind = (DonationKind)e.Kind,
            Fund = e.Fund,
            Acknowledged = e.Acknowledged,
            Notes = e.Notes
        };
    }
}
