// Stand-in replacing WPF-UI's TypedEventHandler delegate.
namespace Wpf.Ui.Controls;

/// <summary>
/// Handles an event whose sender has a known type.
/// </summary>
/// <typeparam name="TSender">Type of the object raising the event.</typeparam>
/// <typeparam name="TArgs">Type of the event data.</typeparam>
/// <param name="sender">The object raising the event.</param>
/// <param name="args">The event data.</param>
public delegate void TypedEventHandler<in TSender, in TArgs>(TSender sender, TArgs args);
