/*
 * Exposes the app's version and build as two separate strings.
 */
namespace CyreTo.Contracts.Services.General
{
    public interface IAppVersion
    {
        string GetVersion();
        string GetBuild();

    }
}
