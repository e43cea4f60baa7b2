// Stand-in for Unity's WWW and WWWForm, over real HTTP (the engine is not available here).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW
	{
		private static readonly HttpClient client = new HttpClient();
		// Downloads not yet finished; the frame loop waits for them.
		private static readonly List<Task> inFlight = new List<Task>();

		private readonly string m_Url;
		private readonly Task task;
		private byte[] m_Bytes = new byte[0];
		private string m_Error;
		private Dictionary<string, string> m_ResponseHeaders = new Dictionary<string, string>();

		public WWW(string url) : this(url, null, null)
		{
		}

		public WWW(string url, byte[] postData) : this(url, postData, null)
		{
		}

		public WWW(string url, WWWForm form) : this(url, form.data, form.headers)
		{
		}

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			m_Url = url;
			task = Task.Run(() => Fetch(url, postData, headers));
			lock (inFlight)
			{
				inFlight.Add(task);
			}
		}

		// Waits until every download is done or the time is up; false when some are not done.
		internal static bool WaitForAll(int milliseconds)
		{
			Task[] tasks;
			lock (inFlight)
			{
				inFlight.RemoveAll(t => t.IsCompleted);
				tasks = inFlight.ToArray();
			}
			return tasks.Length == 0 || Task.WaitAll(tasks, milliseconds);
		}

		private async Task Fetch(string url, byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
				{
					string path = url.Substring(7);
					while (path.StartsWith("//"))
					{
						path = path.Substring(1);
					}
					m_Bytes = File.ReadAllBytes(Uri.UnescapeDataString(path));
					return;
				}
				HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
				string contentType = "application/x-www-form-urlencoded";
				if (postData != null)
				{
					request.Content = new ByteArrayContent(postData);
				}
				if (headers != null)
				{
					foreach (KeyValuePair<string, string> h in headers)
					{
						if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
						{
							contentType = h.Value;
						}
						else
						{
							request.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
					}
				}
				if (request.Content != null)
				{
					request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
				}
				using (HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false))
				{
					Dictionary<string, string> received = new Dictionary<string, string>();
					received["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
					foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers)
					{
						received[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					}
					foreach (KeyValuePair<string, IEnumerable<string>> h in response.Content.Headers)
					{
						received[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					}
					m_ResponseHeaders = received;
					m_Bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					if (!response.IsSuccessStatusCode)
					{
						m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
			}
			catch (Exception e)
			{
				Exception inner = e.InnerException ?? e;
				m_Error = inner.Message;
			}
		}

		public string url
		{
			get { return m_Url; }
		}

		public bool isDone
		{
			get { return task.IsCompleted; }
		}

		public float progress
		{
			// The progress in this stub jumps from 0 to 1 when the download ends. In Unity it
			// rises by fractions as the data arrives.
			get { return isDone ? 1f : 0f; }
		}

		public string error
		{
			get { return isDone ? m_Error : null; }
		}

		public byte[] bytes
		{
			get { return isDone ? m_Bytes : new byte[0]; }
		}

		public int bytesDownloaded
		{
			// This stays 0 until the whole download is done. In Unity the count grows while the
			// data comes in.
			get { return bytes.Length; }
		}

		public string text
		{
			get
			{
				byte[] b = bytes;
				int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, skip, b.Length - skip);
			}
		}

		public Dictionary<string, string> responseHeaders
		{
			get { return isDone ? m_ResponseHeaders : new Dictionary<string, string>(); }
		}

		public static string EscapeURL(string s)
		{
			return WebUtility.UrlEncode(s);
		}

		public static string EscapeURL(string s, Encoding e)
		{
			// This stub ignores the given encoding and always escapes UTF-8, unlike Unity, which
			// escapes with the encoding passed.
			return WebUtility.UrlEncode(s);
		}
	}

	public sealed class WWWForm
	{
		private readonly List<string> names = new List<string>();
		private readonly List<byte[]> contents = new List<byte[]>();
		private readonly List<string> fileNames = new List<string>();
		private readonly List<string> types = new List<string>();
		private readonly string boundary = "----form" + Guid.NewGuid().ToString("N");
		private bool containsFiles;

		public void AddField(string fieldName, string value)
		{
			AddField(fieldName, value, Encoding.UTF8);
		}

		public void AddField(string fieldName, string value, Encoding e)
		{
			names.Add(fieldName);
			contents.Add(e.GetBytes(value ?? ""));
			fileNames.Add(null);
			types.Add("text/plain; charset=\"" + e.WebName + "\"");
		}

		public void AddField(string fieldName, int i)
		{
			AddField(fieldName, i.ToString());
		}

		public void AddBinaryData(string fieldName, byte[] contents)
		{
			AddBinaryData(fieldName, contents, null, null);
		}

		public void AddBinaryData(string fieldName, byte[] contents, string fileName)
		{
			AddBinaryData(fieldName, contents, fileName, null);
		}

		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
		{
			containsFiles = true;
			names.Add(fieldName);
			this.contents.Add(contents);
			fileNames.Add(fileName ?? fieldName + ".dat");
			types.Add(mimeType ?? "application/octet-stream");
		}

		// A new dictionary each time, as in Unity: the content type of the data.
		public Dictionary<string, string> headers
		{
			get
			{
				Dictionary<string, string> h = new Dictionary<string, string>();
				h["Content-Type"] = containsFiles ? "multipart/form-data; boundary=\"" + boundary + "\"" : "application/x-www-form-urlencoded";
				return h;
			}
		}

		public byte[] data
		{
			get
			{
				MemoryStream ms = new MemoryStream();
				if (!containsFiles)
				{
					for (int i = 0; i < names.Count; i++)
					{
						string pair = (i > 0 ? "&" : "") + WebUtility.UrlEncode(names[i]) + "=" + WebUtility.UrlEncode(Encoding.UTF8.GetString(contents[i]));
						byte[] b = Encoding.UTF8.GetBytes(pair);
						ms.Write(b, 0, b.Length);
					}
					return ms.ToArray();
				}
				for (int i = 0; i < names.Count; i++)
				{
					StringBuilder head = new StringBuilder();
					head.Append("--").Append(boundary).Append("\r\n");
					head.Append("Content-Disposition: form-data; name=\"").Append(names[i]).Append('"');
					if (fileNames[i] != null)
					{
						head.Append("; filename=\"").Append(fileNames[i]).Append('"');
					}
					head.Append("\r\nContent-Type: ").Append(types[i]).Append("\r\n\r\n");
					byte[] hb = Encoding.UTF8.GetBytes(head.ToString());
					ms.Write(hb, 0, hb.Length);
					ms.Write(contents[i], 0, contents[i].Length);
					ms.Write(new byte[] { 13, 10 }, 0, 2);
				}
				byte[] end = Encoding.UTF8.GetBytes("--" + boundary + "--\r\n");
				ms.Write(end, 0, end.Length);
				return ms.ToArray();
			}
		}
	}
}
