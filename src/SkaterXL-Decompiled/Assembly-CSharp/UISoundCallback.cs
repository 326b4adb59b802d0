/// <summary>
/// Handler that receives a UI sound event value and returns nothing.
/// </summary>
public delegate void UISoundCallback(UISoundEvent e);
