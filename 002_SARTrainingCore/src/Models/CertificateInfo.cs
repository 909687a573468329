namespace SARTraining.Core.Models;

/// <summary>What a course certificate shows.</summary>
public class CertificateInfo
{
}
