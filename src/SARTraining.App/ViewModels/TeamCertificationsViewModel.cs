using CommunityToolkit.Mvvm.ComponentModel;
using SARTraining.Core.Services;

namespace SARTraining.App.ViewModels;

/// <summary>
/// The agency's own credentials (owner <see cref="CredentialService.TeamOwnerType"/>, id
/// Guid.Empty) edited through the shared credentials panel, and the team's documents.
/// </summary>
public partial class TeamCertificationsViewModel : ObservableObject
{
    public TeamCertificationsViewModel(ICredentialService credentials, IAttachmentService attachments)
    {
        Credentials = new CredentialsViewModel(credentials, CredentialService.TeamOwnerType, Guid.Empty);
        Documents = new AttachmentsViewModel(attachments, CredentialService.TeamOwnerType, Guid.Empty);
    }

    public CredentialsViewModel Credentials { get; }
    public AttachmentsViewModel Documents { get; }
}
