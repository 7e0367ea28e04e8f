/*
 * Wraps HttpWebRequest in blocking GET helpers. GetResponse appends the query parameters, adds any
 * extra headers, attaches the default credentials and logs the status. ReadResponse then decodes
 * the body as UTF-8 text, or SaveToFile streams it to disk. Because request.GetResponse throws
 * WebException for error statuses, those reach callers as exceptions rather than as a returned
 * status.
 */
using System.IO;
using System.Net;
using System.Text;
using System.Collections.Specialized;

namespace FenleNix.Default
{
	static class HttpRequestHelper 
	{
		public static string HttpGet(string uri, params string[] parameters) 
		{
			var response = GetResponse(uri, parameters);

			return ReadResponse(response);
		}

		public static string HttpGet(string uri, NameValueCollection headers, params string[] parameters) 
		{
			var response = GetResponse(uri, headers, parameters);
			
			return ReadResponse(response);
		}

		/// <summary>
		/// Writes the body to disk only on 200 OK; FileMode.Create replaces any existing file with
		/// that name.
		/// </summary>
		public static HttpStatus SaveResponseToFile(string uri, string fileName)
		{
			using (var response = GetResponse(uri))
			{
				if (response.StatusCode == HttpStatusCode.OK) 
				{
					SaveToFile(response, fileName);
				}

				return new HttpStatus
				{
					Code = response.StatusCode,
					Description = response.StatusDescription,
				};
			}
		}

		static void SaveToFile(HttpWebResponse response, string fileName)
		{
			using (var stream = response.GetResponseStream())
			{
				using (var writer = new BinaryWriter(new FileStream(fileName, FileMode.Create)))
				{
					int readed;
					var buffer = new byte [1024];
					// Read returns 0 only at end of stream, which ends the copy loop.
					while ((readed = stream.Read(buffer, 0, buffer.Length)) > 0)
					{
						writer.Write(buffer, 0, readed);
					}
				}
			}
		}

		static HttpWebResponse GetResponse(string uri, params string[] parameters) 
		{
			return GetResponse(uri, null, parameters);
		}

		static HttpWebResponse GetResponse(string uri, NameValueCollection headers, params string[] parameters)
		{
			// Each parameter must already be a complete, encoded "name=value" pair, for example
			// "a=1" and "b=2", which become "?a=1&b=2".
			if (parameters.Length > 0) 
			{
				uri = uri + "?" + ParametersToString (parameters);
			}
			Log.D ("URL: " + uri);
			var request = (HttpWebRequest)WebRequest.Create (uri);
			request.Method = "GET";
			if (headers != null)
				request.Headers.Add (headers);
			request.Credentials = CredentialCache.DefaultCredentials;
			var response = (HttpWebResponse)request.GetResponse();
			Log.D ("Status code: " + response.StatusCode);
			Log.D ("Status description: " + response.StatusDescription);
			return response;
		}

		static string ReadResponse(HttpWebResponse response) 
		{
			using (var stream = response.GetResponseStream()) 
			{
				using (var ms = new MemoryStream(1024)) 
				{
					int readed;
					var buffer = new byte [1024];
					while ((readed = stream.Read(buffer, 0, buffer.Length)) > 0)
					{
						ms.Write(buffer, 0, readed);
					}
					
					// GetBuffer returns the whole internal array, which can be longer than the
					// data written, so decoding stops at ms.Length.
					return Encoding.UTF8.GetString(ms.GetBuffer(), 0, (int)ms.Length);
				}
			}
		}

		/// <summary>
		/// Reads parameters[0] unconditionally, so it needs at least one element; GetResponse calls
		/// it only when Length &gt; 0.
		/// </summary>
		static string ParametersToString(string[] parameters)
		{
			var sb = new StringBuilder();
			sb.Append(parameters[0]);
			for (int i = 1; i < parameters.Length; i++) 
			{
				sb.Append("&").Append(parameters[i]);
			}
			return sb.ToString();
		}
	}
}
