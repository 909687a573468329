namespace SARTraining.Core.Models;

/// <summary>The look and wording of issued course certificates.</summary>
public class CertificateTemplate
{
    public Guid Id { get; set; } = Guid.NewGuid();
    public string Name { get; set; } = string.Empty;
    public string OrganizationName { get; set; } = string.Empty;

    /// <summary>The certificate's heading.</summary>
    public string Title { get; set; } = "Certificate of Completion";

    /// <summary>The line printed above the recipient's name.</summary>
    public string Preamble { get; set; } = "This certifies that";

    /// <summary>The line printed between the recipient's name and the course title.</summary>
    public string CompletionText { get; set; } = "has successfully completed";

    /// <summary>The caption under the signature line.</summary>
    public string SignatureLabel { get; set; } = "Training Officer";

    /// <summary>A copy with a new id, named as a copy.</summary>
    public CertificateTemplate Clone()
    {
        var copy = (CertificateTemplate)MemberwiseClone();
        copy.Id = Guid.NewGuid();
        copy.Name = Name + " (copy)";
        return copy;
    }
}
