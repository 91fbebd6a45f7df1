// The downloaded-file cache: a record per remote url of the local file that holds it, kept in a
// manifest so that it survives a restart.
public interface IFileCacheManager
{
	bool CheckCache(string url);
}
