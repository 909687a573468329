namespace SARTraining.Core.Models;

/// <summary>The look and wording of issued course certificates.</summary>
public class CertificateTemplate
{
    public Guid Id { get; set; } = Guid.NewGuid();
    public string Name { get; set; } = string.Empty;
    public string OrganizationName { get; set; } = string.Empty;

    /// <summary>A copy with a new id, named as a copy.</summary>
    public CertificateTemplate Clone()
    {
        var copy = (CertificateTemplate)MemberwiseClone();
        copy.Id = Guid.NewGuid();
        copy.Name = Name + " (copy)";
        return copy;
    }
}
