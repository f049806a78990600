/*
 * Shapes the profile tab with only a name, two icon strings and a selection flag.
 */
namespace CyreTo.Contracts.Services.Data
{
    public interface ITabProfileSection
    {
        string Name { get; set; }
        string NormalIcon { get; set; }
        string SelectedIcon { get; set; }

        bool IsSelected { get; set; }
    }
}
