// A plain stand-in for the engine's Resources: it reads files from the Resources folder beside the program; not the engine.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		public static Object Load(string sPath) { return Load(sPath, typeof(Object)); }

		// Resources/<path>.<any extension>: a Material (its shader's properties one a line) when asked
		// for one or when the file is a .mat, else a TextAsset of the bytes; null when missing.
		public static Object Load(string sPath, Type rType)
		{
			if (string.IsNullOrEmpty(sPath) || rType == null)
			{
				return null;
			}
			string sDir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(sPath) ?? "");
			string sName = Path.GetFileName(sPath);
			if (!Directory.Exists(sDir))
			{
				return null;
			}
			string sFile = Directory.GetFiles(sDir).OrderBy(s => s, StringComparer.Ordinal).FirstOrDefault(s => Path.GetFileNameWithoutExtension(s) == sName);
			if (sFile == null)
			{
				return null;
			}
			if (rType == typeof(Material) || (rType == typeof(Object) && Path.GetExtension(sFile) == ".mat"))
			{
				string[] asProperties = File.ReadAllLines(sFile).Select(s => s.Trim()).Where(s => s.Length > 0).ToArray();
				return new Material(sName, asProperties);
			}
			if (rType.IsAssignableFrom(typeof(TextAsset)))
			{
				TextAsset rAsset = new TextAsset(File.ReadAllBytes(sFile));
				rAsset.name = sName;
				return rAsset;
			}
			return null;
		}
	}
}
