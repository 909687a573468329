namespace SARTraining.Data;

/// <summary>
/// A sign-in account; Username is unique. Audited, so a missing creation time is filled in on
/// insert.
/// </summary>
public class AccountEntity : IAuditable
{
    public Guid Id { get; set; }
    public string Username { get; set; } = "";
    public string DisplayName { get; set; } = "";
    public string Email { get; set; } = "";
    /// <summary>UserRole as int.</summary>
    public int Role { get; set; }
    public string PasswordHash { get; set; } = "";
    public bool IsActive { get; set; }
    public DateTime CreatedAtUtc { get; set; }
    public DateTime? LastLoginUtc { get; set; }
    public DateTime UpdatedAtUtc { get; set; }
    public string RowVersion { get; set; } = "";
}

/// <summary>A team member with qualifications in a child table (cascade delete).</summary>
public class MemberEntity
{
    public Guid Id { get; set; }
    public string FirstName { get; set; } = "";
    public string LastName { get; set; } = "";
    public string Phone { get; set; } = "";
    public string Email { get; set; } = "";
    public string Address { get; set; } = "";
    public string Address2 { get; set; } = "";
    public string City { get; set; } = "";
    public string State { get; set; } = "";
    public string PostalCode { get; set; } = "";
    public string EmergencyContactName { get; set; } = "";
    public string EmergencyContactPhone { get; set; } = "";
    public DateTime JoinDate { get; set; }
    /// <summary>MemberStatus as int.</summary>
    public int Status { get; set; }
    /// <summary>AvailabilityStatus as int.</summary>
    public int Availability { get; set; }
    public string Positions { get; set; } = "";
    public Guid? AccountId { get; set; }
    public bool IsArchived { get; set; }
    public List<MemberQualificationEntity> Qualifications { get; set; } = new();
}

/// <summary>A qualification row owned by a member via MemberId.</summary>
public class MemberQualificationEntity
{
    public Guid Id { get; set; }
    public Guid MemberId { get; set; }
    public string Name { get; set; } = "";
    public string IssuingBody { get; set; } = "";
    public DateTime IssuedOn { get; set; }
    public DateTime? ExpiresOn { get; set; }
}

/// <summary>One medical record per member (keyed by MemberId), as JSON or PHI-encrypted text.</summary>
public class MedicalRecordEntity
{
    public Guid MemberId { get; set; }
    public string Json { get; set; } = "";
}

/// <summary>A credential owned by any record kind named by OwnerType + OwnerId.</summary>
public class CredentialEntity
{
    public Guid Id { get; set; }
    public string OwnerType { get; set; } = "";
    public Guid OwnerId { get; set; }
    public string Name { get; set; } = "";
    public string IssuingBody { get; set; } = "";
    public DateTime IssuedOn { get; set; }
    public DateTime? ExpiresOn { get; set; }
    public string Notes { get; set; } = "";
}

/// <summary>An availability period for an owner named by OwnerType + OwnerId.</summary>
public class AvailabilityEntryEntity
{
    public Guid Id { get; set; }
    public string OwnerType { get; set; } = "";
    public Guid OwnerId { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    /// <summary>AvailabilityKind as int.</summary>
    public int Kind { get; set; }
    public string? Note { get; set; }
}

/// <summary>A duty shift; MemberId is null while the shift is unassigned.</summary>
public class DutyShiftEntity
{
    public Guid Id { get; set; }
    public string Role { get; set; } = "";
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public Guid? MemberId { get; set; }
    public string Notes { get; set; } = "";
}
