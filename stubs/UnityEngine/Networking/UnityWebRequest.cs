// Stand-in for the engine's web requests (UnityEngine.Networking and the older WWW/WWWForm in
// UnityEngine): requests go out through HttpClient and complete on a later frame.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	public class UploadHandler
	{
		internal byte[] m_Data;

		public byte[] data
		{
			get { return m_Data; }
		}
	}

	public sealed class UploadHandlerRaw : UploadHandler
	{
		public UploadHandlerRaw(byte[] data)
		{
			m_Data = data;
		}
	}

	public class DownloadHandler
	{
		internal byte[] m_Data;

		public string text
		{
			get { return m_Data == null ? null : Encoding.UTF8.GetString(m_Data); }
		}
	}

	public sealed class DownloadHandlerBuffer : DownloadHandler
	{
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
	}

	public class UnityWebRequest : IDisposable
	{
		internal static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		readonly List<KeyValuePair<string, string>> m_Headers = new List<KeyValuePair<string, string>>();

		public UnityWebRequest(string url)
		{
			this.url = url;
			method = "GET";
		}

		public UnityWebRequest(string url, string method)
		{
			this.url = url;
			this.method = method;
		}

		public string url { get; set; }
		public string method { get; set; }
		public UploadHandler uploadHandler { get; set; }
		public DownloadHandler downloadHandler { get; set; }
		public bool isDone { get; private set; }
		public bool isError { get; private set; }
		public string error { get; private set; }
		public long responseCode { get; private set; }

		public void SetRequestHeader(string name, string value)
		{
			m_Headers.Add(new KeyValuePair<string, string>(name, value));
		}

		// Builds a url-encoded form post; nothing is sent until Send().
		public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
		{
			UnityWebRequest request = new UnityWebRequest(uri, "POST");
			request.uploadHandler = new UploadHandlerRaw(WWWForm.UrlEncode(formFields));
			request.downloadHandler = new DownloadHandlerBuffer();
			request.SetRequestHeader("Content-Type", "application/x-www-form-urlencoded");
			return request;
		}

		public UnityWebRequestAsyncOperation Send()
		{
			UnityWebRequestAsyncOperation op = new UnityWebRequestAsyncOperation();
			HttpRequestMessage message;
			try
			{
				message = new HttpRequestMessage(new HttpMethod(method), url);
				if (uploadHandler != null && uploadHandler.data != null)
					message.Content = new ByteArrayContent(uploadHandler.data);
				foreach (KeyValuePair<string, string> header in m_Headers)
				{
					if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value) && message.Content != null)
						message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
				}
			}
			catch (Exception e)
			{
				EngineHost.Post(() => Complete(op, 0, null, e.Message));
				return op;
			}
			Fetch(message).ContinueWith(task =>
			{
				if (task.IsFaulted)
					EngineHost.Post(() => Complete(op, 0, null, task.Exception.GetBaseException().Message));
				else
					EngineHost.Post(() => Complete(op, task.Result.Key, task.Result.Value, null));
			});
			return op;
		}

		static async Task<KeyValuePair<long, byte[]>> Fetch(HttpRequestMessage message)
		{
			using (HttpResponseMessage response = await s_Client.SendAsync(message).ConfigureAwait(false))
			{
				byte[] body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
				return new KeyValuePair<long, byte[]>((long)response.StatusCode, body);
			}
		}

		void Complete(UnityWebRequestAsyncOperation op, long code, byte[] body, string failure)
		{
			responseCode = code;
			isError = failure != null;
			error = failure;
			if (downloadHandler != null)
				downloadHandler.m_Data = body;
			isDone = true;
			op.isDone = true;
		}

		public void Dispose()
		{
		}
	}
}

namespace UnityEngine
{
	// Yielding a WWW waits until the download has finished (or failed).
	public class WWW : CustomYieldInstruction, IDisposable
	{
		byte[] m_Bytes;
		Texture2D m_Texture;

		public WWW(string url)
		{
			this.url = url;
			Networking.UnityWebRequest.s_Client.GetByteArrayAsync(url).ContinueWith(task =>
			{
				if (task.IsFaulted || task.IsCanceled)
					EngineHost.Post(() => Finish(null, task.IsCanceled ? "Request timed out" : task.Exception.GetBaseException().Message));
				else
					EngineHost.Post(() => Finish(task.Result, null));
			});
		}

		WWW(string url, string failure)
		{
			this.url = url;
			EngineHost.Post(() => Finish(null, failure));
		}

		// There are no asset bundles to be had: this completes on a later frame with an error.
		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			return new WWW(url, "Cannot load asset bundle from " + url + ": asset bundles are not available");
		}

		public static string EscapeURL(string s)
		{
			return Uri.EscapeDataString(s);
		}

		void Finish(byte[] bytes, string failure)
		{
			m_Bytes = bytes;
			error = failure;
			isDone = true;
		}

		public string url { get; private set; }
		public bool isDone { get; private set; }
		public string error { get; private set; }

		/// <summary>
		/// The texture is made once and then cached, where Unity's WWW makes a new texture on every
		/// read of this property.
		/// </summary>
		public Texture2D texture
		{
			get
			{
				if (m_Texture == null)
				{
					m_Texture = new Texture2D(2, 2);
					m_Texture.LoadImage(m_Bytes);
				}
				return m_Texture;
			}
		}

		public AssetBundle assetBundle
		{
			// Always null here, even after a successful download, unlike Unity, which gives the
			// bundle the download loaded.
			get { return null; }
		}

		public override bool keepWaiting
		{
			get { return !isDone; }
		}

		public void Dispose()
		{
		}
	}

	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();
		readonly List<Tuple<string, byte[], string, string>> m_Files = new List<Tuple<string, byte[], string, string>>();

		public void AddField(string fieldName, string value)
		{
			m_Fields.Add(new KeyValuePair<string, string>(fieldName, value));
		}

		public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
		{
			m_Files.Add(Tuple.Create(fieldName, contents, fileName, mimeType ?? "application/octet-stream"));
		}

		// Url-encoded fields, or a multipart body when binary data was added.
		public byte[] data
		{
			get
			{
				if (m_Files.Count == 0)
					return UrlEncode(m_Fields);
				MultipartFormDataContent content = new MultipartFormDataContent();
				foreach (KeyValuePair<string, string> f in m_Fields)
					content.Add(new StringContent(f.Value ?? ""), f.Key);
				foreach (Tuple<string, byte[], string, string> file in m_Files)
				{
					ByteArrayContent part = new ByteArrayContent(file.Item2);
					part.Headers.TryAddWithoutValidation("Content-Type", file.Item4);
					if (file.Item3 != null)
						content.Add(part, file.Item1, file.Item3);
					else
						content.Add(part, file.Item1);
				}
				return content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
			}
		}

		internal static byte[] UrlEncode(IEnumerable<KeyValuePair<string, string>> fields)
		{
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, string> field in fields)
			{
				if (sb.Length > 0)
					sb.Append('&');
				sb.Append(Uri.EscapeDataString(field.Key)).Append('=').Append(Uri.EscapeDataString(field.Value ?? ""));
			}
			return Encoding.UTF8.GetBytes(sb.ToString());
		}
	}
}
