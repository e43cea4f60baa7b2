/*
 * Wraps disk access for the simulator: it builds folder paths under the working directory, lists
 * files or folders, writes a Hashtable as indented JSON text and reads one back, and deletes save
 * files with an optional backup. Save and Load are paired, so the JSON that Save writes through
 * LitJson is what Load parses back into a Hashtable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;

namespace simulator
{
	class Data
	{
		public Data()
		{
		}

		public static string simulatorHomePath {
			get {
				return Directory.GetCurrentDirectory() + "/Simulator/";
			}
		}

		public static string simulatorLocalPath {
			get {
				// Delete builds its file names from this folder, so any save it removes must sit
				// directly under it with a .txt extension.
				return Directory.GetCurrentDirectory() + "/Simulator/Save/";
			}
		}

		public static List<string> GetFileList(UISimulator.File type, string path) {
			if (!Directory.Exists(path)) Directory.CreateDirectory(path);
			// Non-folder types filter on the enum member name in lower case, so each member name
			// doubles as a file extension.
			string[] directory = (type == UISimulator.File.Folder)
									? Directory.GetDirectories(path)
									: Directory.GetFiles(path, "*." + type.ToString().ToLower());
			List<string> result = new List<string>();
			for (int i = 0; i < directory.Length; i++) {
				if (type == UISimulator.File.Folder) {
					string[] temp = directory[i].Split('/');
					// Folder entries keep only the text after the last slash, giving the bare
					// folder name.
					if (temp.Length > 0) result.Add(temp[temp.Length - 1]);
				}
				else result.Add(System.IO.Path.GetFileName(directory[i]));
			}
			return result;
		}

		public static void Save(Hashtable data, string filePathName) 
		{
			// Missing parent folders are created first so that the StreamWriter can open a file on
			// a new save path.
			if (!Directory.Exists(System.IO.Path.GetDirectoryName(filePathName))) {
				Directory.CreateDirectory(System.IO.Path.GetDirectoryName(filePathName));
			}
			TextWriter fsw = new StreamWriter(filePathName);
			if(fsw == null) {
				Debug.LogError("Cannot write to " + filePathName);
				return;
			}

			string str = LitJson.JsonMapper.ToJson(data);
			// Pretty printing only changes whitespace, so Load parses the result the same way.
			str = JsonFormatter.PrettyPrint(str);
			fsw.Write(str);
			fsw.Flush();
			fsw.Close();
		}

		public static Hashtable Load(string filePathName)
		{
			TextReader fsr = new StreamReader(filePathName);
			if(fsr == null) {
				Debug.LogError("Cannot find " + filePathName);
				fsr.Close();
				return null;
			}
			Hashtable result = LitJson.JsonMapper.ToObject<Hashtable>(fsr.ReadToEnd());
			if(result == null) Debug.LogError("Cannot read data from " + filePathName);
			fsr.Close();
			return result;
		}

		/// <summary>
		/// With backup on, name.txt is moved to name_backup.txt, replacing any older backup, so the
		/// following delete finds nothing left to remove. With backup off, the file is deleted
		/// outright. Returns false when name.txt does not exist.
		/// </summary>
		public static bool Delete(string fileName, bool backup = true) {
			string targetName = simulatorLocalPath + fileName + ".txt";
			if (File.Exists(targetName)) {
				if (backup) {
					string backupName = simulatorLocalPath + fileName + "_backup.txt";
					if (File.Exists(backupName)) File.Delete(backupName);
					File.Move(targetName, backupName);
				}
				File.Delete(targetName);
				return true;
			}
			return false;
		}
	}
}
