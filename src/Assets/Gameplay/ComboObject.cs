/*
 * Pairs a Unity GameObject with a TrickMultType value.
 */
using UnityEngine;

public class ComboObject {
	
	internal GameObject obj;
	internal TrickMultType type;
}
