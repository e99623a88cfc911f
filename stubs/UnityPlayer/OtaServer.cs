// Stand-in for the OTA content bucket (OTAManager's server): serves bin, ver and the four asset bundles over HTTP on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;

public class OtaServer
{
	// LevelManager.TutorialLevel has no default in code; the scene builder sets it to this name
	public const string TutorialLevel = "Level_Tutorial";

	private readonly HttpListener listener = new HttpListener();
	private readonly Dictionary<string, byte[]> bundles = new Dictionary<string, byte[]>();

	public string Url { get; private set; }
	public int BinaryNumber { get; set; }
	public int[] Versions { get; set; }

	// Starts the server on the given port (0: a free one). designFolder null: src/Assets/Design of the repository.
	public static OtaServer Start(string designFolder, int binaryNumber, int[] versions, int port = 0)
	{
		OtaServer server = new OtaServer();
		server.BinaryNumber = binaryNumber;
		server.Versions = versions;
		designFolder = designFolder ?? FindDesignFolder();
		server.BuildBundles(designFolder);
		if (port == 0)
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
		}
		server.Url = "http://127.0.0.1:" + port;
		server.listener.Prefixes.Add(server.Url + "/");
		server.listener.Start();
		Task.Run(server.Serve);
		return server;
	}

	public void Stop()
	{
		listener.Close();
	}

	// The folder holding the design CSVs: walks up to the repository root from the program's folder, else from the
	// working folder, else from this source file's folder (builds with --artifacts-path live outside the repository)
	public static string FindDesignFolder()
	{
		foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory(), Path.GetDirectoryName(ThisSourceFile()) })
		{
			for (DirectoryInfo dir = string.IsNullOrEmpty(start) ? null : new DirectoryInfo(start); dir != null; dir = dir.Parent)
			{
				string design = Path.Combine(dir.FullName, "src", "Assets", "Design");
				if (Directory.Exists(design))
					return design;
			}
		}
		throw new DirectoryNotFoundException("src/Assets/Design not found above " + AppContext.BaseDirectory);
	}

	private static string ThisSourceFile([CallerFilePath] string path = "")
	{
		return path;
	}

	private void BuildBundles(string designFolder)
	{
		var design = new Dictionary<string, byte[]>();
		foreach (string file in Directory.GetFiles(designFolder, "*.csv"))
			design[Path.GetFileNameWithoutExtension(file)] = File.ReadAllBytes(file);
		bundles["design"] = Zip(design);

		string[] characters = Enum.GetNames(typeof(Player.Characters));
		string[] environments = Enum.GetNames(typeof(LevelManager.Environments));
		var weapons = Enumerable.Range(0, (int)Weapon.WeaponNames.None).Select(w => Weapon.GetWeaponPrefabFileNameInGame((Weapon.WeaponNames)w));

		var levels = File.ReadAllText(Path.Combine(designFolder, "Levels.csv")).Replace("\r\n", "\n").Split('\n')
			.Skip(1).Where(line => line.Trim() != "").Select(line => line.Split(',')[0]);

		bundles["characters"] = AssetList(characters.SelectMany(c => new[] { "CH_" + c + "_ThirdPerson", "CH_" + c + "_FirstPerson" }));
		bundles["environments"] = AssetList(environments.Select(e => "PreGameScene_" + e).Concat(levels).Concat(new[] { TutorialLevel }));
		bundles["weapons"] = AssetList(weapons);
	}

	private static byte[] AssetList(IEnumerable<string> names)
	{
		return Zip(new Dictionary<string, byte[]> { { UnityEngine.AssetBundle.PrefabListEntry, Encoding.UTF8.GetBytes(string.Join("\n", names) + "\n") } });
	}

	private static byte[] Zip(Dictionary<string, byte[]> entries)
	{
		using (MemoryStream stream = new MemoryStream())
		{
			using (ZipArchive zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
			{
				foreach (KeyValuePair<string, byte[]> entry in entries)
				{
					using (Stream s = zip.CreateEntry(entry.Key).Open())
						s.Write(entry.Value, 0, entry.Value.Length);
				}
			}
			return stream.ToArray();
		}
	}

	// Answers every request: bin and ver at the bucket root, the bundles under any platform folder (iOS/Android/Editor)
	private async Task Serve()
	{
		while (listener.IsListening)
		{
			HttpListenerContext context;
			try
			{
				context = await listener.GetContextAsync();
			}
			catch (Exception)
			{
				return;
			}
			string name = context.Request.Url.AbsolutePath.TrimEnd('/').Split('/').Last();
			byte[] body = null;
			if (name == "bin")
				body = Encoding.UTF8.GetBytes(BinaryNumber.ToString());
			else if (name == "ver")
				body = Encoding.UTF8.GetBytes(string.Join(",", Versions));
			else if (bundles.ContainsKey(name))
				body = bundles[name];
			try
			{
				HttpListenerResponse response = context.Response;
				response.StatusCode = body == null ? 404 : 200;
				body = body ?? Encoding.UTF8.GetBytes("Not found");
				response.ContentLength64 = body.Length;
				if (context.Request.HttpMethod != "HEAD")
					response.OutputStream.Write(body, 0, body.Length);
				response.Close();
			}
			catch (Exception)
			{
				// the client went away
			}
		}
	}
}
