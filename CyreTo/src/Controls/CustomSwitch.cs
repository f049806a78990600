using Xamarin.Forms;

namespace CyreTo.Controls
{
    /// <summary>
    /// A Switch that the Android CustomSwitchRenderer creates with the app's SwitchStyle.
    /// </summary>
    public class CustomSwitch : Switch
    {
    }
}
