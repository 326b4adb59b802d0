//==================================
// local enums
//==================================
public enum CharacterSlot
{
	None = -1,
	Head = 0,
	Torso,
	Hands,
	Bottoms,
	Back,
	Tops,
	Eyes,
	Board,
	Wheels,
	Trucks,
	Hats,
	Shoes,
	Hair,
	Faces,
	Tank,
	TShirt,
	MidSleeve,
	LongSleeve,
	MidLengthShorts,
	ShortShorts,
	ShortsSocks,
	Capri,
	HatHair,
	HoodieHair,
	HatAndHoodieHair,
	Gear,
	Sunglasses,
	Buffs,
	SubItem,
	Trick,
	BoardSkin,
	All
}
