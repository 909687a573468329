using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SARTraining.App.Services;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.App.ViewModels;

/// <summary>
/// What the certificate control shows: the template's look and wording, the certificate's facts
/// and its QR code as PNG bytes (an Image shows them as they are).
/// </summary>
public record CertificatePreview(CertificateTemplate Template, CertificateInfo Info, byte[] QrPng)
{
    /// <summary>
    /// The certificate of <paramref name="certification"/> for <paramref name="user"/>: the course
    /// that grants it gives the title and hours; with none, the certification's name and 0 hours.
    /// </summary>
    public static CertificatePreview For(ICertificateService certificates, ICourseService courses, User user,
        Certification certification, CertificateTemplate template)
    {
        var course = courses.GetAllCourses().FirstOrDefault(c => c.GrantsCertification == certification.Name);
        var info = certificates.BuildInfo(certification, user.FullName, course?.Title ?? certification.Name,
            (course?.EstimatedMinutes ?? 0) / 60.0);
        return new CertificatePreview(template, info, certificates.RenderQrPng(certification.CertificateId));
    }
}

/// <summary>The certificate of the certification the navigation names, shown with the active template and exported to PDF.</summary>
public partial class CertificateViewModel : ObservableObject
{
    private readonly INavigationService _nav;
    private readonly ICertificateService _certificates;

    public CertificateViewModel(INavigationService nav, ICertificateService certificates, ICertificateTemplateService templates,
        ICertificationService certifications, ICourseService courses, IUserService users)
    {
        _nav = nav;
        _certificates = certificates;
        var user = users.GetCurrentUser();
        // Opened from the menu with nothing pending, it shows the user's first certification.
        Certification = nav.PendingCertification
                        ?? certifications.GetCertifications(user.Id).FirstOrDefault()
                        ?? new Certification { Name = "Certification" };
        Preview = CertificatePreview.For(certificates, courses, user, Certification, templates.Active ?? new CertificateTemplate());
    }

    public Certification Certification { get; }
    public CertificatePreview Preview { get; }

    /// <summary>Writes the certificate as a PDF in the template's layout.</summary>
    public void ExportTo(string path) => _certificates.ExportPdf(Preview.Info, Preview.Template, path);

    [RelayCommand]
    private void ExportPdf() =>
        ExportFile.SaveAndOpen("PDF document (*.pdf)|*.pdf", $"Certificate_{Certification.CertificateId}.pdf", ExportTo);

    [RelayCommand]
    private void Back() => _nav.OpenCertifications();
}
