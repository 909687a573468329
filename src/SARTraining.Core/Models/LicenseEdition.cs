namespace SARTraining.Core.Models;

/// <summary>Scoping tier of an issued license.</summary>
public enum LicenseEdition
{
    /// <summary>One named member signs in and claims an admin seat on this device.</summary>
    SingleUser,

    /// <summary>Any team member signs in using their OWN account — licensed for a bounded number of devices, not a fixed roster.</summary>
    Team
}
