// Stand-in for the Unity engine's WWW and WWWForm: real HTTP through HttpClient, a GET without a
// form and a form-url-encoded POST with one. Downloaded images and asset bundles are blank
// placeholders (no renderer here).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
	}

	public class WWW : IDisposable
	{
		static readonly HttpClient s_Client = new HttpClient();

		readonly string m_Url;
		volatile bool m_Done;
		byte[] m_Bytes = new byte[0];
		string m_Error;
		readonly bool m_IsBundle;
		AssetBundle m_Bundle;

		public WWW(string url) : this(url, null, false) { }

		public WWW(string url, WWWForm form) : this(url, form, false) { }

		WWW(string url, WWWForm form, bool bundle)
		{
			m_Url = url;
			m_IsBundle = bundle;
			Task.Run(() => Send(form));
		}

		async Task Send(WWWForm form)
		{
			try
			{
				// A device with no network gets no answer.
				if (Application.internetReachability == NetworkReachability.NotReachable) throw new HttpRequestException("no network");
				HttpRequestMessage request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, m_Url);
				if (form != null) request.Content = new FormUrlEncodedContent(form.m_Fields);
				// Each request on its own connection, so none is sent on a connection its server closed.
				request.Headers.ConnectionClose = true;
				HttpResponseMessage response = await s_Client.SendAsync(request).ConfigureAwait(false);
				m_Bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
				if (!response.IsSuccessStatusCode) m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception e)
			{
				m_Error = e.InnerException != null ? e.InnerException.Message : e.Message;
			}
			m_Done = true;
		}

		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url, null, true); }

		public string url { get { return m_Url; } }
		public bool isDone { get { return m_Done; } }
		public float progress { get { return m_Done ? 1f : 0f; } }
		public string error { get { return m_Done ? m_Error : null; } }
		public byte[] bytes { get { return m_Done ? m_Bytes : new byte[0]; } }
		public string text { get { return m_Done ? Encoding.UTF8.GetString(m_Bytes) : ""; } }

		public Texture2D texture { get { return new Texture2D(2, 2); } }

		public AssetBundle assetBundle
		{
			get
			{
				if (!m_Done || !m_IsBundle || m_Error != null) return null;
				return m_Bundle ?? (m_Bundle = new AssetBundle());
			}
		}

		public void Dispose() { }
	}
}
