/*
 * Edits the credentials of one owner, identified by an owner type and id. Adding asks the service
 * for a new credential and puts it at the top of the list. Removing deletes it through the service
 * at once. Save trims and saves only the credentials that have a name. It then replaces the list
 * with what the service returns.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.App.ViewModels;

public partial class CredentialsViewModel : ObservableObject
{
    private readonly ICredentialService _credentials;
    private readonly string _ownerType;
    private readonly Guid _ownerId;

    public ObservableCollection<Credential> Items { get; } = new();

    public CredentialsViewModel(ICredentialService credentials, string ownerType, Guid ownerId)
    {
        _credentials = credentials;
        _ownerType = ownerType;
        _ownerId = ownerId;
        Reload();
    }

    private void Reload()
    {
        Items.Clear();
        foreach (var c in _credentials.GetForOwner(_ownerType, _ownerId)) Items.Add(c);
    }

    [RelayCommand]
    private void AddCredential()
    {
        var c = _credentials.CreateNew(_ownerType, _ownerId);
        // Inserting at index 0 puts the new entry first, ahead of the order the service loads.
        Items.Insert(0, c);
    }

    [RelayCommand]
    private void RemoveCredential(Credential credential)
    {
        if (credential is null) return;
        _credentials.Delete(credential.Id);
        Items.Remove(credential);
    }

    [RelayCommand]
    private void Save()
    {
        // Credentials with a blank or whitespace name are skipped and never passed to `Save`.
        foreach (var c in Items.Where(c => !string.IsNullOrWhiteSpace(c.Name)))
        {
            c.Name = c.Name.Trim();
            c.IssuingBody = c.IssuingBody.Trim();
            _credentials.Save(c);
        }
        // After the reload, the list shows only what `GetForOwner` returns.
        Reload();
    }
}
