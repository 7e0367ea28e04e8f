/*
 * Carries a response's status code and text, which ToString joins as "code:description", for
 * example "OK:OK".
 */
using System.Net;

namespace FenleNix.Default
{
	class HttpStatus
	{
		public string Description { get; set; }
		
		public HttpStatusCode Code { get; set; }

		public override string ToString ()
		{
			return Code + ":" + Description;
		}
	}
}
