namespace SARTraining.Data;

/// <summary>
/// Audit columns stamped by <see cref="SarDbContext"/> on every save; <see cref="RowVersion"/> is
/// configured as an optimistic concurrency token.
/// </summary>
public interface IAuditable
{
    DateTime CreatedAtUtc { get; set; }
    DateTime UpdatedAtUtc { get; set; }
    string RowVersion { get; set; }
}
