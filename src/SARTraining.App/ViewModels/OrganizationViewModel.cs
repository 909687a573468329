/*
 * Edits the organization profile held by the organization service. The constructor copies the
 * stored profile into observable fields and validates them at once, so bad stored values show up
 * when the form opens. Save normalizes the phone and revalidates. On errors it warns and stops;
 * otherwise it writes a trimmed copy back and sets Saved. Edits to LegalName, Dba or Ein clear
 * Saved.
 */
using System.ComponentModel.DataAnnotations;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SARTraining.Core.Models;
using SARTraining.Core.Services;

namespace SARTraining.App.ViewModels;

public partial class OrganizationViewModel : ObservableValidator
{
    private readonly IOrganizationService _org;

    public OrganizationViewModel(IOrganizationService org)
    {
        _org = org;
        // Loading assigns every property, so change handlers run here too; they leave Saved false,
        // which is already its starting value.
        Load(org.Get());
    }

    [ObservableProperty] private string _legalName = string.Empty;
    [ObservableProperty] private string _dba = string.Empty;
    [ObservableProperty] private string _ein = string.Empty;
    [ObservableProperty] private string _taxStatus = string.Empty;
    [ObservableProperty] private DateTime? _determinationDate;
    [ObservableProperty] private string _uei = string.Empty;
    [ObservableProperty] private string _stateOfIncorporation = string.Empty;
    [ObservableProperty] private DateTime? _incorporationDate;
    [ObservableProperty] private string _mailingAddress = string.Empty;
    [ObservableProperty] private string _physicalAddress = string.Empty;
    /// <summary>
    /// NotifyDataErrorInfo makes each assignment rerun the attribute check, so errors update as the
    /// user types rather than only on Save.
    /// </summary>
    [ObservableProperty, PhoneNumber, NotifyDataErrorInfo] private string _phone = string.Empty;
    [ObservableProperty, OptionalEmail, NotifyDataErrorInfo] private string _email = string.Empty;
    [ObservableProperty, WebUrl, NotifyDataErrorInfo] private string _website = string.Empty;
    [ObservableProperty] private string _presidentName = string.Empty;
    [ObservableProperty] private string _treasurerName = string.Empty;
    [ObservableProperty] private string _authorityHavingJurisdiction = string.Empty;
    [ObservableProperty] private string _missionStatement = string.Empty;

    /// <summary>
    /// Becomes true only after the service accepts a save. The change handlers at the end of the
    /// class reset it to false.
    /// </summary>
    [ObservableProperty] private bool _saved;

    private void Load(OrganizationProfile p)
    {
        LegalName = p.LegalName; Dba = p.Dba; Ein = p.Ein; TaxStatus = p.TaxStatus;
        DeterminationDate = p.DeterminationDate; Uei = p.Uei;
        StateOfIncorporation = p.StateOfIncorporation; IncorporationDate = p.IncorporationDate;
        MailingAddress = p.MailingAddress; PhysicalAddress = p.PhysicalAddress;
        Phone = p.Phone; Email = p.Email; Website = p.Website;
        PresidentName = p.PresidentName; TreasurerName = p.TreasurerName;
        AuthorityHavingJurisdiction = p.AuthorityHavingJurisdiction; MissionStatement = p.MissionStatement;
        // Without this call, invalid stored values would stay unflagged until the first edit or
        // Save.
        ValidateAllProperties();
    }

    [RelayCommand]
    private void Save()
    {
        // The phone is normalized before validation, so the check sees the normalized text. The
        // field itself keeps the normalized value even if other fields fail.
        Phone = ContactFormat.NormalizePhone(Phone);
        ValidateAllProperties();
        // On errors nothing is written, and Saved keeps its prior value.
        if (HasErrors)
        {
            WarnToFixFields();
            return;
        }

        // Trimming applies only to the saved copy; the form fields keep whatever whitespace the
        // user typed.
        _org.Save(new OrganizationProfile
        {
            LegalName = LegalName.Trim(), Dba = Dba.Trim(), Ein = Ein.Trim(), TaxStatus = TaxStatus.Trim(),
            DeterminationDate = DeterminationDate, Uei = Uei.Trim(),
            StateOfIncorporation = StateOfIncorporation.Trim(), IncorporationDate = IncorporationDate,
            MailingAddress = MailingAddress.Trim(), PhysicalAddress = PhysicalAddress.Trim(),
            Phone = Phone.Trim(), Email = Email.Trim(), Website = Website.Trim(),
            PresidentName = PresidentName.Trim(), TreasurerName = TreasurerName.Trim(),
            AuthorityHavingJurisdiction = AuthorityHavingJurisdiction.Trim(), MissionStatement = MissionStatement.Trim()
        });
        // If the service throws, this line is never reached and Saved does not change.
        Saved = true;
    }

    /// <summary>
    /// Kept out of Save, so Save compiles without loading WPF (the view-model tests run without it).
    /// </summary>
    private static void WarnToFixFields() =>
        System.Windows.MessageBox.Show("Please fix the highlighted fields before saving.",
            "Check the form", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);

    partial void OnLegalNameChanged(string value)          => Saved = false;
    partial void OnDbaChanged(string value)                => Saved = false;
    partial void OnEinChanged(string value)                => Saved = false;
}
