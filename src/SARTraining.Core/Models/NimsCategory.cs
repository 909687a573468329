namespace SARTraining.Core.Models;

/// <summary>
/// Kind of resource this typing applies to — a search dog, a four-wheeler, and a rescue team are
/// typed against different NIMS frameworks.
/// </summary>
public enum NimsCategory
{
    /// <summary>
    /// The category decides which typing framework a resource is checked against; Other catches the
    /// rest.
    /// </summary>
    SearchAndRescue,
    Medical,
    Communications,
    Aviation,
    Transportation,
    Logistics,
    LawEnforcement,
    FireHazmat,
    Other
}
