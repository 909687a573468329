namespace SARTraining.Core.Models;

/// <summary>
/// Explicit numbers pin each member's stored value. Credential.Status never yields Pending, so that
/// value can only be set from elsewhere.
/// </summary>
public enum CertificationStatus { Active = 0, ExpiringSoon = 1, Expired = 2, Pending = 3 }

public enum FlightPurpose { Search = 0, Damage = 1, Training = 2, Other = 3 }

/// <summary>
/// Only the first member is numbered and the rest follow in order, so inserting a member mid-list
/// renumbers every later one.
/// </summary>
public enum IncidentStatus { Draft = 0, Open, Closed }

public enum IncidentType { Lost = 0, Missing, Damage, Other }

public enum DroneType { Multirotor = 0, Fixed, VTOLHybrid }

public enum DroneStatus { Ready = 0, NeedsService, Grounded, Retired }

public enum GearStatus { Ready = 0, NeedsService, Grounded, Retired }

public enum GearCondition { Excellent = 0, Good, Fair, Poor }

public enum MaintenanceDueStatus { Ok = 0, DueSoon, Overdue, NotScheduled }

public enum DuesStatus { Unpaid = 0, Paid, Waived }

public enum DonorType { Individual = 0, Agency, Corporate, Foundation, Municipality, Other }

public enum DonationKind { Cash = 0, Check, CreditCard, InKind, PayrollDeduction, Other }

/// <summary>ICS-style incident-command forms — the working forms for SAR and NIMS-style incident command.</summary>
public enum IcsFormKind
{
    Ics201 = 0, // Incident briefing — situation, safety, command staff
    Ics202, // Incident objectives for an operational period
    Ics203, // Organization assignment list
    Ics204, // Task assignment / division and branch plan
    Ics205, // Communications plan
    Ics211, // Resource check-in list
    Ics214, // Activity log
    Ics220 // Air branch / staging operations summary
}
