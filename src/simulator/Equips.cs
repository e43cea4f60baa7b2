/*
 * Holds a named loadout of equipment items, at most one per slot number, and converts it to and
 * from a Hashtable for saving. SetEquip and RemoveEquipBySlot keep the one-item-per-slot rule by
 * searching on SlotNo. LoadFromHashTable rebuilds the list from the table that ToHashTable
 * produces.
 */
using System.Collections;
using System.Collections.Generic;

namespace simulator
{
	public class Equips
	{
		public Equips(string name)
		{
			this.name = name;
			this.list = new List<EquipItem>();
		}

		public List<EquipItem> list;

		public string name = string.Empty;

		#region function
		/// <summary>
		/// Linear search by SlotNo; returns null when the slot is empty.
		/// </summary>
		public EquipItem GetEquipBySlot(int idx)
		{
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i].SlotNo == idx)
					return list[i];
			}
			return null;
		}

		/// <summary>
		/// Removes the first item in the same slot before appending, so replacing an item moves
		/// that slot to the end of the list.
		/// </summary>
		public void SetEquip(EquipItem info)
		{
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i].SlotNo == info.SlotNo)
				{
					list.RemoveAt(i);
					break;
				}
			}
			list.Add(info);
		}

		public void RemoveEquipBySlot(int idx)
		{
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i].SlotNo == idx)
				{
					list.RemoveAt(i);
					break;
				}
			}
		}

		public Hashtable ToHashTable()
		{
			Hashtable data = new Hashtable();
			List<Hashtable> arrayList = new List<Hashtable>();
			for (int i = 0; i < list.Count; i++)
			{
				EquipItem temp = list[i];
				if (temp != null)
				{
					Hashtable tempTable = new Hashtable();
					tempTable.Add("Key", temp.key);
					tempTable.Add("ID", temp.data.GetID());
					tempTable.Add("Name", temp.data.GetNAME());
					tempTable.Add("Slot", temp.SlotNo);
					tempTable.Add("EnchantExp", temp.EnchantExp);
					arrayList.Add(tempTable);
				}
			}
			// An empty loadout writes no Items key, so LoadFromHashTable skips the item step
			// because the Hashtable indexer yields null for it.
			if (arrayList.Count > 0)
				data.Add("Items", arrayList);

			data.Add("name", name);

			return data;
		}

		public void LoadFromHashTable(Hashtable data)
		{
			this.name = data["name"].ToString();
			this.list.Clear();
			if (data["Items"] != null)
			{
				// The stored value is a LitJson node, so it is serialised again and parsed into
				// plain Hashtable entries.
				ArrayList tempList = MiniJsonExtensions.arrayListFromJson(((LitJson.JsonData)data["Items"]).ToJson());
				if (tempList != null) 
				{
					List<Hashtable> arrayList = new List<Hashtable>((Hashtable[])tempList.ToArray(typeof(Hashtable)));
					for (int i = 0; i < arrayList.Count; i++)
					{
						Hashtable temp = arrayList[i];
						// Only the key, ID, slot and enchant experience are read back; the saved
						// Name is not used.
						EquipItem item = new EquipItem(uint.Parse(temp["Key"].ToString()),
														uint.Parse(temp["ID"].ToString()),
														0);
						item.SlotNo		= int.Parse(temp["Slot"].ToString());
						item.EnchantExp = int.Parse(temp["EnchantExp"].ToString());
						this.list.Add(item);
					}
				}
			}
		}
		#endregion
	}
}
