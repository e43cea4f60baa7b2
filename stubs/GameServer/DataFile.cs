// Stand-in for the game's data build tool: writes the game data file DatabaseHelper.LoadDatabase reads, from the plain tables in Data/tables.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace GameServerStandIn
{
	/// <summary>
	/// The file holds a header (author, tool version, data version, create date), then each table
	/// back to back in DatabaseHelper's order: a record count and the records, every field in the
	/// order the table's Read(BinaryReader) reads it. Strings are a length counting one trailing
	/// terminator byte, then the bytes and the terminator. The whole file is XORed with the data
	/// file key, the key index running on across the file.
	///
	/// Data/tables/NAME.txt describes a table: a [fields] section, one "NAME TYPE" a line in Read's
	/// order (TYPE u32, i32, f32 or str; a trailing * for a list written as a count and the items;
	/// xN for N values in a row), then [record] sections of "NAME value" lines (lists comma
	/// separated; a comma inside an item, as a material's "id,count", written \,). Fields a
	/// record leaves out are 0 or the empty string; a string given as (null) is written with
	/// length 0, which the tables read as null. A table with no file is written with no records.
	/// </summary>
	public class DataFile
	{
		/// <summary>The key DatabaseHelper.LoadDatabase XORs the file with.</summary>
		public static string FileKey = "DATA_FILE_KEY_PLACEHOLDER";

		/// <summary>The tables in the order DatabaseHelper.LoadDatabase reads them.</summary>
		public static readonly string[] TableOrder =
		{
			"DataNation", "DataActor", "DataSkill", "DataEquipment", "DataDropInfo", "DataRegion",
			"DataBattleArea", "DataMonsterGroup", "DataDungeon", "DataBalance", "DataShop", "DataGacha",
			"DataScript", "DataAttendance", "DataMaterialGroup", "DataMaterial", "DataSpecialShop",
			"DataPartySkillGroup", "DataLocalization", "DataCompletion", "DataPackage", "DataHeroEvent",
			"DataPackageShop",
		};

		public int Version { get; private set; }
		public byte[] Bytes { get; private set; }
		public Dictionary<string, int> RecordCounts = new Dictionary<string, int>();

		private class Field
		{
			public string Name;
			public string Type;
			public bool IsList;
			public int Repeat = 1;
		}

		/// <summary>Writes the file from the tables, where $BASE_URL$ names the server's address (the package images').</summary>
		public static DataFile Build(string dataDirectory, string baseUrl)
		{
			DataFile file = new DataFile();
			Dictionary<string, string> header = ReadPairs(Path.Combine(dataDirectory, "datafile.txt"));
			file.Version = int.Parse(header["version"]);

			MemoryStream stream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(stream);
			WriteString(writer, header["author"]);
			WriteString(writer, header["tool"]);
			writer.Write((uint)file.Version);
			WriteString(writer, header["date"]);

			foreach (string table in TableOrder)
			{
				string path = Path.Combine(dataDirectory, "tables", table + ".txt");
				int count = File.Exists(path) ? WriteTable(writer, path, Array.ConvertAll(File.ReadAllLines(path), line => line.Replace("$BASE_URL$", baseUrl))) : WriteEmpty(writer);
				file.RecordCounts[table] = count;
			}
			writer.Flush();

			byte[] plain = stream.ToArray();
			byte[] key = Encoding.ASCII.GetBytes(FileKey);
			for (int i = 0; i < plain.Length; i++)
				plain[i] ^= key[i % key.Length];
			file.Bytes = plain;
			return file;
		}

		private static int WriteEmpty(BinaryWriter writer)
		{
			writer.Write(0u);
			return 0;
		}

		public static int WriteTable(BinaryWriter writer, string path, string[] lines = null)
		{
			List<Field> fields = new List<Field>();
			List<Dictionary<string, string>> records = new List<Dictionary<string, string>>();
			string section = null;
			int lineNo = 0;
			foreach (string raw in lines ?? File.ReadAllLines(path))
			{
				lineNo++;
				string line = raw.Trim();
				if (line.Length == 0 || line.StartsWith("#"))
					continue;
				if (line.StartsWith("["))
				{
					section = line;
					if (section == "[record]")
						records.Add(new Dictionary<string, string>());
					continue;
				}
				int space = line.IndexOfAny(new[] { ' ', '\t' });
				string name = space < 0 ? line : line.Substring(0, space);
				string value = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
				if (section == "[fields]")
					fields.Add(ParseField(name, value));
				else if (section == "[record]")
					records[records.Count - 1][name] = value;
				else
					throw new InvalidDataException(string.Format("{0}:{1}: line outside a section", path, lineNo));
			}

			foreach (Dictionary<string, string> record in records)
				foreach (string name in record.Keys)
					if (!fields.Exists(f => f.Name == name))
						throw new InvalidDataException(string.Format("{0}: unknown field {1}", path, name));

			writer.Write((uint)records.Count);
			foreach (Dictionary<string, string> record in records)
			{
				foreach (Field field in fields)
				{
					string value;
					record.TryGetValue(field.Name, out value);
					if (field.IsList)
					{
						string[] items = string.IsNullOrEmpty(value) ? new string[0] : Regex.Split(value, @"(?<!\\),");
						writer.Write((uint)items.Length);
						foreach (string item in items)
							WriteValue(writer, field.Type, item.Trim().Replace("\\,", ","));
					}
					else
					{
						string[] items = string.IsNullOrEmpty(value) ? new string[0] : value.Split(',');
						for (int i = 0; i < field.Repeat; i++)
							WriteValue(writer, field.Type, i < items.Length && field.Type != "str" ? items[i].Trim() : (field.Type == "str" ? value : null));
					}
				}
			}
			return records.Count;
		}

		private static Field ParseField(string name, string type)
		{
			Field field = new Field { Name = name, Type = type };
			if (type.EndsWith("*"))
			{
				field.IsList = true;
				field.Type = type.Substring(0, type.Length - 1);
			}
			int x = field.Type.IndexOf('x');
			if (x > 0)
			{
				field.Repeat = int.Parse(field.Type.Substring(x + 1));
				field.Type = field.Type.Substring(0, x);
			}
			if (field.Type != "u32" && field.Type != "i32" && field.Type != "f32" && field.Type != "str")
				throw new InvalidDataException("unknown field type " + type);
			return field;
		}

		private static void WriteValue(BinaryWriter writer, string type, string value)
		{
			bool empty = string.IsNullOrEmpty(value);
			switch (type)
			{
				case "u32": writer.Write(empty ? 0u : uint.Parse(value, CultureInfo.InvariantCulture)); break;
				case "i32": writer.Write(empty ? 0 : int.Parse(value, CultureInfo.InvariantCulture)); break;
				case "f32": writer.Write(empty ? 0f : float.Parse(value, CultureInfo.InvariantCulture)); break;
				default:
					if (value == "(null)")
						writer.Write(0u);
					else
						WriteString(writer, value ?? string.Empty);
					break;
			}
		}

		private static void WriteString(BinaryWriter writer, string value)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(value);
			writer.Write((uint)(bytes.Length + 1));
			writer.Write(bytes);
			writer.Write((byte)0);
		}

		private static Dictionary<string, string> ReadPairs(string path)
		{
			Dictionary<string, string> pairs = new Dictionary<string, string>();
			foreach (string raw in File.ReadAllLines(path))
			{
				string line = raw.Trim();
				if (line.Length == 0 || line.StartsWith("#"))
					continue;
				int space = line.IndexOf(' ');
				pairs[line.Substring(0, space)] = line.Substring(space + 1).Trim();
			}
			return pairs;
		}
	}
}
