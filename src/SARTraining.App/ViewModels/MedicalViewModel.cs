/*
 * Drives the medical records screen: the constructor turns the current account's role into access
 * flags, and RefreshState reads the encryption configured and unlocked flags from the medical
 * service. It then raises the visibility properties and either rebuilds the roster or clears it.
 * The setup, unlock, lock, passphrase and recovery key commands call the medical service and then
 * refresh or re-raise state, so the Show* properties choose which panel the view presents. Reload
 * joins every member with their record into _all, and ApplyFilter copies the rows matching the
 * search into Rows.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SARTraining.App.Services;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.App.ViewModels;

/// <summary>
/// Medical records manager: the list of members and their file status, plus
/// the encrypted record editor.
/// </summary>
public partial class MedicalViewModel : ObservableObject
{
    private readonly IMedicalService _medical;
    private readonly IMemberService _members;
    private readonly INavigationService _nav;
    /// <summary>
    /// Unfiltered roster built by Reload; Rows only ever holds a filtered copy of it, so searching
    /// never goes back to the services.
    /// </summary>
    private List<MedicalRosterRow> _all = new();

    public ObservableCollection<MedicalRosterRow> Rows { get; } = new();

    [ObservableProperty] private string _searchText = string.Empty;

    // Summary counts for the dashboard-style header.
    [ObservableProperty] private int _recordsOnFile;
    [ObservableProperty] private int _examsDueCount;
    [ObservableProperty] private int _fitTestsDueCount;
    [ObservableProperty] private int _flaggedCount;

    // Access & encryption state.
    [ObservableProperty] private bool _canAccess;   // role allows PHI at all
    [ObservableProperty] private bool _isAdmin;     // only an Admin can change the passphrase
    [ObservableProperty] private bool _isConfigured;
    [ObservableProperty] private bool _isUnlocked;

    // Setup / unlock inputs.
    [ObservableProperty] private string _setupPassphrase = string.Empty;
    [ObservableProperty] private string _setupConfirm = string.Empty;
    [ObservableProperty] private string _unlockPassphrase = string.Empty;
    [ObservableProperty] private string _unlockRecoveryKey = string.Empty;
    [ObservableProperty] private bool _useRecoveryKey;

    // Changing the passphrase or rotating the recovery key.
    [ObservableProperty] private string _newPassphrase = string.Empty;
    [ObservableProperty] private string _newPassphraseConfirm = string.Empty;

    [ObservableProperty] private string _phiError = string.Empty;
    [ObservableProperty] private string _phiStatus = string.Empty;
    [ObservableProperty] private string _recoveryKeyToShow = string.Empty;

    /// <summary>
    /// While a recovery key is pending, ShowSetup, ShowUnlock and ShowRoster are all false, so the
    /// key has to be dismissed before those panels come back.
    /// </summary>
    public bool ShowRecoveryKey => RecoveryKeyToShow.Length > 0;
    public bool ShowRestricted => !CanAccess;
    public bool ShowSetup => CanAccess && IsAdmin && !IsConfigured && !ShowRecoveryKey;
    public bool ShowSetupBlocked => CanAccess && !IsAdmin && !IsConfigured;
    public bool ShowUnlock => CanAccess && IsConfigured && !IsUnlocked && !ShowRecoveryKey;
    /// <summary>
    /// The roster shows when unlocked or before encryption is configured at all; a locked,
    /// configured store shows the unlock panel instead.
    /// </summary>
    public bool ShowRoster => CanAccess && (IsUnlocked || !IsConfigured) && !ShowRecoveryKey;
    public bool ShowLockButton => CanAccess && IsConfigured && IsUnlocked;
    public bool ShowManage => CanAccess && IsAdmin && IsConfigured && IsUnlocked;
    public bool HasNoResults => Rows.Count == 0;

    public MedicalViewModel(IMedicalService medical, IMemberService members,
        IAccountService accounts, INavigationService nav)
    {
        _medical = medical;
        _members = members;
        _nav = nav;

        // With no current account the role is null, so both CanAccess and IsAdmin end up false.
        var role = accounts.CurrentAccount?.Role;
        CanAccess = role is { } r && PhiRoles.Contains(r);
        IsAdmin = role == UserRole.Administrator;

        // Runs last so the panels and roster match the service's encryption state from the first
        // render.
        RefreshState();
    }

    // Medical records are PHI. Who may even reach them at all is governed by
    // role; the shared CMS passphrase alone is not enough, since
    // that's one password anyone handling member files tends to share. The
    // per-record encryption stays on top of this gate.
    private static readonly UserRole[] PhiRoles =
        { UserRole.Administrator, UserRole.Coordinator };

    /// <summary>
    /// The Show* properties are computed, and the generated notifications for CanAccess,
    /// IsConfigured and the others don't cover them, so they are raised here by name after each
    /// state change.
    /// </summary>
    private void RaiseVisibility()
    {
        foreach (var p in new[] { nameof(ShowRecoveryKey), nameof(ShowRestricted), nameof(ShowSetup),
                                  nameof(ShowSetupBlocked), nameof(ShowUnlock), nameof(ShowRoster), nameof(ShowLockButton),
                                  nameof(ShowManage) })
            OnPropertyChanged(p);
    }

    /// <summary>
    /// A key appearing or clearing flips several panels at once, hence the full re-raise.
    /// </summary>
    partial void OnRecoveryKeyToShowChanged(string value) => RaiseVisibility();

    private void RefreshState()
    {
        // State is re-read from the service each time rather than tracked locally, so it follows
        // whatever the service reports after a command.
        IsConfigured = _medical.IsEncryptionConfigured;
        IsUnlocked = _medical.IsUnlocked;
        RaiseVisibility();

        // When the roster is hidden, for example after Lock, the loaded rows and counts are
        // dropped so no record data stays bound to the view.
        if (ShowRoster) Reload(); else ClearRoster();
    }

    private void ClearRoster()
    {
        _all = new();
        Rows.Clear();
        // Chained assignment zeroes all four header counts.
        RecordsOnFile = ExamsDueCount = FitTestsDueCount = FlaggedCount = 0;
        OnPropertyChanged(nameof(HasNoResults));
    }

    [RelayCommand]
    private void SetupEncryption()
    {
        PhiError = string.Empty;
        // Repeats the admin check behind ShowSetup, so the command does nothing for other roles
        // even if invoked directly.
        if (!IsAdmin) return; // only an Admin can set up the key
        if (SetupPassphrase.Length < 8)
        {
            PhiError = "Use a passphrase of at least 8 characters.";
            return;
        }
        if (SetupPassphrase != SetupConfirm)
        {
            PhiError = "Passphrases don't match.";
            return;
        }
        // The service returns the recovery key string; assigning it hides setup and shows the key
        // panel through OnRecoveryKeyToShowChanged.
        RecoveryKeyToShow = _medical.SetupEncryption(SetupPassphrase);
        SetupPassphrase = SetupConfirm = string.Empty;
        RefreshState();
    }

    [RelayCommand]
    private void Unlock()
    {
        PhiError = string.Empty;
        // UseRecoveryKey picks which input is checked; the other field is ignored.
        bool ok = UseRecoveryKey
            ? _medical.UnlockWithRecoveryKey(UnlockRecoveryKey)
            : _medical.Unlock(UnlockPassphrase);

        if (!ok)
        {
            PhiError = UseRecoveryKey ? "Incorrect recovery key." : "Incorrect passphrase.";
            return;
        }
        // Inputs are cleared only on success; after a failure they stay as typed.
        UnlockPassphrase = UnlockRecoveryKey = string.Empty;
        RefreshState();
    }

    [RelayCommand]
    private void Lock()
    {
        _medical.Lock();
        PhiStatus = string.Empty;
        RefreshState();
    }

    [RelayCommand]
    private void ChangePassphrase()
    {
        PhiError = PhiStatus = string.Empty;
        // These guards return silently with no error text, unlike the validation below.
        if (!IsAdmin || !IsUnlocked) return;
        if (NewPassphrase.Length < 8)
        {
            PhiError = "Use a passphrase of at least 8 characters.";
            return;
        }
        if (NewPassphrase != NewPassphraseConfirm)
        {
            PhiError = "Passphrases don't match.";
            return;
        }
        _medical.ChangePassphrase(NewPassphrase);
        NewPassphrase = NewPassphraseConfirm = string.Empty;
        // Only the status text changes here; state isn't refreshed.
        PhiStatus = "Passphrase changed.";
    }

    [RelayCommand]
    private void RotateRecoveryKey()
    {
        if (!IsAdmin || !IsUnlocked) return;
        PhiError = PhiStatus = string.Empty;
        // The new key replaces any key already shown and hides the roster and manage panels until
        // it is dismissed.
        RecoveryKeyToShow = _medical.RotateRecoveryKey();
        RaiseVisibility();
    }

    [RelayCommand]
    private void CopyRecoveryKey()
    {
        // The clipboard is only touched when a key is pending.
        if (RecoveryKeyToShow.Length > 0)
            System.Windows.Clipboard.SetText(RecoveryKeyToShow);
    }

    [RelayCommand]
    private void DismissRecoveryKey()
    {
        // Clearing the key makes the roster visible again, and RefreshState then loads it.
        RecoveryKeyToShow = string.Empty;
        RefreshState();
    }

    private void Reload()
    {
        // ToDictionary keys records by MemberId, so two records for one member would throw
        // ArgumentException here.
        var records = _medical.GetRecords().ToDictionary(r => r.MemberId);

        // Every member gets a row, with or without a record; members without one show "—" and
        // NotEarned statuses.
        _all = _members.GetMembers().Select(m =>
        {
            records.TryGetValue(m.Id, out var rec);
            var physical = rec?.LatestExam("Physical");
            var fit = rec?.LatestExam("Fit");
            // Lists only the non-blank fields, e.g. allergies and medications filled gives
            // "Allergies · Medications"; no record gives an empty string.
            var flagText = rec == null ? string.Empty : string.Join(" · ", new[]
            {
                string.IsNullOrWhiteSpace(rec.Allergies) ? null : "Allergies",
                string.IsNullOrWhiteSpace(rec.Conditions) ? null : "Conditions",
                string.IsNullOrWhiteSpace(rec.CurrentMedications) ? null : "Medications"
            }.Where(s => s != null));

            return new MedicalRosterRow
            {
                MemberId = m.Id,
                Name = m.FullName,
                Initials = m.Initials,
                HasRecord = rec != null && rec.HasContent,
                BloodTypeLabel = rec?.BloodTypeLabel ?? "—",
                PhysicalStatus = physical?.Status ?? CertificationStatus.NotEarned,
                PhysicalLabel = StatusLabel(physical),
                FitTestStatus = fit?.Status ?? CertificationStatus.NotEarned,
                FitTestLabel = StatusLabel(fit),
                HasFlags = rec?.HasFlags ?? false,
                FlagsSummary = flagText
            };
        }).ToList();

        RecordsOnFile = _all.Count(r => r.HasRecord);

        var due = _medical.ExamsDue();
        ExamsDueCount = due.Count;
        // Counts due items whose exam type contains "Fit" in any case, so fit tests are also in
        // ExamsDueCount: 3 due with one "Fit Test" gives 3 and 1.
        FitTestsDueCount = due.Count(d => d.Exam.Type.Contains("Fit", StringComparison.OrdinalIgnoreCase));
        FlaggedCount = _all.Count(r => r.HasFlags);

        ApplyFilter();
    }

    /// <summary>
    /// Any status other than the three listed, such as NotEarned, shows as "None", the same as
    /// having no exam.
    /// </summary>
    private static string StatusLabel(MedicalExam? exam) => exam == null ? "None" : exam.Status switch
    {
        CertificationStatus.Active => "Current",
        CertificationStatus.ExpiringSoon => "Due soon",
        CertificationStatus.Expired => "Expired",
        _ => "None"
    };

    private void ApplyFilter()
    {
        IEnumerable<MedicalRosterRow> list = _all;
        // A blank or whitespace-only search shows every row.
        if (!string.IsNullOrWhiteSpace(SearchText))
        {
            var term = SearchText.Trim();
            // Case-insensitive substring on the name after trimming, so "  ann " matches "Joanna".
            list = list.Where(r => r.Name.Contains(term, StringComparison.OrdinalIgnoreCase));
        }

        Rows.Clear();
        foreach (var r in list) Rows.Add(r);
        // HasNoResults reads Rows.Count, so it has to be raised by hand after the collection
        // changes.
        OnPropertyChanged(nameof(HasNoResults));
    }

    /// <summary>
    /// Each edit to the search refilters _all without reloading from the services.
    /// </summary>
    partial void OnSearchTextChanged(string value) => ApplyFilter();

    [RelayCommand]
    private void OpenRecord(MedicalRosterRow? row)
    {
        // A null row, such as when the command runs without a parameter, is ignored.
        if (row != null) _nav.OpenMedicalEditor(row.MemberId);
    }
}
