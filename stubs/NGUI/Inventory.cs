// Stand-in for NGUI's inventory example classes (InvBaseItem, InvGameItem, InvDatabase, InvEquipment, UIItemSlot) that the Equip* scripts use.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>An item kind in a database.</summary>
[Serializable]
public class InvBaseItem
{
    public enum Slot { None, Head, Body, Hands, Feet, Weapon, Shield, Trinket }

    public int id;
    public string name;
    public Slot slot;
    public int minItemLevel = 1;
    public int maxItemLevel = 50;
}

/// <summary>One item made from a database kind, with its quality (12 grades, worst first) and level.</summary>
[Serializable]
public class InvGameItem
{
    public enum Quality { Broken, Damaged, Worn, Plain, Sturdy, Polished, Fine, Superior, Rare, Enchanted, Epic, Legendary }

    public int id;
    public InvBaseItem baseItem;
    public Quality quality = Quality.Sturdy;
    public int itemLevel = 1;

    public InvGameItem(int id, InvBaseItem bi) { this.id = id; baseItem = bi; }
}

/// <summary>A list of item kinds; every active database is in list.</summary>
public class InvDatabase : MonoBehaviour
{
    public List<InvBaseItem> items = new List<InvBaseItem>();

    public static InvDatabase[] list { get { return Object.FindObjectsOfType<InvDatabase>(); } }

    /// <summary>The first kind with this id in the active databases, or null.</summary>
    public static InvBaseItem FindByID(int id) { return list.SelectMany(db => db.items).FirstOrDefault(bi => bi.id == id); }
}

/// <summary>The items worn, one per slot.</summary>
public class InvEquipment : MonoBehaviour
{
    readonly Dictionary<InvBaseItem.Slot, InvGameItem> mItems = new Dictionary<InvBaseItem.Slot, InvGameItem>();

    /// <summary>Puts the item into its kind's slot; returns what was there (or the item itself if it has no slot).</summary>
    public InvGameItem Equip(InvGameItem item) { return item == null || item.baseItem == null ? item : Replace(item.baseItem.slot, item); }

    /// <summary>Puts item (null: empties the slot) into slot and returns what was there; an item of another slot is handed back unchanged.</summary>
    public InvGameItem Replace(InvBaseItem.Slot slot, InvGameItem item)
    {
        if (slot == InvBaseItem.Slot.None || item != null && (item.baseItem == null || item.baseItem.slot != slot)) return item;
        var previous = GetItem(slot);
        if (item == null) mItems.Remove(slot); else mItems[slot] = item;
        return previous;
    }

    public InvGameItem GetItem(InvBaseItem.Slot slot)
    {
        InvGameItem item;
        return mItems.TryGetValue(slot, out item) ? item : null;
    }
}

/// <summary>A slot on screen: a click swaps the item in hand (shared by all slots, none at first) with the slot's item.</summary>
public abstract class UIItemSlot : MonoBehaviour
{
    static InvGameItem mHeld;

    protected abstract InvGameItem observedItem { get; }
    protected abstract InvGameItem Replace(InvGameItem item);

    void OnClick() { mHeld = Replace(mHeld); }
}
