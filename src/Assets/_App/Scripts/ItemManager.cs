/*
 * Loads the item catalogue and character builds from JSON resources once and sorts the items by
 * item number. It then answers lookups by number, name and slot. Initialize does its work only
 * once, and Start and the slot queries both call it, so any of them may run first. GetItem finds
 * an item with a binary search that depends on the ascending sort done in LoadItems. Numbers from
 * -500 downward skip that search and index compositeItems instead, which GetInventoryItem and
 * AddCompositeItem fill.
 */
using System.Collections.Generic;
using UnityEngine;



public class ItemManager : MonoBehaviour
{
	private delegate bool ItemFilter(Item item);
	
	public Item[] items;
	/// <summary>
	/// Copy of items reordered with Item.SortPriceDescending's comparer. The items array itself
	/// stays in item-number order, which GetItem needs.
	/// </summary>
	public Item[] sorteditems; // alternative sorting
	/// <summary>
	/// Indexed by CompositeItemToListIdx. Entries may be null where AddCompositeItem padded the
	/// list.
	/// </summary>
	public List<Item> compositeItems;
	
	/// <summary>
	/// Refers to the first build's items array itself, so a change made through either one shows in
	/// both.
	/// </summary>
	public Inventory[] inventory;
	
	public Build[] builds;
		
	private bool initialized = false;
	
	public static ItemManager instance
	{
		get
		{
			return Singleton<ItemManager>.instance;
		}
	}
	
	private void Start()
	{
		Initialize();
	}
	
	
	public void Initialize()
	{
		if (initialized) return;
		
		// Items already assigned in the inspector are used as they are, and they skip both the
		// load and the sort.
		if((items == null) || (items.Length == 0))
		{
			LoadItems();
		}
		
		// A new list is made on first initialization, so composite ids handed out by an earlier
		// ItemManager do not carry over.
		compositeItems = new List<Item>(32);
		initialized = true;
	}
	
	private void LoadItems()
	{				
		ItemsWrapper itemsWrapper = Util.ResourcesLoad("items.json.txt", typeof(ItemsWrapper)) as ItemsWrapper;
		
		ItemImport itemImport = itemsWrapper.itemImport;			
		items = itemImport.itemlist;
		
		BuildsWrapper buildsWrapper = Util.ResourcesLoad("builds.json.txt", typeof(BuildsWrapper)) as BuildsWrapper;
		builds = buildsWrapper.builds;
				
		for(int i=0; i<items.Length; i++)
		{
			if(items[i].itunesid != null && items[i].itunesid.Length != 0)
			{
				// Only non-empty ids get the package prefix. Null or empty ids are left unchanged.
				items[i].itunesid = "com.galrarex.summitxsnowboard.normal.tryandbuy.google.global.android.common." + items[i].itunesid;
			}
			
			if(items[i].trick != null)
			{
				if(items[i].trick.trickSlot == TrickSlot.Standard)
				{
					//demo price change
					items[i].price = -1;
				}
			}
		}
		
		// Runs after the prices are adjusted above and before the sort.
		PurchaseManager.instance.RestorePurchases();
		
		System.Array.Sort<Item>(items, ItemSort);
		
		for(int i=0; i<builds.Length; i++)
		{
			for(int j=0; j<builds[i].items.Length; j++)
			{
				// A build entry whose character slot is not None has its numeric slot overwritten
				// with that enum's value.
				if(builds[i].items[j].cslot != CharacterSlot.None) builds[i].items[j].slot = (int) builds[i].items[j].cslot;
			}
		}
		
		inventory = builds[0].items;	
				
		//set weapon item numbers
		for(int i=0; i<items.Length; i++)
		{
			if(items[i].weapon != null)
			{
				// Each weapon's index is its item number, not its position in the array.
				items[i].weapon.weaponIndex = items[i].item;
			}
		}
		
		sorteditems = new Item[items.Length];
		System.Array.Copy(items, sorteditems, items.Length);
		System.Array.Sort(sorteditems, Item.SortPriceDescending());
	}
	
	
	public static int ItemSort(Item a, Item b)
	{
		// Sorts ascending by item number. For example, a=7 and b=3 gives 4, so item 3 comes first.
		return a.item - b.item;
	}
	
	public static int ObjectSort(Object a, Object b)
	{
		return string.Compare(a.name, b.name);
	}
	
	//item, default to fail
	public int GetIndexOfNamedItem(string name)
	{
		for(int i=0; i<items.Length; i++)
		{
			if(items[i].name == name)
			{
				return items[i].item;
			}
		}
		// -1 means no item has that name. When several match, the first one wins.
		return -1;
	}
	
	public int GetArrayPosOfNamedItem(string name)
	{
		// An empty name and an unknown name both give position 0, so the first item is the
		// fallback.
		if(name == string.Empty) return 0;
		
		for(int i=0; i<items.Length; i++)
		{
			if(items[i].name == name)
			{
				return i;
			}
		}
		return 0;
	}
	
	public int GetNextWeaponFromName(string name)
	{
		// Walks forward from the named item and wraps at the end. With 5 items and a start at 3 it
		// checks 4, 0, 1, 2 and then 3, so the start item is tried last. Returns an item number,
		// not a position.
		int itemStart = GetArrayPosOfNamedItem(name);
		
		for(int i=0; i<items.Length; i++)
		{
			itemStart++;
			if(itemStart >= items.Length)
			{
				itemStart = 0;
			}
			
			if(items[itemStart].weapon != null) return items[itemStart].item;
		}
		return -1;		
	}
	
	public int GetPreviousWeaponFromName(string name)
	{
		int itemStart = GetArrayPosOfNamedItem(name);
		
		for(int i=0; i<items.Length; i++)
		{
			// Mirror of GetNextWeaponFromName: it steps backward and wraps to the last position.
			itemStart--;
			if(itemStart < 0)
			{
				itemStart = Mathf.Max(0, items.Length - 1);
			}
			
			if(items[itemStart].weapon != null) return items[itemStart].item;
		}
		return -1;		
	}
	
	public List<Item> GetAllItemsWithMonetaryValue()
	{
		Initialize();
		
		if (items == null || items.Length == 0)
		{
			Util.DebugLogError("Empty Items");
			// An empty catalogue gives null, while a catalogue with no priced items gives an empty
			// list.
			return null;
		}
		
		List<Item> ret = new List<Item>();
		for (int i = 0; i < items.Length; ++i)
		{
			if (items[i].monetaryValue > 0)
			{
				ret.Add(items[i]);
			}
		}
		
		return ret;
	}	
	
	public List<Item> GetAllItemsOfType(CharacterSlot slot)
	{
		Initialize();
		
		if (items == null || items.Length == 0)
			return null;
		
		List<Item> ret = new List<Item>();
		for (int i = 0; i < items.Length; ++i)
		{
			if (items[i].slot == slot)
			{
				ret.Add(items[i]);
			}
		}		
		
		return ret;
	}	
	
	
	public Item GetItem(int itemno)
	{
		if(items == null) 
		{
			Util.DebugLog("items == null");
			return null;
		}
		
		if(items.Length == 0) 
		{
			Util.DebugLog("items.Length == 0");
			return null;
		}
		
		// Item number 0 is treated as no item.
		if(itemno == 0) // invalid item
		{
			Util.DebugLog("itemno == 0");
			return null;
		}
		
		// if it's a composite item
		if(IsCompositeItem(itemno))
		{
			return compositeItems[CompositeItemToListIdx(itemno)];
		}
		
		
		// start and limit are exclusive bounds, and a halflen of 0 means they are adjacent, so the
		// number is absent. For items 1,3,5,7 and itemno 5: with start -1 and limit 4 it probes
		// position 1 (3 is less than 5, so start becomes 1), then probes 1+1=2 and returns that
		// item.
		int start = -1;
        int limit = items.Length;
        do
        {
             int halflen = ((limit - start) / 2);

            if (halflen == 0) // item not found
			{
				return null;
			}
				
            halflen += start;
			
            if (items[halflen].item == itemno)
			{	
				return items[halflen];
			}
				
            else if (items[halflen].item < itemno)
                start = halflen;
            else
                limit = halflen;
        }
        while (true);
	}
	
	
	public static bool IsCompositeItem(int itemIdx)
	{
		// Every number at or below -500 counts as a composite id.
		if(itemIdx <= -500) return true;
		return false;
	}
	
	
	//returns index in list of composite items
	public static int CompositeItemToListIdx(int itemIdx)
	{
		// Inverse of CompositeListToItemIdx: id -500 maps to list index 0 and id -503 maps to 3.
		return -(itemIdx + 500);
	}
	
	public static int CompositeListToItemIdx(int listIdx)
	{
		return -(listIdx + 500);
	}
	
	
	public int GetInventoryItem(Inventory inv, List<int> talentmods)
	{
		// simple item
		if(inv.IsSimpleItem() || IsCompositeItem(inv.item))
		{
			return inv.item;
		}
		
		// composite item
		int newidx = CompositeListToItemIdx(compositeItems.Count);
		Item i = inv.ToCompositeItem(newidx, talentmods);
		compositeItems.Add(i);
		i.item = newidx;
		return i.item; // composite item id is always negative
	}
	
	public void AddCompositeItem(Inventory inv, int id, List<int> talentmods)
	{
		Item i = inv.ToCompositeItem(id, talentmods);
		int idx = CompositeItemToListIdx(id);
		
		// Pads with nulls so an id can be stored at its own index even when lower indices are not
		// filled yet.
		while(idx >= compositeItems.Count)
		{
			compositeItems.Add(null);
		}
		
		compositeItems[idx] = i;
		i.item = id;
	}
	
	
	private Item GetRandomItem(int minlevel, int maxlevel, ItemFilter filter)
	{

		Item retval = null;
		int len = 1;
		
		foreach (Item i in items)
		{			
			if(filter(i))
			{
				// Reservoir choice: the nth match replaces the current pick with chance 1/n, so
				// every match is equally likely. With no match the result is null.
				if(Random.value < (1F/len))
					retval = i;
				++len;
			}
		}
		
		return retval;
	}
	
	private bool MantPartFilter(Item item)
	{
		// Matches item numbers 500 through 599.
		if(item.item >= 500 && item.item < 600)
			return true;
		return false;
	}

	private bool MatFilter(Item item)
	{
		if(item.item >= 600 && item.item < 700)
			return true;
		return false;
	}

	
	private bool GearFilter(Item item)
	{

		return false;
	}


}
