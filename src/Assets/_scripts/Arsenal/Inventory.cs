/*
 * Represents one owned item: an item id plus its slot, location, count, expiry, a list of mod item
 * ids and a flag word whose masked bits hold a level-up value. Items with no base item, equip or
 * weapon details count as simple and resolve straight to their ItemManager entry. ToCompositeItem
 * rebuilds the others. It copies the item, builds equip and weapon details from the base item at
 * the raised level, applies each mod in turn, and takes its name from GetName.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public partial class Inventory {

	public CharacterSlot cslot = CharacterSlot.None;
	public int sub_slot = -1;
	public int sub_slot2 = -1;
	public int sub_item = -1;
	public int count = 1; // limited supply

	public int inventory;
	public int item;
	public int slot;
	public int location;

	public float expires;
	/// <summary>
	/// Item ids looked up through ItemManager; each is expected to resolve to an item with mod
	/// details, because ToCompositeItem and GetName read mod.mod from every entry.
	/// </summary>
	public int[] mods;
	/// <summary>
	/// The bits under InventoryFlags.LevelUpMask hold the level-up value read by GetLevelUp and
	/// written by SetLevelUp.
	/// </summary>
	public int flags;

	public Inventory() {
		mods = new int[0];
	}

	/// <summary>
	/// Copies field by field and gives the copy its own mods array, so changing one instance's mods
	/// leaves the other unchanged; copy.mods must not be null.
	/// </summary>
	public Inventory(Inventory copy) {
		inventory = copy.inventory;
		item = copy.item;
		slot = copy.slot;
		cslot = copy.cslot;
		sub_slot = copy.sub_slot;
		sub_item = copy.sub_item;
		location = copy.location;
		count = copy.count;
		mods = new int[copy.mods.Length];
		for (int i = 0; i < copy.mods.Length; i++)
			mods[i] = copy.mods[i];
		flags = copy.flags;
		expires = copy.expires;
	}

	/// <summary>
	/// Empty entry for a location and slot: item 0, count 0 and no mods.
	/// </summary>
	public Inventory(int loc, int slot) {
		inventory = 0;
		item = 0;
		location = loc;
		this.slot = slot;
		count = 0;
		mods = new int[0];
	}

	public int GetLevelUp()
	{
		// Returns the masked bits where they sit in flags, without shifting them.
		int levelup = flags & (int)InventoryFlags.LevelUpMask;
		return levelup;
	}

	public void SetLevelUp(int levelup)
	{
		// Values above 15 saturate by setting every mask bit. Otherwise the old level-up bits are
		// cleared first and the new value is masked in, so only bits inside the mask survive,
		// negative input included.
		if (levelup > 15)
			flags |= (int)InventoryFlags.LevelUpMask;
		else
		{
			flags &= ~(int)InventoryFlags.LevelUpMask;
			flags |= levelup & (int)InventoryFlags.LevelUpMask;
		}
	}

	// items that can be represented by a single ID from the items bundle

	public bool IsSimpleItem()
	{
		// An unknown id is logged and treated as simple, so ToCompositeItem falls back to the same
		// lookup and returns its null.
		Item i = ItemManager.instance.GetItem(item);
		if (i == null)
		{
			Util.DebugLogError("item " + item + " not found in arsenal!");
			return true;
		}
		if (i.baseitem > 0
			|| i.equip != null
			|| i.weapon != null)
			return false;
		return true;
	}

	public Item ToCompositeItem(int itemidx, List<int> talentmods)
	{
		// either its simple or composite

		if (IsSimpleItem()) 
			return ItemManager.instance.GetItem(item);


		// build an equip details
		Item i = ItemManager.instance.GetItem(item);
		// Stats come from the base item when there is one, but slot and level always come from
		// this item.
		Item baseitem = i;

		// Each level-up point raises the build level, e.g. an item of level 5 at +2 builds its
		// details at level 7.
		int levelup = GetLevelUp();

		// build a weapon details
		// each +x adds to the level for these calculations

		if (i.baseitem > 0)
		{
			baseitem = ItemManager.instance.GetItem(i.baseitem);
			if (baseitem == null)
				Util.DebugLog("Base item " + i.baseitem + " of item " + itemidx + " not found!");
		}

		Item x = new Item(i);
		x.item = itemidx;
		// After this swap the result carries the new index in item and this entry's item id in
		// baseitem.
		x.baseitem = item; // what the original item was based on

		if (baseitem.equip != null)
		{
			EquipDetails e = new EquipDetails(baseitem.equip, i.slot, i.level + levelup);
			// walk the mods, applying
			foreach (int m in this.mods)
			{
				// Mods apply in list order to the freshly built details, each at its own item
				// level.
				Item mod = ItemManager.instance.GetItem(m);
				mod.mod.ApplyToEquipDetails(e, mod.level);
			}
			x.equip = e;
		}

		if (baseitem.weapon != null)
		{
			WeaponDetails w = new WeaponDetails(baseitem.weapon, i.level + levelup, baseitem.rarity);
			// walk the mods, applying
			foreach (int m in mods)
			{
				Item mod = ItemManager.instance.GetItem(m);
				mod.mod.ApplyToWeaponDetails(w, mod.level);
			}
			w.weaponIndex = itemidx;
			x.weapon = w;
		}

		// The name is rebuilt from the mods and the level-up, not taken from the source item.
		x.name = GetName();

		return x;
	}

	public string GetName()
	{
		Item i = ItemManager.instance.GetItem(item);
		string name = string.Empty;
		if (i != null)	name = i.name;
		string suffix = string.Empty;
		string suffix2 = string.Empty;
		string prefix = string.Empty;

		foreach (int m in mods)
		{
			Item mod = ItemManager.instance.GetItem(m);
			string modname = mod.mod.prefix;
			if (string.IsNullOrEmpty(modname))
				continue;
			// The first character decides placement: '@' joins the main suffix with '-', '#' joins
			// the second suffix with " and ", and anything else becomes a prefix, with later
			// prefixes placed in front of earlier ones.
			switch (modname[0])
			{
				case '@': // suffix
					if (suffix == string.Empty) suffix = modname.Substring(1);
					else suffix = suffix + "-" + modname.Substring(1);
					break;
				case '#': // second suffix
					if (suffix2 == string.Empty) suffix2 = modname.Substring(1);
					else suffix2 = suffix2 + " and " + modname.Substring(1);
					break;
				default:
					if (prefix == string.Empty) prefix = modname;
					else prefix = modname + " " + prefix;
					break;
			}
		}
		// E.g. item "Sword" with mods "Sharp", "@Wolf" and "#Storm" at level-up 2 becomes "Sharp
		// Sword of the Wolf's Storm +2"; with only "#Storm" it becomes "Sword of Storm".
		if (prefix != string.Empty)
			name = prefix + " " + name;

		if (suffix != string.Empty)
		{
			name = name + " of the " + suffix;
			if (suffix2 != string.Empty)
				name = name + "'s " + suffix2;
		}
		else if (suffix2 != string.Empty)
			name = name + " of " + suffix2;

		int levelup = GetLevelUp();
		if (levelup != 0)
			name = name + " +" + levelup;
		return name;
	}

	internal bool IsTheSameItemAs(Inventory compare)
	{
		// True only when the ids match and both items are simple, so composite items never match,
		// even exact copies.
		if (this.item == compare.item)
		{
			// assume simple items for now
			if (this.IsSimpleItem() && compare.IsSimpleItem())
				return true;
		}
		return false;
	}

	internal static bool IsIngameLocation(int loc)
	{
		// Only these four locations count as in-game.
		if (loc == (int)Inventory.InventoryLocation.SKATER
			|| loc == (int)Inventory.InventoryLocation.HAND
			|| loc == (int)Inventory.InventoryLocation.SKIN
			|| loc == (int)Inventory.InventoryLocation.SWAP)
			return true;
		return false;
	}

}
