/*
 * Loads the current user's certifications once and counts them by status for the summary figures.
 * Choosing one hands it to the navigation service, which opens its certificate.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SARTraining.App.Services;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.App.ViewModels;

/// <summary>The signed-in learner's certifications with their status; one opens as its certificate.</summary>
public partial class CertificationsViewModel : ObservableObject
{
    private readonly INavigationService _nav;

    public CertificationsViewModel(ICertificationService certifications, IUserService users, INavigationService nav)
    {
        _nav = nav;
        Certifications = new ObservableCollection<Certification>(
            certifications.GetCertifications(users.GetCurrentUser().Id));
        // The three counts are fixed at construction; a status other than these three is counted
        // in none of them.
        ActiveCount = Certifications.Count(c => c.Status == CertificationStatus.Active);
        ExpiringCount = Certifications.Count(c => c.Status == CertificationStatus.ExpiringSoon);
        ExpiredCount = Certifications.Count(c => c.Status == CertificationStatus.Expired);
    }

    public ObservableCollection<Certification> Certifications { get; }
    public int ActiveCount { get; }
    public int ExpiringCount { get; }
    public int ExpiredCount { get; }
    public bool HasNone => Certifications.Count == 0;

    [RelayCommand]
    private void OpenCertificate(Certification? certification)
    {
        // A null parameter, which a command can receive when nothing is bound, is ignored.
        if (certification is not null) _nav.OpenCertificate(certification);
    }
}
