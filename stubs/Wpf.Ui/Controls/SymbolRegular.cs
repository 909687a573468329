// Stand-in replacing WPF-UI's SymbolRegular enum.
namespace Wpf.Ui.Controls;

/// <summary>
/// Names of the icon symbols that the app uses; only those members exist here.
/// </summary>
public enum SymbolRegular
{
    /// <summary>The Airplane24 symbol.</summary>
    Airplane24,

    /// <summary>The Alert24 symbol.</summary>
    Alert24,

    /// <summary>The AnimalPaw24 symbol.</summary>
    AnimalPaw24,

    /// <summary>The AppFolder24 symbol.</summary>
    AppFolder24,

    /// <summary>The ArrowSync24 symbol.</summary>
    ArrowSync24,

    /// <summary>The Book24 symbol.</summary>
    Book24,

    /// <summary>The BookEdit24 symbol.</summary>
    BookEdit24,

    /// <summary>The Box24 symbol.</summary>
    Box24,

    /// <summary>The BranchFork24 symbol.</summary>
    BranchFork24,

    /// <summary>The Building24 symbol.</summary>
    Building24,

    /// <summary>The CalendarClock24 symbol.</summary>
    CalendarClock24,

    /// <summary>The CalendarLtr24 symbol.</summary>
    CalendarLtr24,

    /// <summary>The Call24 symbol.</summary>
    Call24,

    /// <summary>The Certificate24 symbol.</summary>
    Certificate24,

    /// <summary>The CertificateBadge24 symbol.</summary>
    CertificateBadge24,

    /// <summary>The ChartMultiple24 symbol.</summary>
    ChartMultiple24,

    /// <summary>The Clipboard24 symbol.</summary>
    Clipboard24,

    /// <summary>The ClipboardTextEdit24 symbol.</summary>
    ClipboardTextEdit24,

    /// <summary>The DataBarVertical24 symbol.</summary>
    DataBarVertical24,

    /// <summary>The DataUsageSettings24 symbol.</summary>
    DataUsageSettings24,

    /// <summary>The DocumentCheckmark24 symbol.</summary>
    DocumentCheckmark24,

    /// <summary>The Games24 symbol.</summary>
    Games24,

    /// <summary>The Library24 symbol.</summary>
    Library24,

    /// <summary>The Money24 symbol.</summary>
    Money24,

    /// <summary>The People24 symbol.</summary>
    People24,

    /// <summary>The Person24 symbol.</summary>
    Person24,

    /// <summary>The PersonAccounts24 symbol.</summary>
    PersonAccounts24,

    /// <summary>The QuestionCircle24 symbol.</summary>
    QuestionCircle24,

    /// <summary>The Radio24 symbol.</summary>
    Radio24,

    /// <summary>The Rosette24 symbol.</summary>
    Rosette24,

    /// <summary>The Search24 symbol.</summary>
    Search24,

    /// <summary>The Settings24 symbol.</summary>
    Settings24,

    /// <summary>The ShieldCheckmark24 symbol.</summary>
    ShieldCheckmark24,

    /// <summary>The Stethoscope24 symbol.</summary>
    Stethoscope24,

    /// <summary>The Timer24 symbol.</summary>
    Timer24,

    /// <summary>The Trophy24 symbol.</summary>
    Trophy24,

    /// <summary>The Vehicle4WdArrowUp24 symbol.</summary>
    Vehicle4WdArrowUp24,
}
