/*
 * Categories of downloadable training resources, such as QuickReference or Template.
 */
namespace SARTraining.Core.Models;

public enum ResourceKind
{
    FieldGuide,
    Checklist,
    Map,
    Form,
    Sop,
    Template,
    Manual,
    Video,
    QuickReference
}
