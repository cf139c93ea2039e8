/*
 * Turns an HTTP POST into name/value pairs in formparts. ParseHeader has to run first: it stores
 * the lowercased media type and the multipart boundary. ParseBody reads the whole body as UTF-8
 * text and uses them to choose between splitting it on boundary markers and splitting it on '&'
 * and '='; any other type leaves formparts unchanged. A repeated field name keeps its last value,
 * and formparts is never cleared, so a second parse adds to the first.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace CommonFunctions.HttpPostParser
{
    /// <summary>Reads the form parts of an HTTP POST: multipart/form-data or application/x-www-form-urlencoded.</summary>
    public class HttpPostParser
    {
        public Dictionary<string, string> formparts = new Dictionary<string, string>();

        private string _ContentType = string.Empty;
        private string _Boundary = string.Empty;

        /// <summary>Takes the content type and the multipart boundary from the request headers.</summary>
        public void ParseHeader(NameValueCollection headers)
        {
            // A missing header gives an empty type, so ParseBody does nothing;
            // 'multipart/form-data; boundary="xyz"' yields the type 'multipart/form-data' and,
            // below, the boundary 'xyz'.
            string[] contentType = (headers["Content-Type"] ?? string.Empty).Split(';');
            _ContentType = contentType[0].Trim().ToLowerInvariant();
            for (int i = 1; i < contentType.Length; i++)
            {
                string[] parameter = contentType[i].Split(new[] { '=' }, 2);
                if (parameter.Length == 2 && parameter[0].Trim().Equals("boundary", StringComparison.OrdinalIgnoreCase))
                {
                    _Boundary = parameter[1].Trim().Trim('"');
                }
            }
        }

        /// <summary>Fills formparts from the request body.</summary>
        public void ParseBody(Stream body)
        {
            string content;
            // Disposing the reader also closes the body stream.
            using (StreamReader reader = new StreamReader(body, Encoding.UTF8))
            {
                content = reader.ReadToEnd();
            }

            if (_ContentType == "multipart/form-data" && _Boundary.Length > 0)
            {
                ParseMultipart(content);
            }
            else if (_ContentType == "application/x-www-form-urlencoded")
            {
                ParseUrlEncoded(content);
            }
        }

        private void ParseMultipart(string content)
        {
            foreach (string part in content.Split(new[] { "--" + _Boundary }, StringSplitOptions.None))
            {
                int headerEnd = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                if (headerEnd < 0) continue;
                // The \b keeps the pattern from matching inside filename="...", so a file part is
                // keyed by its field name; only the part's headers are searched.
                Match name = Regex.Match(part.Substring(0, headerEnd), "\\bname=\"([^\"]*)\"", RegexOptions.IgnoreCase);
                if (!name.Success) continue;
                string value = part.Substring(headerEnd + 4);
                // Drops the CRLF that comes before the next boundary marker: the part
                // '\r\nContent-Disposition: form-data; name="a"\r\n\r\nhi\r\n' stores a = "hi".
                formparts[name.Groups[1].Value] = value.EndsWith("\r\n") ? value.Substring(0, value.Length - 2) : value;
            }
        }

        private void ParseUrlEncoded(string content)
        {
            foreach (string pair in content.Split('&'))
            {
                string[] field = pair.Split(new[] { '=' }, 2);
                if (field[0].Length == 0) continue;
                // UrlDecode turns '+' into a space and %XX into characters; 'a=1+2&b' gives a = "1
                // 2" and b = "".
                formparts[WebUtility.UrlDecode(field[0])] = field.Length > 1 ? WebUtility.UrlDecode(field[1]) : string.Empty;
            }
        }
    }
}
