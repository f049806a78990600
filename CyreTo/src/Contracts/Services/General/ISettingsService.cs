/*
 * Stores string settings by key and adds typed user name and user id settings.
 */
namespace CyreTo.Contracts.Services.General
{
    public interface ISettingsService
    {
        void AddItem(string key, string value);
        string GetItem(string key);

        string UserNameSetting { get; set; }
        string UserIdSetting { get; set; }
    }
}
