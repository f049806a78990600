/*
 * Declares sender-plus-arguments delegates for carousel position-changed and position-changing
 * events.
 */
using CyreTo.Enumerations;
using Xamarin.Forms;

namespace CyreTo.Controls
{
    public delegate void PositionChangedEventHandler(object sender, PositionChangedEventArgs e);
    public delegate void PositionChangingEventHandler(object sender, PositionChangingEventArgs e);
}
