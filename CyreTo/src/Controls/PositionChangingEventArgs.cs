using System;

namespace CyreTo.Controls
{
    /// <summary>
    /// Arguments of the carousel's PositionChanging event (Controls/BaseCarouselView.cs).
    /// </summary>
    public class PositionChangingEventArgs : EventArgs
    {
    }
}
