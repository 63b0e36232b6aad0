// Stand-in for the game's server: reads the form the client posts (WWWForm: url-encoded fields, or
// multipart/form-data when binary fields are added).
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;

namespace GameServer
{
	public static class Form
	{
		public static Dictionary<string, string> Parse(string contentType, byte[] body)
		{
			Dictionary<string, string> fields = new Dictionary<string, string>();
			if (body.Length == 0 || contentType == null) return fields;
			if (contentType.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
			{
				string boundary = "--" + contentType.Substring(contentType.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase) + 9).Trim('"');
				string text = Encoding.UTF8.GetString(body);
				foreach (string part in text.Split(boundary))
				{
					int head = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
					int name = part.IndexOf("name=\"", StringComparison.Ordinal);
					if (head < 0 || name < 0 || name > head) continue;
					string key = part.Substring(name + 6, part.IndexOf('"', name + 6) - name - 6);
					string value = part.Substring(head + 4);
					fields[key] = value.EndsWith("\r\n") ? value.Substring(0, value.Length - 2) : value;
				}
				return fields;
			}
			foreach (string pair in Encoding.UTF8.GetString(body).Split('&'))
			{
				if (pair.Length == 0) continue;
				int eq = pair.IndexOf('=');
				string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
				fields[key] = eq < 0 ? string.Empty : WebUtility.UrlDecode(pair.Substring(eq + 1));
			}
			return fields;
		}
	}
}
