using System;
using System.IO;
using UnityEngine;

using LE_LevelEditor.Extensions;

namespace LE_LevelEditor.Example
{
	// Levels are files in the data folder: <GetDataDir()>/<name>.txt holds the level data (line 1) and meta (line 2),
	// each Base64. The editor's level is LevelHandler.EditorSaveLevel and the game plays LevelHandler.NextLevel:
	// opening a named level makes it the editor's level, and saving makes the saved level the one Play runs.
	public static class RealLoadSave
	{
		// Scratch level used while EditorSaveLevel is empty; RealGame leaves it out of the level list.
		public const string SCRATCH_LEVEL = "level";

		// Safe to call on every scene start. The data folder is read at each call: RealEditor sets it after Init.
		public static void Init()
		{
			LE_ExtensionInterface.Save.Delegate = Save;
			LE_ExtensionInterface.Load.Delegate = Load;
		}

		private static void Save(object p_sender, byte[] p_levelData, byte[] p_levelMeta, int p_removedDuplicatesCount)
		{
			string name = CurrentLevel();
			string path = LevelPath(name);
			try
			{
				Directory.CreateDirectory(LevelHandler.GetDataDir());
				File.WriteAllText(path, Convert.ToBase64String(p_levelData ?? new byte[0]) + "\n" + Convert.ToBase64String(p_levelMeta ?? new byte[0]) + "\n");
				LevelHandler.NextLevel = name;
				Debug.Log("RealLoadSave: saved level '" + name + "'" + (p_removedDuplicatesCount > 0 ? " (" + p_removedDuplicatesCount + " duplicate objects removed)" : ""));
			}
			catch (Exception e)
			{
				Debug.LogError("RealLoadSave: could not save '" + path + "': " + e.Message);
			}
		}

		// p_levelName "" loads the editor's current level. A missing or unreadable file calls back with null: nothing to load;
		// RealEditor's reloads (Start, TryLoadLevel, stackLevel) read the data without a check, so they get no call.
		private static void Load(object p_sender, Action<byte[][]> p_onLoaded, bool p_isReload, string p_levelName)
		{
			string name = StripExtension(p_levelName);
			bool named = name != "";
			if (!named)
			{
				name = CurrentLevel();
			}

			byte[][] level = ReadLevel(LevelPath(name));
			if (level == null)
			{
				if (!p_isReload || !(p_sender is RealEditor))
				{
					p_onLoaded(null);
				}
				return;
			}

			// Opening (not stacking) a named level: the one that is being played becomes the editor's level.
			if (named && name == StripExtension(LevelHandler.NextLevel) && name != SCRATCH_LEVEL)
			{
				LevelHandler.EditorSaveLevel = name;
			}
			p_onLoaded(level);
		}

		private static string CurrentLevel()
		{
			return string.IsNullOrEmpty(LevelHandler.EditorSaveLevel) ? SCRATCH_LEVEL : LevelHandler.EditorSaveLevel;
		}

		private static string StripExtension(string p_name)
		{
			string name = p_name ?? "";
			return name.EndsWith(".txt") ? name.Substring(0, name.Length - 4) : name;
		}

		private static string LevelPath(string p_name)
		{
			return Path.Combine(LevelHandler.GetDataDir(), p_name + ".txt");
		}

		private static byte[][] ReadLevel(string p_path)
		{
			if (!File.Exists(p_path))
			{
				Debug.LogWarning("RealLoadSave: no saved level at '" + p_path + "'");
				return null;
			}
			try
			{
				string[] lines = File.ReadAllText(p_path).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
				byte[] data = Convert.FromBase64String(lines.Length > 0 ? lines[0].Trim() : "");
				byte[] meta = Convert.FromBase64String(lines.Length > 1 ? lines[1].Trim() : "");
				return new byte[][] { data, meta };
			}
			catch (Exception e)
			{
				Debug.LogError("RealLoadSave: could not read '" + p_path + "': " + e.Message);
				return null;
			}
		}
	}
}
