/*
 * Backs the Members page by loading the roster once into a private list, computing the stat tiles
 * from it, and projecting a filtered view into the bound Members collection. Reload fetches
 * members, attaches photo thumbnails and then calls ApplyFilter. Each change to the search text or
 * to a filter selection re-runs ApplyFilter over the cached list without calling the service
 * again. Archiving goes through the service and then reloads, and badge printing exports whatever
 * the filtered list currently shows.
 */
using System.Collections.ObjectModel;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SARTraining.Core.Models;
using SARTraining.Core.Services;
using SARTraining.App.Services;

namespace SARTraining.App.ViewModels;

/// <summary>
/// The Members page: stats row, search + status / availability / qualification
/// filters, and the roster table, with archive / print-badge row actions.
/// </summary>
public partial class MembersViewModel : ObservableObject
{
    private readonly IMemberService _members;
    private readonly IPhotoService _photos;
    private readonly IBadgeService _badges;
    private readonly INavigationService _nav;

    public ObservableCollection<Member> Members { get; } = new();
    public ObservableCollection<string> StatusFilters { get; }
    public ObservableCollection<string> AvailabilityFilters { get; }
    public ObservableCollection<string> QualificationFilters { get; }

    /// <summary>
    /// Unfiltered roster from the last Reload. ApplyFilter always starts from this list, so Members
    /// is only a view of it.
    /// </summary>
    private List<Member> _all = new();

    [ObservableProperty]
    private string _searchText = string.Empty;

    [ObservableProperty]
    private string _selectedStatus;

    [ObservableProperty]
    private string _selectedAvailability;

    [ObservableProperty]
    private string _selectedQualification;

    // Stat tiles.
    [ObservableProperty]
    private int _totalCount;

    [ObservableProperty]
    private int _availableCount;

    [ObservableProperty]
    private int _expiringQualCount;

    [ObservableProperty]
    private int _expiredQualCount;

    [ObservableProperty]
    private string _rosterUsage = string.Empty;

    /// <summary>
    /// Computed from Members rather than stored, so ApplyFilter raises its change notification by
    /// hand after rebuilding the list.
    /// </summary>
    public bool HasNoResults => Members.Count == 0;

    public MembersViewModel(IMemberService members, IPhotoService photos, IBadgeService badges, INavigationService nav)
    {
        _members = members;
        _photos = photos;
        _badges = badges;
        _nav = nav;

        StatusFilters = new ObservableCollection<string>(
            new[] { "All statuses" }.Concat(Enum.GetNames<MemberStatus>()));
        AvailabilityFilters = new ObservableCollection<string>(
            new[] { "Any availability" }.Concat(Enum.GetNames<AvailabilityStatus>()));
        QualificationFilters = new ObservableCollection<string>(
            new[] { "Any qualification" }.Concat(_members.KnownQualifications()));
        // Assigning the backing fields rather than the generated properties keeps the On...Changed
        // hooks from firing before Reload has filled _all. Index 0 is the catch-all entry that
        // ApplyFilter reads as no filter.
        _selectedStatus = StatusFilters[0];
        _selectedAvailability = AvailabilityFilters[0];
        _selectedQualification = QualificationFilters[0];

        Reload();
    }

    partial void OnSearchTextChanged(string value) => ApplyFilter();

    partial void OnSelectedStatusChanged(string value) => ApplyFilter();

    partial void OnSelectedAvailabilityChanged(string value) => ApplyFilter();

    partial void OnSelectedQualificationChanged(string value) => ApplyFilter();

    private void Reload()
    {
        _all = _members.GetMembers().ToList();
        // Thumbnails come back in one call, keyed by member Id. A member with no entry gets null,
        // which also clears any thumbnail left on the record from an earlier load.
        var thumbs = _photos.GetThumbnails("Member");
        foreach (var m in _all)
            m.PhotoThumbnail = thumbs.TryGetValue(m.Id, out var t) ? t : null;

        TotalCount = _all.Count;
        // Counts only members who are both deployable (Available or OnCall) and on an active footing
        // (Active or Probationary).
        AvailableCount = _all.Count(m =>
            (m.Availability == AvailabilityStatus.Available || m.Availability == AvailabilityStatus.OnCall) &&
            (m.Status == MemberStatus.Active || m.Status == MemberStatus.Probationary));
        // Bulk per-record qualification health — not O(n^2) individual reads.
        ExpiringQualCount = _all.Sum(m => m.ExpiringQualCount);
        ExpiredQualCount = _all.Sum(m => m.ExpiredQualCount);
        // A limit of zero or less shows only the count, e.g. "12 members". A limit of 25 shows "12
        // of 25 members".
        RosterUsage = _members.MaxMembers <= 0
            ? $"{_all.Count} members"
            : $"{_all.Count} of {_members.MaxMembers} members";

        ApplyFilter();
    }

    private void ApplyFilter()
    {
        IEnumerable<Member> q = _all;

        // The search box matches name, position, or e-mail.
        var term = SearchText?.Trim();
        if (!string.IsNullOrWhiteSpace(term))
            q = q.Where(m =>
                m.FullName.Contains(term, StringComparison.OrdinalIgnoreCase) ||
                m.Positions.Contains(term, StringComparison.OrdinalIgnoreCase) ||
                m.Email.Contains(term, StringComparison.OrdinalIgnoreCase));

        // A selection that equals the catch-all entry or doesn't parse as an enum name adds no
        // condition, so it never hides every member.
        if (SelectedStatus != StatusFilters[0] && Enum.TryParse<MemberStatus>(SelectedStatus, out var st))
            q = q.Where(m => m.Status == st);
        if (SelectedAvailability != AvailabilityFilters[0] && Enum.TryParse<AvailabilityStatus>(SelectedAvailability, out var av))
            q = q.Where(m => m.Availability == av);
        // Qualification names have no parse step: any value other than the catch-all is passed to
        // IsQualifiedFor as it stands.
        if (SelectedQualification != QualificationFilters[0])
            q = q.Where(m => m.IsQualifiedFor(SelectedQualification));

        // The collection is cleared and refilled rather than replaced because the property is
        // get-only and bindings hold this instance. The deferred query q is evaluated only by this
        // loop.
        Members.Clear();
        foreach (var m in q)
            Members.Add(m);
        OnPropertyChanged(nameof(HasNoResults));
    }

    [RelayCommand]
    private void AddMember()
    {
        // The roster limit is checked before the editor opens. Passing null to OpenMemberEditor
        // asks for a new member rather than an existing one.
        if (!_members.CanAddMember())
        {
            System.Windows.MessageBox.Show(
                $"You've reached your plan's roster limit of {_members.MaxMembers} members.\n\n" +
                "Archive an inactive member, or upgrade your license to add more.",
                "Roster limit reached", MessageBoxButton.OK, MessageBoxImage.Information);
            return;
        }
        _nav.OpenMemberEditor(null);
    }

    [RelayCommand]
    private void EditMember(Member? member)
    {
        if (member is not null)
            _nav.OpenMemberEditor(member.Id);
    }

    [RelayCommand]
    private void ArchiveMember(Member? member)
    {
        if (member is null) return;
        _members.Archive(member.Id);
        // A full reload, rather than removing one row, keeps the stat tiles and roster usage in
        // step with the archive.
        Reload();
    }

    [RelayCommand]
    private void PrintBadges()
    {
        // Print ID Badges from the Members page: the current
        // filtered roster, one badge per page, saved as a PDF.
        var ids = Members.Select(m => m.Id).ToList();
        // Ids are copied from the filtered list at click time. An empty list returns before any
        // dialog appears.
        if (ids.Count == 0) return;
        var dialog = new Microsoft.Win32.SaveFileDialog
        {
            Title = "Print ID badges",
            Filter = "PDF (one badge per page)|*.pdf",
            FileName = "member-badges.pdf",
            InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
        };
        if (dialog.ShowDialog() != true) return;
        try
        {
            _badges.ExportRosterPdf(ids, dialog.FileName);
            // After a successful export, the PDF opens in the shell's default handler. An
            // exception from either the export or the launch is shown as a warning instead of
            // propagating.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(dialog.FileName) { UseShellExecute = true });
        }
        catch (Exception ex)
        {
            System.Windows.MessageBox.Show(ex.Message, "Print ID badges", MessageBoxButton.OK, MessageBoxImage.Warning);
        }
    }
}
