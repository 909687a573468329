namespace SARTraining.Core.Models;

/// <summary>
/// One type a resource may be typed by — its <see cref="NimsType"/> and the criterion
/// given for that type.
/// </summary>
public record NimsTypeCriterion(NimsType Type, string Capability);

/// <summary>
/// One row of the NIMS catalog: a category, the resource name, a representative
/// <see cref="NimsResourceKind"/>, a one-line overview, and the criteria filed under it.
/// </summary>
/// <param name="Criteria">Every <see cref="NimsTypeCriterion"/> under the heading.</param>
public record NimsResourceDefinition(
    NimsCategory Category,
    string Name,
    NimsResourceKind Kind,
    string Overview,
    IReadOnlyList<NimsTypeCriterion> Criteria);
