/*
 * Stores and reads string settings by key through the settings plugin's shared instance. Two
 * properties are bound to fixed keys for the signed-in user's name and id. Writing a key again
 * overwrites it, and a key never written reads back as an empty string, not null.
 */
using CyreTo.Contracts.Services.General;
using Plugin.Settings;

namespace CyreTo.Services.General
{
    /// <summary>
    /// Persisted string settings (Plugin.Settings).
    /// </summary>
    public class SettingsService : ISettingsService
    {
        private const string UserName = "UserName";
        private const string UserId = "UserId";

        public void AddItem(string key, string value)
        {
            CrossSettings.Current.AddOrUpdateValue(key, value);
        }

        public string GetItem(string key)
        {
            return CrossSettings.Current.GetValueOrDefault(key, string.Empty);
        }

        public string UserNameSetting
        {
            get => GetItem(UserName);
            set => AddItem(UserName, value);
        }

        public string UserIdSetting
        {
            get => GetItem(UserId);
            set => AddItem(UserId, value);
        }
    }
}
