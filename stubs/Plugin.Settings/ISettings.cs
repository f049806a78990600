// Stand-in for Plugin.Settings.Abstractions.ISettings: a persistent store of string values by key.
namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        bool AddOrUpdateValue(string key, string value);

        string GetValueOrDefault(string key, string defaultValue);
    }
}
