/*
 * Loads one member's medical record into bindable properties, lets the user edit them and the exam
 * list, and writes the result back through the medical service. The constructor picks the member
 * and calls Load, which copies the record's fields into the observable properties, rebuilds Exams
 * and creates a Documents view model tied to that member's id. Save normalizes the phone,
 * revalidates, and only when no errors remain builds a new trimmed MedicalRecord and returns to
 * the Medical screen. Cancel returns to the same screen without saving.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SARTraining.App.Services;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.App.ViewModels;

/// <summary>Edits a member's medical record directly (no dialog): demographics/insurance,
/// physician, current conditions/medications/allergies, and the exam-history grid. Save
/// returns to the Medical screen.</summary>
public partial class MedicalEditorViewModel : ObservableValidator
{
    private readonly IMedicalService _medical;
    private readonly IAttachmentService _attachments;
    private readonly INavigationService _nav;
    /// <summary>
    /// Set only by Load. Save writes it into the new record, and Documents is keyed to it.
    /// </summary>
    private Guid _memberId;

    public MedicalEditorViewModel(IMedicalService medical, IMemberService members,
        IAttachmentService attachments, INavigationService nav)
    {
        _medical = medical;
        _attachments = attachments;
        _nav = nav;
        BloodTypes = new ObservableCollection<BloodType>(Enum.GetValues<BloodType>());
        ExamTypes = new ObservableCollection<string>(medical.KnownExamTypes());

        // A pending id from navigation wins. Without one, the first member returned by the member
        // service is used, and with no members the id falls back to Guid.Empty.
        var id = nav.PendingMedicalMemberId ?? members.GetMembers().FirstOrDefault()?.Id ?? Guid.Empty;
        Load(medical.GetRecord(id));
    }

    public ObservableCollection<BloodType> BloodTypes { get; }
    public ObservableCollection<string> ExamTypes { get; }
    public ObservableCollection<MedicalExam> Exams { get; } = new();
    /// <summary>
    /// Computed, so it raises no change on its own: empty or whitespace MemberName gives "Medical
    /// record", and any other name gives the name followed by " — medical".
    /// </summary>
    public string Title => string.IsNullOrWhiteSpace(MemberName) ? "Medical record" : $"{MemberName} — medical";

    /// <summary>The member's scanned medical paperwork.</summary>
    public AttachmentsViewModel Documents { get; private set; } = null!;

    [ObservableProperty] private string _memberName = string.Empty;
    [ObservableProperty] private BloodType _bloodType;
    [ObservableProperty] private string _allergies = string.Empty;
    [ObservableProperty] private string _currentMedications = string.Empty;
    [ObservableProperty] private string _conditions = string.Empty;
    [ObservableProperty] private string _dietaryRestrictions = string.Empty;
    [ObservableProperty] private string _physicianName = string.Empty;
    /// <summary>
    /// NotifyDataErrorInfo makes the generated setter validate against PhoneNumber, so an invalid
    /// value sets HasErrors and is flagged in the view.
    /// </summary>
    [ObservableProperty]
    [NotifyDataErrorInfo]
    [PhoneNumber]
    private string _physicianPhone = string.Empty;
    [ObservableProperty] private string _insuranceProvider = string.Empty;
    [ObservableProperty] private string _insurancePolicyNumber = string.Empty;
    [ObservableProperty] private string _emergencyNotes = string.Empty;

    /// <summary>
    /// Needed because Title has no setter and would otherwise never tell bindings it changed.
    /// </summary>
    partial void OnMemberNameChanged(string value) => OnPropertyChanged(nameof(Title));

    private void Load(MedicalRecord r)
    {
        _memberId = r.MemberId;
        MemberName = r.MemberName ?? string.Empty;
        BloodType = r.BloodType;
        Allergies = r.Allergies;
        CurrentMedications = r.CurrentMedications;
        Conditions = r.Conditions;
        DietaryRestrictions = r.DietaryRestrictions;
        PhysicianName = r.PhysicianName;
        PhysicianPhone = r.PhysicianPhone;
        InsuranceProvider = r.InsuranceProvider;
        InsurancePolicyNumber = r.InsurancePolicyNumber;
        EmergencyNotes = r.EmergencyNotes;

        Exams.Clear();
        // Newest exam first. AddExam inserts at index 0 so a new row appears at the top of this
        // order.
        foreach (var exam in r.Exams.OrderByDescending(e => e.Date)) Exams.Add(exam);
        Documents = new AttachmentsViewModel(_attachments, "Medical", _memberId, null);
        // Documents has a plain private setter that raises nothing, so the new instance reaches
        // bindings only through this call.
        OnPropertyChanged(nameof(Documents));
        OnPropertyChanged(nameof(Title));
        // Validates the loaded values at once, so a stored phone that fails PhoneNumber is flagged
        // before the user edits anything.
        ValidateAllProperties();
    }

    [RelayCommand]
    private void AddExam()
    {
        Exams.Insert(0, new MedicalExam { Date = DateTime.Today, Type = "Physical Exam" });
    }

    [RelayCommand]
    private void RemoveExam(MedicalExam? exam)
    {
        // A null parameter, such as from a grid with no selected row, is ignored.
        if (exam is not null) Exams.Remove(exam);
    }

    [RelayCommand]
    private void Save()
    {
        // The normalized value goes back through the generated setter, so the form shows the value
        // that will be stored.
        PhysicianPhone = ContactFormat.NormalizePhone(PhysicianPhone);
        ValidateAllProperties();
        // On any error nothing is saved and the editor stays open.
        if (HasErrors)
        {
            ShowFixFieldsWarning();
            return;
        }

        var record = new MedicalRecord
        {
            MemberId = _memberId,
            BloodType = BloodType,
            Allergies = Allergies.Trim(),
            CurrentMedications = CurrentMedications.Trim(),
            Conditions = Conditions.Trim(),
            DietaryRestrictions = DietaryRestrictions.Trim(),
            PhysicianName = PhysicianName.Trim(),
            PhysicianPhone = PhysicianPhone.Trim(),
            InsuranceProvider = InsuranceProvider.Trim(),
            InsurancePolicyNumber = InsurancePolicyNumber.Trim(),
            EmergencyNotes = EmergencyNotes.Trim(),
            Exams = Exams.ToList(),
        };

        _medical.Save(record);
        // Navigation happens only after Save returns, so an exception from the service leaves the
        // user on the editor.
        _nav.OpenMedical();
    }

    /// <summary>
    /// Shown from its own method so that Save touches no WPF type and runs where WPF is absent
    /// (tests) whenever the form is valid.
    /// </summary>
    private static void ShowFixFieldsWarning() =>
        System.Windows.MessageBox.Show("Please fix the highlighted fields before saving.", "Check the form", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);

    /// <summary>
    /// Edits stay in this view model and are never written to the service.
    /// </summary>
    [RelayCommand]
    private void Cancel() => _nav.OpenMedical();
}
