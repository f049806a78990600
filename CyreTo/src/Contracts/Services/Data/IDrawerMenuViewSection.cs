/*
 * Exposes one call that refreshes the login-related drawer menu entries.
 */
namespace CyreTo.Contracts.Services.Data
{
    public interface IDrawerMenuViewSection
    {
        void UpdateLoginMenuItems();
    }
}
