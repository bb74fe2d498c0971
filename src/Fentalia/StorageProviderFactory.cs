/*
 * Supplies the storage provider used by GameProgress, which is the Steam-backed one.
 */
namespace Fentalia
{
    public static class StorageProviderFactory
    {
        public static IStorageProvider Create()
        {
            return new SteamStorageProvider();
        }
    }
}
