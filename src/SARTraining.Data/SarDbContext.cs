/*
 * Entity Framework Core context over a SQLite file that exposes one set per stored record type,
 * defines their keys, indexes and cascade deletes, and stamps audit fields on every save. The file
 * path given to the constructor is only read in OnConfiguring, when the connection string is
 * built. OnModelCreating marks RowVersion as a concurrency token on every IAuditable type. Both
 * SaveChanges overrides run Stamp first, so the timestamps and a fresh RowVersion go out in the
 * same write as the caller's changes.
 */
using Microsoft.EntityFrameworkCore;

namespace SARTraining.Data;

public class SarDbContext : DbContext
{
    /// <summary>
    /// Becomes the Data Source of the SQLite connection string in OnConfiguring; a relative path is
    /// resolved by SQLite against the process's current directory.
    /// </summary>
    private readonly string _dbPath;

    /// <param name="dbPath">Path to the SQLite file.</param>
    public SarDbContext(string dbPath) => _dbPath = dbPath;

    /// <summary>
    /// Uses "sartraining.db" as a relative file name, so which file opens depends on the working
    /// directory at run time.
    /// </summary>
    public SarDbContext() : this("sartraining.db") { }

    /// <summary>
    /// EF Core discovers entity types from these public DbSet properties; each getter returns the
    /// context's shared set for that type through Set&lt;T&gt;().
    /// </summary>
    public DbSet<EnrollmentEntity> Enrollments   => Set<EnrollmentEntity>();
    public DbSet<UserStateEntity>  UserStates    => Set<UserStateEntity>();
    public DbSet<ContentCatalogEntity> ContentCatalog => Set<ContentCatalogEntity>();
    public DbSet<CertificationEntity> Certifications => Set<CertificationEntity>();
    public DbSet<CertTemplateEntity>  CertTemplates  => Set<CertTemplateEntity>();
    public DbSet<AccountEntity> Accounts => Set<AccountEntity>();
    public DbSet<MemberEntity> Members => Set<MemberEntity>();
    public DbSet<MemberQualificationEntity> MemberQualifications => Set<MemberQualificationEntity>();
    public DbSet<GearItemEntity> GearItems => Set<GearItemEntity>();
    public DbSet<MaintenanceRecordEntity> MaintenanceRecords => Set<MaintenanceRecordEntity>();
    public DbSet<TrainingSessionEntity> TrainingSessions => Set<TrainingSessionEntity>();
    public DbSet<TrainingAttendanceEntity> TrainingAttendance => Set<TrainingAttendanceEntity>();
    public DbSet<TrainingAnimalAttendanceEntity> TrainingAnimalAttendance => Set<TrainingAnimalAttendanceEntity>();
    public DbSet<TrainingCodeEntity> TrainingCodes => Set<TrainingCodeEntity>();
    public DbSet<IncidentEntity> Incidents => Set<IncidentEntity>();
    public DbSet<IncidentResponderEntity> IncidentResponders => Set<IncidentResponderEntity>();
    public DbSet<AnimalEntity> Animals => Set<AnimalEntity>();
    public DbSet<AttachmentEntity> Attachments => Set<AttachmentEntity>();
    public DbSet<CredentialEntity> Credentials => Set<CredentialEntity>();
    public DbSet<VehicleEntity> Vehicles => Set<VehicleEntity>();
    public DbSet<RadioEntity> Radios => Set<RadioEntity>();
    public DbSet<RadioChannelEntity> RadioChannels => Set<RadioChannelEntity>();
    public DbSet<AvailabilityEntryEntity> AvailabilityEntries => Set<AvailabilityEntryEntity>();
    public DbSet<DutyShiftEntity> DutyShifts => Set<DutyShiftEntity>();
    public DbSet<MedicalRecordEntity> MedicalRecords => Set<MedicalRecordEntity>();
    public DbSet<IncidentPlanEntity> IncidentPlans => Set<IncidentPlanEntity>();
    public DbSet<DroneEntity> Drones => Set<DroneEntity>();
    public DbSet<PhiConfigEntity> PhiConfig => Set<PhiConfigEntity>();
    public DbSet<ResourceInventoryEntity> ResourceInventory => Set<ResourceInventoryEntity>();
    public DbSet<ResourceRequestsEntity> ResourceRequests => Set<ResourceRequestsEntity>();
    public DbSet<VolunteerHourEntryEntity> VolunteerHours => Set<VolunteerHourEntryEntity>();
    public DbSet<AwardEntity> Awards => Set<AwardEntity>();
    public DbSet<MeetingEntity> Meetings => Set<MeetingEntity>();
    public DbSet<OrganizationProfileEntity> OrganizationProfile => Set<OrganizationProfileEntity>();
    public DbSet<ReportTemplatesEntity> ReportTemplates => Set<ReportTemplatesEntity>();
    public DbSet<DuesRecordEntity> Dues => Set<DuesRecordEntity>();
    public DbSet<DonationEntity> Donations => Set<DonationEntity>();
    public DbSet<PhotoEntity> Photos => Set<PhotoEntity>();

    protected override void OnConfiguring(DbContextOptionsBuilder options)
    {
        // Keeps any provider that is already configured; only otherwise does the SQLite file at
        // _dbPath become the data source.
        if (options.IsConfigured) return;
        options.UseSqlite($"Data Source={_dbPath}");
    }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        // Composite key allows one enrollment row per user and course pair; adding a second row
        // for the same pair fails at SaveChanges.
        modelBuilder.Entity<EnrollmentEntity>()
            .HasKey(e => new { e.UserId, e.CourseId });

        modelBuilder.Entity<UserStateEntity>()
            .HasKey(e => e.UserId);

        modelBuilder.Entity<ContentCatalogEntity>()
            .HasKey(e => e.Id);

        // Same composite-key rule as enrollments: one certification row per user and certificate.
        modelBuilder.Entity<CertificationEntity>()
            .HasKey(e => new { e.UserId, e.CertificateId });

        modelBuilder.Entity<CertTemplateEntity>()
            .HasKey(e => e.Id);

        modelBuilder.Entity<AccountEntity>().HasKey(e => e.Id);
        // Unique index makes a second account with an existing Username fail at SaveChanges, so a
        // lookup by username matches at most one row.
        modelBuilder.Entity<AccountEntity>().HasIndex(e => e.Username).IsUnique();

        modelBuilder.Entity<MemberEntity>().HasKey(e => e.Id);
        modelBuilder.Entity<MemberQualificationEntity>().HasKey(e => e.Id);
        // WithOne() has no navigation back to the member; the only link is MemberId, and deleting
        // a member deletes its qualifications too.
        modelBuilder.Entity<MemberEntity>()
            .HasMany(m => m.Qualifications)
            .WithOne()
            .HasForeignKey(q => q.MemberId)
            .OnDelete(DeleteBehavior.Cascade);

        modelBuilder.Entity<GearItemEntity>().HasKey(e => e.Id);
        modelBuilder.Entity<MaintenanceRecordEntity>().HasKey(e => e.Id);
        // Deleting a gear item deletes its maintenance records through the GearItemId foreign key.
        modelBuilder.Entity<GearItemEntity>()
            .HasMany(g => g.MaintenanceHistory)
            .WithOne()
            .HasForeignKey(r => r.GearItemId)
            .OnDelete(DeleteBehavior.Cascade);

        modelBuilder.Entity<TrainingSessionEntity>().HasKey(e => e.Id);
        modelBuilder.Entity<TrainingAttendanceEntity>().HasKey(e => e.Id);
        // Attendees and AnimalAttendees below both hang off SessionId, so deleting a session
        // removes both kinds of attendance rows.
        modelBuilder.Entity<TrainingSessionEntity>()
            .HasMany(s => s.Attendees)
            .WithOne()
            .HasForeignKey(a => a.SessionId)
            .OnDelete(DeleteBehavior.Cascade);

        modelBuilder.Entity<TrainingAnimalAttendanceEntity>().HasKey(e => e.Id);
        modelBuilder.Entity<TrainingSessionEntity>()
            .HasMany(s => s.AnimalAttendees)
            .WithOne()
            .HasForeignKey(a => a.SessionId)
            .OnDelete(DeleteBehavior.Cascade);

        modelBuilder.Entity<TrainingCodeEntity>().HasKey(e => e.Id);

        modelBuilder.Entity<IncidentEntity>().HasKey(e => e.Id);
        modelBuilder.Entity<IncidentResponderEntity>().HasKey(e => e.Id);
        // Responders are deleted with their incident through IncidentId.
        modelBuilder.Entity<IncidentEntity>()
            .HasMany(i => i.Responders)
            .WithOne()
            .HasForeignKey(r => r.IncidentId)
            .OnDelete(DeleteBehavior.Cascade);

        // Animal registry + polymorphic Attachments.
        modelBuilder.Entity<AnimalEntity>().HasKey(e => e.Id);
        modelBuilder.Entity<AttachmentEntity>().HasKey(e => e.Id);
        // Attachments of any owner kind share one table and are found by the (OwnerType, OwnerId)
        // pair; this is an index, not a foreign key, so no delete cascades to them.
        modelBuilder.Entity<AttachmentEntity>().HasIndex(e => new { e.OwnerType, e.OwnerId });
        modelBuilder.Entity<CredentialEntity>().HasKey(e => e.Id);
        modelBuilder.Entity<CredentialEntity>().HasIndex(e => new { e.OwnerType, e.OwnerId });
        modelBuilder.Entity<VehicleEntity>().HasKey(e => e.Id);
        modelBuilder.Entity<RadioEntity>().HasKey(e => e.Id);
        modelBuilder.Entity<RadioChannelEntity>().HasKey(e => e.Id);
        modelBuilder.Entity<AvailabilityEntryEntity>().HasKey(e => e.Id);
        modelBuilder.Entity<AvailabilityEntryEntity>().HasIndex(e => new { e.OwnerType, e.OwnerId });
        modelBuilder.Entity<DutyShiftEntity>().HasKey(e => e.Id);
        // Medical is singleton-per-member (owner = MemberId).
        modelBuilder.Entity<MedicalRecordEntity>().HasKey(e => e.MemberId);
        // Incident planning.
        modelBuilder.Entity<IncidentPlanEntity>().HasKey(e => e.IncidentId);
        // UAS.
        modelBuilder.Entity<DroneEntity>().HasKey(e => e.Id);
        // PhiConfig is keyed by Id like the other single-key tables; nothing here limits it to one
        // row.
        modelBuilder.Entity<PhiConfigEntity>().HasKey(e => e.Id);
        modelBuilder.Entity<ResourceInventoryEntity>().HasKey(e => e.Id);
        modelBuilder.Entity<ResourceRequestsEntity>().HasKey(e => e.Id);
        // Operational modules (volunteer hours, awards, meetings).
        modelBuilder.Entity<VolunteerHourEntryEntity>().HasKey(e => e.Id);
        // Non-unique index: one member can have many hour entries, and lookups by MemberId avoid a
        // full scan.
        modelBuilder.Entity<VolunteerHourEntryEntity>().HasIndex(e => e.MemberId);
        modelBuilder.Entity<AwardEntity>().HasKey(e => e.Id);
        modelBuilder.Entity<AwardEntity>().HasIndex(e => e.MemberId);
        modelBuilder.Entity<MeetingEntity>().HasKey(e => e.Id);
        // Meetings are indexed by Date for date-range or ordered queries; duplicates of a date are
        // allowed.
        modelBuilder.Entity<MeetingEntity>().HasIndex(e => e.Date);

        modelBuilder.Entity<OrganizationProfileEntity>().HasKey(e => e.Id);
        modelBuilder.Entity<ReportTemplatesEntity>().HasKey(e => e.Id);
        modelBuilder.Entity<DuesRecordEntity>().HasKey(e => e.Id);
        // Dues records are indexed by Year, and many records per year are allowed.
        modelBuilder.Entity<DuesRecordEntity>().HasIndex(e => e.Year);
        modelBuilder.Entity<DonationEntity>().HasKey(e => e.Id);
        modelBuilder.Entity<DonationEntity>().HasIndex(e => e.Date);
        modelBuilder.Entity<PhotoEntity>().HasKey(e => e.Id);
        // Unlike Attachments, this pair index is unique, so each owner can have at most one photo
        // row.
        modelBuilder.Entity<PhotoEntity>().HasIndex(e => new { e.OwnerType, e.OwnerId }).IsUnique();

        // Optimistic concurrency on every IAuditable entity via SaveChanges.
        foreach (var t in modelBuilder.Model.GetEntityTypes())
            if (typeof(IAuditable).IsAssignableFrom(t.ClrType))
                modelBuilder.Entity(t.ClrType).Property(nameof(IAuditable.RowVersion)).IsConcurrencyToken();
    }

    /// <summary>
    /// ChangeTracker.Entries inside Stamp runs change detection first, so entities edited by plain
    /// property assignment, as in the repositories' Update methods, are already Modified when
    /// stamped.
    /// </summary>
    public override int SaveChanges()
    {
        Stamp();
        return base.SaveChanges();
    }

    /// <summary>
    /// The base SaveChangesAsync(CancellationToken) delegates to this overload, so both async entry
    /// points stamp.
    /// </summary>
    public override Task<int> SaveChangesAsync(bool acceptAllChangesOnSuccess, CancellationToken cancellationToken = default)
    {
        Stamp();
        return base.SaveChangesAsync(acceptAllChangesOnSuccess, cancellationToken);
    }

    /// <summary>
    /// Because RowVersion is a concurrency token, EF puts the loaded value in the UPDATE's WHERE
    /// clause and writes the new GUID; if another context saved the row in between, no row matches
    /// and a DbUpdateConcurrencyException is thrown.
    /// </summary>
    private void Stamp()
    {
        // Read once so every entity in one save gets the same timestamp.
        var now = DateTime.UtcNow;
        foreach (var entry in ChangeTracker.Entries<IAuditable>())
        {
            if (entry.State == EntityState.Added)
            {
                // A CreatedAtUtc already set by the caller is kept; only the default value
                // (DateTime.MinValue) is replaced.
                if (entry.Entity.CreatedAtUtc == default)
                    entry.Entity.CreatedAtUtc = now;
                entry.Entity.UpdatedAtUtc = now;
                // The "N" format gives 32 hex digits without hyphens, so a token differs after
                // every add or change.
                entry.Entity.RowVersion = Guid.NewGuid().ToString("N");
            }
            else if (entry.State == EntityState.Modified)
            {
                // Modified rows keep their CreatedAtUtc; deleted and unchanged rows are not
                // touched.
                entry.Entity.UpdatedAtUtc = now;
                entry.Entity.RowVersion = Guid.NewGuid().ToString("N");
            }
        }
    }
}
