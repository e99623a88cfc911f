// Stand-in for UnityEngine.AssetBundle and TextAsset: a bundle is a zip; its files are TextAssets, "assets.txt" names the GameObject assets that PrefabProvider makes.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		private readonly byte[] m_Bytes;

		public TextAsset(string text)
		{
			m_Bytes = Encoding.UTF8.GetBytes(text ?? "");
		}

		internal TextAsset(string name, byte[] data)
		{
			this.name = name;
			m_Bytes = data ?? new byte[0];
		}

		public string text
		{
			get
			{
				int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
			}
		}

		public override string ToString()
		{
			return text;
		}
	}

	public class AssetBundle : Object
	{
		public const string PrefabListEntry = "assets.txt";

		// Makes the GameObject asset with the given name (set by the player stand-in). Called with the name given to LoadAsset.
		public static Func<string, GameObject> PrefabProvider;

		private readonly List<KeyValuePair<string, byte[]>> m_Files = new List<KeyValuePair<string, byte[]>>();
		private readonly List<string> m_Prefabs = new List<string>();
		private readonly Dictionary<string, Object> m_Loaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		private bool m_Unloaded;

		private AssetBundle()
		{
		}

		// null if the data is not a zip.
		internal static AssetBundle LoadFromMemoryNamed(byte[] binary, string bundleName)
		{
			if (binary == null)
				return null;
			AssetBundle bundle = new AssetBundle();
			bundle.name = bundleName;
			try
			{
				using (ZipArchive zip = new ZipArchive(new MemoryStream(binary), ZipArchiveMode.Read))
				{
					foreach (ZipArchiveEntry entry in zip.Entries)
					{
						if (entry.FullName.EndsWith("/"))
							continue;
						byte[] data;
						using (Stream s = entry.Open())
						using (MemoryStream m = new MemoryStream())
						{
							s.CopyTo(m);
							data = m.ToArray();
						}
						if (string.Equals(entry.FullName, PrefabListEntry, StringComparison.OrdinalIgnoreCase))
						{
							string list = new TextAsset(entry.FullName, data).text;
							foreach (string line in list.Split('\n'))
							{
								string n = line.Trim();
								if (n.Length > 0)
									bundle.m_Prefabs.Add(n);
							}
						}
						else
							bundle.m_Files.Add(new KeyValuePair<string, byte[]>(entry.FullName, data));
					}
				}
			}
			catch (InvalidDataException)
			{
				return null;
			}
			return bundle;
		}

		public string[] GetAllAssetNames()
		{
			List<string> names = new List<string>();
			foreach (KeyValuePair<string, byte[]> file in m_Files)
				names.Add(file.Key.ToLowerInvariant());
			foreach (string prefab in m_Prefabs)
				names.Add(prefab.ToLowerInvariant());
			return names.ToArray();
		}

		public T LoadAsset<T>(string name) where T : Object
		{
			return LoadAsset(name, typeof(T)) as T;
		}

		public Object LoadAsset(string name, Type type)
		{
			if (m_Unloaded || name == null)
				return null;
			if (type.IsAssignableFrom(typeof(TextAsset)))
			{
				string file = FindFile(name);
				if (file != null)
					return LoadFile(file);
			}
			if (type.IsAssignableFrom(typeof(GameObject)))
			{
				string prefab = FindPrefab(name);
				if (prefab != null)
					return LoadPrefab(prefab, name);
			}
			return null;
		}

		public T[] LoadAllAssets<T>() where T : Object
		{
			List<T> all = new List<T>();
			if (m_Unloaded)
				return all.ToArray();
			if (typeof(T).IsAssignableFrom(typeof(TextAsset)))
			{
				foreach (KeyValuePair<string, byte[]> file in m_Files)
					all.Add(LoadFile(file.Key) as T);
			}
			if (typeof(T).IsAssignableFrom(typeof(GameObject)))
			{
				foreach (string prefab in m_Prefabs)
				{
					T go = LoadPrefab(prefab, prefab) as T;
					if (go != null)
						all.Add(go);
				}
			}
			return all.ToArray();
		}

		// The loaded assets are not destroyed (the prefabs belong to the player stand-in); the bundle loads nothing more.
		public void Unload(bool unloadAllLoadedObjects)
		{
			m_Unloaded = true;
			m_Loaded.Clear();
		}

		private Object LoadFile(string file)
		{
			Object asset;
			if (m_Loaded.TryGetValue("file:" + file, out asset) && asset != null)
				return asset;
			byte[] data = null;
			foreach (KeyValuePair<string, byte[]> f in m_Files)
			{
				if (f.Key == file)
					data = f.Value;
			}
			string shortName = Path.GetFileNameWithoutExtension(file);
			asset = new TextAsset(shortName, data);
			m_Loaded["file:" + file] = asset;
			return asset;
		}

		private Object LoadPrefab(string listed, string requested)
		{
			Object asset;
			if (m_Loaded.TryGetValue("prefab:" + listed, out asset) && asset != null)
				return asset;
			if (PrefabProvider == null)
			{
				Debug.LogError("AssetBundle: no PrefabProvider to make '" + requested + "'");
				return null;
			}
			asset = PrefabProvider(requested);
			if (asset != null)
				m_Loaded["prefab:" + listed] = asset;
			return asset;
		}

		private string FindFile(string name)
		{
			foreach (KeyValuePair<string, byte[]> file in m_Files)
			{
				if (NameMatches(name, file.Key))
					return file.Key;
			}
			return null;
		}

		private string FindPrefab(string name)
		{
			string query = StripPrefab(name);
			foreach (string prefab in m_Prefabs)
			{
				if (NameMatches(query, StripPrefab(prefab)))
					return prefab;
			}
			return null;
		}

		private static string StripPrefab(string name)
		{
			return name.EndsWith(".prefab", StringComparison.OrdinalIgnoreCase) ? name.Substring(0, name.Length - 7) : name;
		}

		// The query matches the asset's path or file name, with or without extension, ignoring case.
		private static bool NameMatches(string query, string asset)
		{
			string file = Path.GetFileName(asset);
			return Same(query, asset) || Same(query, StripExtension(asset)) || Same(query, file) || Same(query, StripExtension(file));
		}

		private static string StripExtension(string path)
		{
			int dot = path.LastIndexOf('.');
			int slash = path.LastIndexOf('/');
			return dot > slash + 1 ? path.Substring(0, dot) : path;
		}

		private static bool Same(string a, string b)
		{
			return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
		}
	}
}
