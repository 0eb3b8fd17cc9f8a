namespace HTTP
{
	///<summary>Contains the cached and live contents of the resposne fetching process.</summary>
	public class DiskCacheOperation
	{
		/// <summary>
		/// Returns true when the file is loaded or failed to load.
		/// </summary>
		public bool isDone;
		
		/// <summary>
		/// Returns true if the resource fetched from the cache.
		/// </summary>
		public bool fromCache;
		
		public Request request;
		
		/// <summary>
		/// Sets no fields; isDone, fromCache and request are filled in afterwards.
		/// </summary>
		public DiskCacheOperation()
		{}
	}
}
