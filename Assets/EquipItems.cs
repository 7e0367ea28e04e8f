using UnityEngine;

/// <summary>
/// This is an example script on how you can populate your 'equipment' with items.
/// Attach it to the top-most parent of your scene.
/// </summary>

[AddComponentMenu("NGUI/Examples/Equip Items")]
public class EquipItems : MonoBehaviour
{
	/// <summary>
	/// A list of item IDs that will be equipped shortly after start.
	/// </summary>

	public int[] itemIDs;

	void Start ()
	{
		// With no IDs nothing is equipped, but the component still removes itself.
		if (itemIDs != null && itemIDs.Length > 0)
		{
			InvEquipment equipment = GetComponent<InvEquipment>();
			// The equipment component is added if the object has none.
			if (equipment == null) equipment = gameObject.AddComponent<InvEquipment>();

			int rarityRange = 12;

			for (int i = 0, imax = itemIDs.Length; i < imax; ++i)
			{
				int id = itemIDs[i];
				InvBaseItem bi = InvDatabase.FindByID(id);

				if (bi != null)
				{
					InvGameItem item = new InvGameItem(id, bi);
					// Random.Range with ints leaves out the upper bound, so quality runs from 0 to
					// 11.
					item.quality = (InvGameItem.Quality)Random.Range(0, rarityRange);
					item.itemLevel = NGUITools.RandomRange(bi.minItemLevel, bi.maxItemLevel);
					equipment.Equip(item);
				}
				else
					Debug.LogWarning("Can't resolve the item ID of " + id);
			}
		}

		// We don't actually need this script anymore
		Destroy(this);
	}
}
