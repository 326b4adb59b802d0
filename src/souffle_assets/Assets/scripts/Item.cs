/*
 * Serializable item record holding general, store, visual and slot data, plus one reference for
 * each kind of detail. It has a copy constructor and five IComparer factories for price, level and
 * store-position order. It implements IComparable by name, and three counters read the modslots
 * enum.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Item : System.IComparable
{

    //General info
    public int item;
    public int sub_item = -1;
    public int baseitem;
    public string name;
    public string description;
    public StorePosition storeposition;
    public Rarity rarity;
    public Binding binding;
    public int level = 1;
    public int stacksize = 1;

    //Trades and cash
    public int price;
    public float cashprice = 0f;
    public string itunesid = "";
    public int monetaryValue = 0;

    //Visuals
    public string icon;
    public string iconAlt;
    public string collectible;

    //character visuals
    public string model;
    public string prop;
    public string texture;
    public string material;
    public string animation;

    //Generic item stats
    public CharacterSlot slot = CharacterSlot.None;
    public CharacterSlot sub_slot = CharacterSlot.None;
    public CharacterSlot sub_slot2 = CharacterSlot.None;
    public ModSlots modslots;
    public bool is_male = true;

    //Item-specific info

    public BoardStatDetails board;
    public TrickDetails trick;
    public WeaponDetails weapon;
    public EquipDetails equip;
    public ShipDetails shippart;
    public ModDetails mod;
    public UseDetails use;

    public Item()
    {
    }

    public Item( Item copy )
    {
        // The copy gets item 0 rather than the source's value.
        item = 0;
        sub_item = copy.sub_item;
        baseitem = copy.baseitem;

        name = copy.name;
        description = copy.description;

        rarity = copy.rarity;
        binding = copy.binding;

        price = copy.price;
        cashprice = copy.cashprice;
        itunesid = copy.itunesid;

        icon = copy.icon;
        iconAlt = copy.iconAlt;
        collectible = copy.collectible;

        model = copy.model;
        prop = copy.prop;
        texture = copy.texture;
        material = copy.material;
        animation = copy.animation;

        level = copy.level;
        stacksize = copy.stacksize;

        slot = copy.slot;
        sub_slot = copy.sub_slot;
        sub_slot2 = copy.sub_slot2;
        storeposition = copy.storeposition;
        modslots = copy.modslots;

        is_male = copy.is_male;
        // Detail objects are copied by reference, so the copy and the source share the same board,
        // trick, weapon, equip, ship, mod and use instances.
        board = copy.board;
        trick = copy.trick;
        weapon = copy.weapon;
        equip = copy.equip;
        shippart = copy.shippart;
        mod = copy.mod;
        use = copy.use;
    }

    /// <summary>
    /// Higher price first: with prices 5 and 10, Compare(5, 10) returns 1, so 10 sorts ahead. The
    /// casts throw InvalidCastException for non-Item arguments, and a null argument throws on the
    /// field access.
    /// </summary>
    public static System.Collections.IComparer SortPriceDescending() { return new SortPriceDescendingHelper(); }
    private class SortPriceDescendingHelper : System.Collections.IComparer
    {
        public int Compare( object a, object b ) 
        {
            Item itemA = (Item)a;
            Item itemB = (Item)b;

            if (itemA.price < itemB.price)
                return 1;
            else if (itemA.price > itemB.price)
                return -1;
            else
                return 0;
        }
    }

    /// <summary>
    /// Highest level first, following the same pattern as the price comparer.
    /// </summary>
    public static System.Collections.IComparer SortLevelDescending() { return new SortLevelDescendingHelper(); }
    private class SortLevelDescendingHelper : System.Collections.IComparer
    {
        public int Compare(object a, object b)
        {
            Item itemA = (Item)a;
            Item itemB = (Item)b;

            if (itemA.level < itemB.level)
                return 1;
            else if (itemA.level > itemB.level)
                return -1;
            else
                return 0;
        }
    }

    /// <summary>
    /// Orders by the underlying value of the storeposition enum, largest first;
    /// SortFeaturedAscending below is its exact reverse.
    /// </summary>
    public static System.Collections.IComparer SortFeaturedDescending() { return new SortFeaturedDescendingHelper(); }
    private class SortFeaturedDescendingHelper : System.Collections.IComparer
    {
        public int Compare(object a, object b)
        {
            Item itemA = (Item)a;
            Item itemB = (Item)b;

            if (itemA.storeposition < itemB.storeposition)
                return 1;
            else if (itemA.storeposition > itemB.storeposition)
                return -1;
            else
                return 0;
        }
    }

    public static System.Collections.IComparer SortFeaturedAscending() { return new SortFeaturedAscendingHelper(); }
    private class SortFeaturedAscendingHelper : System.Collections.IComparer
    {
        public int Compare(object a, object b)
        {
            Item itemA = (Item)a;
            Item itemB = (Item)b;

            if (itemA.storeposition > itemB.storeposition)
                return 1;
            else if (itemA.storeposition < itemB.storeposition)
                return -1;
            else
                return 0;
        }
    }

    /// <summary>
    /// Lowest level first: levels 3 and 7 give Compare(3, 7) = -1, so 3 sorts ahead.
    /// </summary>
    public static System.Collections.IComparer SortLevelAscending() { return new SortLevelAscendingHelper(); }
    private class SortLevelAscendingHelper : System.Collections.IComparer
    {
        public int Compare(object a, object b)
        {
            Item itemA = (Item)a;
            Item itemB = (Item)b;

            if (itemA.level > itemB.level)
                return 1;
            else if (itemA.level < itemB.level)
                return -1;
            else
                return 0;
        }
    }

    /// <summary>
    /// Explicit implementation, so it is reached only through an IComparable reference, such as the
    /// default comparer used by Array.Sort. It orders by name with culture-sensitive
    /// string.Compare, and a null name sorts before any other.
    /// </summary>
    int System.IComparable.CompareTo( object obj ) 
    {
        Item b = (Item)obj;

        return string.Compare(name, b.name);
    }

	/// <summary>
	/// Returns how many M letters the name of the modslots value holds, so MMSA gives 2. Values not
	/// listed, such as S or SSA, give 0.
	/// </summary>
	internal int GetModCount()
	{
		switch (modslots)
		{
		case ModSlots.MMMS:
		case ModSlots.MMMSS:
		case ModSlots.MMMSSS:
		case ModSlots.MMMA:
		case ModSlots.MMMSA:
		case ModSlots.MMMSSA:
			return 3;

		case ModSlots.MMS:
		case ModSlots.MMSS:
		case ModSlots.MMSSS:
		case ModSlots.MMA:
		case ModSlots.MMSA:
		case ModSlots.MMSSA:
		case ModSlots.MMSSSA: //even with 3 sockets, must remember <= 2 mods rule
			return 2;

		case ModSlots.MS:
		case ModSlots.MSS:
		case ModSlots.MSSS:
		case ModSlots.MA:
		case ModSlots.MSA:
		case ModSlots.MSSA:
		case ModSlots.MSSSA: //even with 3 sockets, must remember <= 2 mods rule
			return 1;
		}

		return 0;
	}

	/// <summary>
	/// Counts the S letters instead: MSSA gives 2 and MMSSSA gives 3. Values with no S, such as MA,
	/// fall through to 0.
	/// </summary>
	internal int GetSocketCount()
	{
		switch (modslots)
		{
		case ModSlots.S:
		case ModSlots.MS:
		case ModSlots.MMS:
		case ModSlots.MMMS:

		case ModSlots.SA:
		case ModSlots.MSA:
		case ModSlots.MMSA:
		case ModSlots.MMMSA:
			return 1;

		case ModSlots.SS:
		case ModSlots.MSS:
		case ModSlots.MMSS:
		case ModSlots.MMMSS:

		case ModSlots.SSA:
		case ModSlots.MSSA:
		case ModSlots.MMSSA:
		case ModSlots.MMMSSA:
			return 2;

		case ModSlots.SSS:
		case ModSlots.MSSS:
		case ModSlots.MMSSS:
		case ModSlots.MMMSSS:

		case ModSlots.SSSA:
		case ModSlots.MSSSA:
		case ModSlots.MMSSSA:
			return 3;
		}

		return 0;
	}

	/// <summary>
	/// Returns 1 for the listed values, whose names all end in A, and 0 for any other value.
	/// </summary>
	internal int GetAmmoCount()
	{
		switch (modslots)
		{
		case ModSlots.SA:
		case ModSlots.SSA:
		case ModSlots.SSSA:

		case ModSlots.MA:
		case ModSlots.MMA:
		case ModSlots.MMMA:

		case ModSlots.MSA:
		case ModSlots.MMSA:
		case ModSlots.MMMSA:

		case ModSlots.MSSA:
		case ModSlots.MMSSA:
		case ModSlots.MMMSSA:

		case ModSlots.MSSSA:
		case ModSlots.MMSSSA:
			return 1;
		}

		return 0;
	}
}
