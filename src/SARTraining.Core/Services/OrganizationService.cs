/*
 * Stores the organization's single profile through a repository and writes a sample profile on
 * construction when none has been saved. Get falls back to a blank profile if loading still
 * returns null, so callers never receive null.
 */
using SARTraining.Core.Models;

namespace SARTraining.Core.Services;

/// <summary>Reads/writes the single org profile.</summary>
public class OrganizationService : IOrganizationService
{
    private readonly IOrganizationRepository _repo;

    public OrganizationService(IOrganizationRepository repo)
    {
        _repo = repo;
        // The sample is written only when Load returns null, so an existing profile is never
        // overwritten here.
        if (_repo.Load() is null) _repo.Save(Demo());
    }

    public OrganizationProfile Get() => _repo.Load() ?? new OrganizationProfile();

    public void Save(OrganizationProfile profile) => _repo.Save(profile);

    private static OrganizationProfile Demo() => new()
    {
        LegalName = "County Search & Rescue, Inc.",
        Dba = "Rescue 712",
        Ein = "84-1234567",
        TaxStatus = "501(c)(3)",
        DeterminationDate = new DateTime(2009, 04, 15),
        Uei = "AB12CDE34FG5",
        StateOfIncorporation = "Colorado",
        IncorporationDate = new DateTime(2008, 11, 01),
        MailingAddress = "PO Box 712\nPine County, CO 80470",
        PhysicalAddress = "144 Ridgeline Rd\nStation 1\nPine County, CO 80470",
        Phone = "(555) 712-7000",
        Email = "admin@rescue712.example.org",
        Website = "rescue712.example.org",
        PresidentName = "Dana Reyes",
        TreasurerName = "Grace Bennett",
        AuthorityHavingJurisdiction = "Pine County Sheriff's Office / Office of Emergency Management",
        MissionStatement =
            "An all-volunteer search & rescue team providing wilderness search, technical rescue, " +
            "and public safety support at no cost to those in need.",
    };
}
