// Stand-in for Akavache's BlobCache and Registrations: the application name and the one cache the
// app uses, LocalMachine (JSON files under $CYRETO_DATA_DIR/akavache/).
namespace Akavache
{
    public static class BlobCache
    {
        public static string ApplicationName { get; set; }

        public static IBlobCache LocalMachine { get; } = new JsonFileBlobCache();
    }

    public static class Registrations
    {
        public static void Start(string applicationName)
        {
            BlobCache.ApplicationName = applicationName;
        }
    }
}
