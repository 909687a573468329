/*
 * Backs a form that creates or edits one member record. The constructor looks up the member named
 * by the navigation service's pending id, or starts a new one, and Load copies its values into
 * observable, validated properties. The document, photo and QR helpers are built only for an
 * existing member, because each needs its id. Save normalizes the phone numbers, validates every
 * property and builds a fresh Member from the trimmed values plus the hidden state kept from Load,
 * then returns to the member list. The badge export commands pass the stored id to the badge
 * service and open the written file.
 */
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Win32;
using SARTraining.App.Services;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.App.ViewModels;

public partial class MemberEditorViewModel : ObservableValidator
{
    private readonly IMemberService _members;
    private readonly IAttachmentService _attachments;
    private readonly IPhotoService _photos;
    private readonly IBadgeService _badges;
    private readonly INavigationService _nav;
    /// <summary>
    /// These hold values the form never shows; Save copies them back so that saving does not reset
    /// the member's id, linked account or archive flag.
    /// </summary>
    private Guid _id;
    private Guid? _accountId;
    private bool _isArchived;

    public MemberEditorViewModel(IMemberService members, IAttachmentService attachments, IPhotoService photos, IBadgeService badges, INavigationService nav)
    {
        _members = members;
        _attachments = attachments;
        _photos = photos;
        _badges = badges;
        _nav = nav;
        Statuses = new ObservableCollection<MemberStatus>(Enum.GetValues<MemberStatus>());
        Availabilities = new ObservableCollection<AvailabilityStatus>(Enum.GetValues<AvailabilityStatus>());
        // With no pending id, or when the lookup gives null, a new member is created and the form
        // runs in new mode.
        var existing = nav.PendingMemberId is { } id ? members.GetMember(id) : null;
        Load(existing ?? members.CreateNew(), isNew: existing is null);
    }

    public ObservableCollection<MemberStatus> Statuses { get; }
    public ObservableCollection<AvailabilityStatus> Availabilities { get; }
    public ObservableCollection<MemberQualification> Qualifications { get; } = new();
    /// <summary>
    /// The leading empty entry lets the state be left blank.
    /// </summary>
    public ObservableCollection<string> States { get; } = new(new[] { "" }.Concat(ContactFormat.UsStates));

    // Shared document area; present only when editing an existing member (it needs an id).
    public AttachmentsViewModel? Documents { get; private set; }

    // The card photo; present only when editing an existing member.
    public PhotoViewModel? Photo { get; private set; }

    // The payload a member's badge QR encodes so scanning it opens the member.
    public string? QrPayload { get; private set; }

    /// <summary>
    /// These are the categories offered for files attached to a member.
    /// </summary>
    private static readonly string[] MemberDocumentCategories =
        { "Application", "Waiver / Release", "ID / License", "Medical form", "Background check", "Certificate", "Agreement", "Other" };

    [ObservableProperty, NotifyDataErrorInfo, Required(ErrorMessage = "First name is required.")]
    [NotifyPropertyChangedFor(nameof(Title))]
    private string _firstName = string.Empty;

    [ObservableProperty, NotifyDataErrorInfo, Required(ErrorMessage = "Last name is required.")]
    [NotifyPropertyChangedFor(nameof(Title))]
    private string _lastName = string.Empty;

    // Optional, but if something is entered it must be a full 10-digit phone number.
    [ObservableProperty, NotifyDataErrorInfo, PhoneNumber]
    private string _phone = string.Empty;

    // Optional, but if something is entered it must look like an email address.
    [ObservableProperty, NotifyDataErrorInfo, OptionalEmail]
    private string _email = string.Empty;

    [ObservableProperty] private string _address = string.Empty;
    [ObservableProperty] private string _address2 = string.Empty;
    [ObservableProperty] private string _city = string.Empty;
    [ObservableProperty] private string _state = string.Empty;

    // Optional, but if something is entered it must be a 5-digit ZIP or ZIP+4.
    [ObservableProperty, NotifyDataErrorInfo, PostalCode]
    private string _postalCode = string.Empty;

    [ObservableProperty] private string _emergencyContactName = string.Empty;

    // Optional, but if something is entered it must be a full 10-digit phone number.
    [ObservableProperty, NotifyDataErrorInfo, PhoneNumber]
    private string _emergencyContactPhone = string.Empty;
    [ObservableProperty] private DateTime _joinDate = DateTime.Today;
    [ObservableProperty] private MemberStatus _status;
    [ObservableProperty] private AvailabilityStatus _availability;
    [ObservableProperty] private string _positions = string.Empty;
    [ObservableProperty] private bool _isNew;

    /// <summary>
    /// A new record always shows "New Member". Otherwise the trimmed full name is used: "Ana" and
    /// "" give "Ana", and two empty names give "Edit Member". The attributes on both name fields
    /// re-raise this property when either name changes.
    /// </summary>
    public string Title => IsNew ? "New Member" : $"{FirstName} {LastName}".Trim() is { Length: > 0 } name ? name : "Edit Member";

    private void Load(Member m, bool isNew)
    {
        IsNew = isNew;
        _id = m.Id;
        _accountId = m.AccountId;
        _isArchived = m.IsArchived;
        // All three helpers are keyed to this member's id. They are plain properties, not
        // generated ones, so their change notifications are raised by hand just below.
        Documents = isNew ? null : new AttachmentsViewModel(_attachments, "Member", m.Id, MemberDocumentCategories);
        QrPayload = isNew ? null : DeepLink.Build("member", m.Id);
        Photo = isNew ? null : new PhotoViewModel(_photos, "Member", m.Id);
        OnPropertyChanged(nameof(Documents));
        OnPropertyChanged(nameof(QrPayload));
        OnPropertyChanged(nameof(Photo));
        FirstName = m.FirstName;
        LastName = m.LastName;
        Phone = m.Phone;
        Email = m.Email;
        Address = m.Address;
        Address2 = m.Address2;
        City = m.City;
        State = m.State;
        PostalCode = m.PostalCode;
        EmergencyContactName = m.EmergencyContactName;
        EmergencyContactPhone = m.EmergencyContactPhone;
        JoinDate = m.JoinDate;
        Status = m.Status;
        Availability = m.Availability;
        Positions = m.Positions;
        Qualifications.Clear();
        // The list is cleared first so that a reload does not append to it. Qualifications are
        // shown sorted by name.
        foreach (var q in m.Qualifications.OrderBy(q => q.Name)) Qualifications.Add(q);
        if (!isNew) ValidateAllProperties(); // highlight problems on existing records, not a blank new form
    }

    /// <summary>
    /// Each new row gets a placeholder name and today's issue date for the user to edit.
    /// </summary>
    [RelayCommand]
    private void AddQualification() =>
        Qualifications.Add(new MemberQualification { Name = "New qualification", IssuedOn = DateTime.Today });

    [RelayCommand]
    private void RemoveQualification(MemberQualification? qual)
    {
        // A null argument from the command binding is ignored.
        if (qual != null) Qualifications.Remove(qual);
    }

    [RelayCommand]
    private void ExportBadgePdf() => ExportBadge("PDF card|*.pdf", "pdf", p => _badges.ExportPdf(_id, p));

    [RelayCommand]
    private void ExportBadgeImage() => ExportBadge("Image (PNG or JPG)|*.png;*.jpg|PNG|*.png|JPG|*.jpg", "png", p => _badges.ExportImage(_id, p));

    /// <summary>
    /// The write callback receives the chosen path; the extension only shapes the suggested file
    /// name. The badge itself comes from the service by _id, and the form's names only name the
    /// file.
    /// </summary>
    private void ExportBadge(string filter, string extension, Action<string> write)
    {
        // Badge the member as they are now; fall back to a neutral name for a brand-new record.
        var who = (FirstName + LastName).Trim();
        // The names are joined without a space, so "Ana" and "Lee" suggest "badge-AnaLee.pdf".
        if (who.Length == 0) who = "member";

        var dialog = new SaveFileDialog
        {
            Title = "Export ID badge",
            Filter = filter,
            FileName = $"badge-{who}.{extension}",
            InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
        };
        // ShowDialog returns a nullable bool, so a cancelled or closed dialog writes nothing.
        if (dialog.ShowDialog() != true) return;

        try
        {
            // The file is opened only after it was written. A failure in either step is reported.
            write(dialog.FileName);
            // Shell execution opens the file in whatever program is registered for its extension.
            Process.Start(new ProcessStartInfo(dialog.FileName) { UseShellExecute = true });
        }
        catch (Exception ex) { ShowMessage(ex.Message, "Export ID badge", warning: true); }
    }

    [RelayCommand]
    private void Save()
    {
        // Phones are normalized before validation, so the PhoneNumber checks see the normalized
        // text. Assigning through the properties also shows that text in the form.
        Phone = ContactFormat.NormalizePhone(Phone);
        EmergencyContactPhone = ContactFormat.NormalizePhone(EmergencyContactPhone);

        ValidateAllProperties();
        // HasErrors reflects every property validated by the call above, so one bad field blocks
        // the whole save.
        if (HasErrors)
        {
            ShowMessage("Please fix the highlighted fields before saving.", "Check the form", warning: true);
            return;
        }
        // A new Member is built rather than the loaded one being changed. The text fields are
        // trimmed, and Qualifications.ToList() takes a snapshot of the list as it is now.
        var m = new Member
        {
            Id = _id,
            FirstName = FirstName.Trim(),
            LastName = LastName.Trim(),
            Phone = Phone.Trim(),
            Email = Email.Trim(),
            Address = Address.Trim(),
            Address2 = Address2.Trim(),
            City = City.Trim(),
            State = State.Trim(),
            PostalCode = PostalCode.Trim(),
            EmergencyContactName = EmergencyContactName.Trim(),
            EmergencyContactPhone = EmergencyContactPhone.Trim(),
            JoinDate = JoinDate,
            Status = Status,
            Availability = Availability,
            Positions = Positions.Trim(),
            AccountId = _accountId,
            IsArchived = _isArchived,
            Qualifications = Qualifications.ToList(),
        };
        // Only an InvalidOperationException is caught, and it is reported as the roster limit with
        // an information icon. The form stays open with its edits, and any other exception
        // propagates.
        try
        {
            _members.Save(m);
        }
        catch (InvalidOperationException ex)
        {
            ShowMessage(ex.Message, "Roster limit reached", warning: false);
            return;
        }
        // Navigation happens only after a successful save.
        _nav.OpenMembers();
    }

    /// <summary>
    /// Shown from its own method so that Save touches no WPF type and runs where WPF is absent
    /// (tests) whenever it has nothing to report.
    /// </summary>
    private static void ShowMessage(string text, string caption, bool warning) =>
        System.Windows.MessageBox.Show(text, caption, System.Windows.MessageBoxButton.OK,
            warning ? System.Windows.MessageBoxImage.Warning : System.Windows.MessageBoxImage.Information);

    /// <summary>
    /// Leaves without saving, so every edit made since Load is discarded.
    /// </summary>
    [RelayCommand]
    private void Cancel() => _nav.OpenMembers();
}
