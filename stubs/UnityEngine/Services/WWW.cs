// Stand-in for UnityEngine.WWW and UnityEngine.Caching: real HTTP GET through HttpClient, and a bundle cache folder keyed by URL and version.
using System;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public static class Caching
	{
		private static string s_CachePath;

		// The cache folder. Default: environment variable UNITY_CACHE, else "UnityCache" in the working folder.
		public static string CachePath
		{
			get
			{
				if (s_CachePath == null)
				{
					string env = Environment.GetEnvironmentVariable("UNITY_CACHE");
					s_CachePath = Path.GetFullPath(string.IsNullOrEmpty(env) ? "UnityCache" : env);
				}
				return s_CachePath;
			}
			set { s_CachePath = value == null ? null : Path.GetFullPath(value); }
		}

		public static bool ready
		{
			get { return true; }
		}

		public static bool CleanCache()
		{
			try
			{
				if (Directory.Exists(CachePath))
					Directory.Delete(CachePath, true);
				return true;
			}
			catch (Exception e)
			{
				Debug.LogWarning("Caching.CleanCache failed: " + e.Message);
				return false;
			}
		}

		internal static string FileFor(string url, int version)
		{
			string shortName = "bundle";
			try
			{
				shortName = Path.GetFileName(new Uri(url).AbsolutePath);
			}
			catch (UriFormatException)
			{
			}
			StringBuilder safe = new StringBuilder();
			foreach (char c in shortName)
				safe.Append(char.IsLetterOrDigit(c) || c == '.' || c == '_' || c == '-' ? c : '_');
			string hash = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(url))).Substring(0, 16).ToLowerInvariant();
			return Path.Combine(CachePath, safe + "_" + hash + "_v" + version);
		}
	}

	public class WWW : CustomYieldInstruction, IDisposable
	{
		// When true (the default) the first look at isDone/keepWaiting waits for the request to finish, so a download
		// always ends within the frame in which the game first checks it (frame counts do not depend on the network).
		// When false the game polls the real asynchronous request frame by frame.
		public static bool WaitForDownloads = true;

		private static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		private readonly string m_Url;
		private readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
		private readonly Task m_Task;
		private volatile bool m_Done;
		private byte[] m_Bytes;
		private string m_Error;
		private long m_Received;
		private long m_Total = -1;
		private AssetBundle m_AssetBundle;
		private bool m_AssetBundleLoaded;
		private bool m_Logged;

		public WWW(string url) : this(url, (string)null)
		{
		}

		private WWW(string url, string cacheFile)
		{
			m_Url = url;
			m_Task = Task.Run(() => Download(cacheFile));
		}

		private WWW(string url, byte[] cachedBytes)
		{
			m_Url = url;
			m_Bytes = cachedBytes;
			m_Received = m_Total = cachedBytes.Length;
			m_Task = Task.CompletedTask;
			m_Done = m_Logged = true;
			Debug.Log("WWW: " + url + " from the cache");
		}

		// Returns the cached file for (url, version) if there is one, else downloads it and keeps it in the cache.
		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			string file = Caching.FileFor(url, version);
			if (File.Exists(file))
			{
				try
				{
					return new WWW(url, File.ReadAllBytes(file));
				}
				catch (IOException)
				{
				}
			}
			return new WWW(url, file);
		}

		public bool isDone
		{
			get
			{
				if (!m_Done && WaitForDownloads)
					m_Task.Wait();
				if (m_Done && !m_Logged)
				{
					m_Logged = true;
					Debug.Log("WWW: " + m_Url + (m_Error != null ? " failed: " + m_Error : " downloaded, " + bytes.Length + " bytes"));
				}
				return m_Done;
			}
		}

		public override bool keepWaiting
		{
			get { return !isDone; }
		}

		// 1 when finished without error; otherwise the fraction of the body received so far.
		public float progress
		{
			get
			{
				if (m_Done && m_Error == null)
					return 1f;
				long total = Interlocked.Read(ref m_Total);
				return total > 0 ? Math.Min(0.999f, (float)Interlocked.Read(ref m_Received) / total) : 0f;
			}
		}

		public string error
		{
			get { return m_Done ? m_Error : null; }
		}

		public byte[] bytes
		{
			get { return m_Done && m_Bytes != null ? m_Bytes : new byte[0]; }
		}

		public string text
		{
			get
			{
				byte[] data = bytes;
				int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(data, skip, data.Length - skip);
			}
		}

		public AssetBundle assetBundle
		{
			get
			{
				if (!isDone || m_Error != null)
					return null;
				if (!m_AssetBundleLoaded)
				{
					m_AssetBundleLoaded = true;
					m_AssetBundle = AssetBundle.LoadFromMemoryNamed(m_Bytes, Path.GetFileName(SafePath(m_Url)));
					if (m_AssetBundle == null)
						Debug.LogError("The AssetBundle '" + m_Url + "' can't be loaded because it is not a valid AssetBundle.");
				}
				return m_AssetBundle;
			}
		}

		public void Dispose()
		{
			if (!m_Done)
				m_Cancel.Cancel();
		}

		private async Task Download(string cacheFile)
		{
			string error = null;
			byte[] data = null;
			try
			{
				using (HttpResponseMessage response = await s_Client.GetAsync(m_Url, HttpCompletionOption.ResponseHeadersRead, m_Cancel.Token).ConfigureAwait(false))
				{
					if (!response.IsSuccessStatusCode)
					{
						error = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
					else
					{
						long? length = response.Content.Headers.ContentLength;
						if (length.HasValue)
							Interlocked.Exchange(ref m_Total, length.Value);
						using (Stream stream = await response.Content.ReadAsStreamAsync(m_Cancel.Token).ConfigureAwait(false))
						using (MemoryStream memory = new MemoryStream())
						{
							byte[] buffer = new byte[64 * 1024];
							int n;
							while ((n = await stream.ReadAsync(buffer, 0, buffer.Length, m_Cancel.Token).ConfigureAwait(false)) > 0)
							{
								memory.Write(buffer, 0, n);
								Interlocked.Add(ref m_Received, n);
							}
							data = memory.ToArray();
						}
						if (cacheFile != null)
						{
							if (!IsZip(data))
								error = "The AssetBundle '" + m_Url + "' could not be cached because it is not a valid AssetBundle.";
							else
							{
								Directory.CreateDirectory(Path.GetDirectoryName(cacheFile));
								string temp = cacheFile + ".part";
								File.WriteAllBytes(temp, data);
								File.Move(temp, cacheFile, true);
							}
						}
					}
				}
			}
			catch (OperationCanceledException) when (m_Cancel.IsCancellationRequested)
			{
				error = "Aborted";
			}
			catch (TaskCanceledException)
			{
				error = "Request timeout";
			}
			catch (HttpRequestException e) when (e.InnerException is SocketException)
			{
				error = "Cannot connect to destination host";
			}
			catch (Exception e)
			{
				error = e.Message;
			}
			m_Bytes = data;
			m_Error = error;
			m_Done = true;
		}

		private static bool IsZip(byte[] data)
		{
			try
			{
				using (ZipArchive zip = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read))
				{
					return zip.Entries != null;
				}
			}
			catch (Exception)
			{
				return false;
			}
		}

		private static string SafePath(string url)
		{
			try
			{
				return new Uri(url).AbsolutePath;
			}
			catch (UriFormatException)
			{
				return url;
			}
		}
	}
}
