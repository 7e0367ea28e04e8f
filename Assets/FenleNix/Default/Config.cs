/*
 * Supplies the base server address and app id, and builds the product-list and remote-resource
 * URLs from them again on every read, so a later change to either value shows up at once.
 */
namespace FenleNix.Default 
{
	public static class Config
	{
		static string _mainUrl;

		public static string MainUrl 
		{
			get 
			{
				// A null backing field means unset, so assigning null brings back this default
				// address.
				return _mainUrl ?? "http://api-mobile.example/";
			}
			set 
			{
				_mainUrl = value;
			}
		}

		public static string AppId { get; set; }

		public static string InAppListUrl 
		{
			get 
			{
				return string.Format("{0}/api/apps/{1}/products", MainUrl, AppId);
			}
		}

		public static string RemoteContentUrl 
		{
			get 
			{
        		return string.Format("{0}/aps/{1}/remote_resources", MainUrl, AppId);
			}
		}
	}
}
