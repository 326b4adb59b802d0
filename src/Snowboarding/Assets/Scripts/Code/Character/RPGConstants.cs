public class RPGConstants 
{
    /// <summary>
    /// Returns true if 'itemNum' is in the specified character slot.
    /// 'Gear' slot items may also be equipped to other gear slots.
    /// Returns false when 'itemNum' is invalid.
    /// </summary>
	public static bool IsSlot(int itemNum, CharacterSlot slot)
	{
	    ItemManager itemManager = ItemManager.instance;
        if (itemManager == null)
            return false;

        Item item = itemManager.GetItem(itemNum);
        if (item == null)
            return false;

        bool ret = false;
        if (item.slot == slot) // if it's the slot give back, return true;
            ret = true;
        else if (slot == CharacterSlot.Gear) // gear exception (see doc section)
        {
            // Asking for Gear also accepts items whose own slot is Head, Torso, Hands, Bottoms or
            // Tops.
            switch (item.slot)
            {
                case CharacterSlot.Head:
                case CharacterSlot.Torso:
                case CharacterSlot.Hands:
                case CharacterSlot.Bottoms:
                case CharacterSlot.Tops:
                case CharacterSlot.Gear:
                    ret = true;
                    break;
            }
        }
        else if (((int)slot) > -1 && ((int)slot) < 31) // anything we can buy from the item manager is valid to wear
            ret = true;

        return ret;
	}
}
