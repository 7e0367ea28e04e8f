using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Example script showing how to add a random item using a simple OnClick() event.
/// </summary>

[AddComponentMenu("NGUI/Examples/Equip Random Item")]
public class EquipRandomItem : MonoBehaviour
{
	public InvEquipment equipment;

	void OnClick ()
	{
		if (equipment == null) return;

		// Only the first database is used. If it has no items, the click does nothing.
		List<InvBaseItem> items = InvDatabase.list[0].items;
		if (items.Count == 0) return;

		int rarityRange = 12;
		// The upper bound is left out, so the index is always within the list.
		int index = Random.Range(0, items.Count);

		InvBaseItem bi = items[index];
		InvGameItem item = new InvGameItem(index, bi);
		item.quality = (InvGameItem.Quality)Random.Range(0, rarityRange);
		item.itemLevel = NGUITools.RandomRange(bi.minItemLevel, bi.maxItemLevel);
				
		equipment.Equip(item);
	}
}
