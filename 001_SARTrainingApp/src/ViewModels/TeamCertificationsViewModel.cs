using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.App.ViewModels;

/// <summary>
/// The agency's own credentials (owner <see cref="CredentialService.TeamOwnerType"/>, id
/// Guid.Empty) edited through the shared credentials panel, their expiry state, and the team's
/// documents.
/// </summary>
public partial class TeamCertificationsViewModel : ObservableObject
{
    private readonly ICredentialService _credentials;

    public TeamCertificationsViewModel(ICredentialService credentials, IAttachmentService attachments)
    {
        _credentials = credentials;
        Credentials = new CredentialsViewModel(credentials, CredentialService.TeamOwnerType, Guid.Empty);
        Documents = new AttachmentsViewModel(attachments, CredentialService.TeamOwnerType, Guid.Empty);
        // Save reloads the list and Remove deletes before it removes the row, so every change of
        // the list is a moment to read the stored expiry state again.
        Credentials.Items.CollectionChanged += (_, _) => RefreshExpiry();
        RefreshExpiry();
    }

    public CredentialsViewModel Credentials { get; }
    public AttachmentsViewModel Documents { get; }

    /// <summary>Saved team credentials that have expired or expire within 30 days, soonest first.</summary>
    public ObservableCollection<Credential> NeedingAttention { get; } = new();

    [ObservableProperty] private int _expiredCount;
    [ObservableProperty] private int _expiringSoonCount;

    private void RefreshExpiry()
    {
        var team = _credentials.GetAllWithExpiry()
            .Where(c => c.OwnerType == CredentialService.TeamOwnerType && c.Status != CertificationStatus.Active)
            .OrderBy(c => c.ExpiresOn)
            .ToList();
        ExpiredCount = team.Count(c => c.Status == CertificationStatus.Expired);
        ExpiringSoonCount = team.Count - ExpiredCount;
        NeedingAttention.Clear();
        foreach (var c in team) NeedingAttention.Add(c);
    }
}
