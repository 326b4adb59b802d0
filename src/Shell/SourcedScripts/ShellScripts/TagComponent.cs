/*
 * Marks a GameObject with one TagNames value and offers static queries that classify objects by
 * it; an object without the component answers false to each query. TagController keeps tagName in
 * step with the Unity tag in the editor.
 */
using UnityEngine;


public class TagComponent : MonoBehaviour 
{
	
	public enum TagNames
	{
		Rail=0,
		NoRide,
		RailNoRide,
		Curb,
		NoRideOrRoll,
		NumTagNames,
	}
	
	public TagNames tagName;
	
	public static bool IsNoRideOrRoll( GameObject obj )
	{
		TagComponent comp = obj.GetComponent<TagComponent>();	
		if ( comp == null ) 
			return false;
		
		if ( comp.tagName == TagNames.NoRideOrRoll )
			return true;
			
		return false;
	}
	
	public static bool IsCurb( GameObject obj )
	{
		if ( obj == null )
			return false;
			
		TagComponent comp = obj.GetComponent<TagComponent>();	
		if ( comp == null ) 
			return false;
		
		if ( comp.tagName == TagNames.Curb )
			return true;
			
		return false;
	}
	
	/// <summary>
	/// Curb and RailNoRide count as rails too, so this is true for three values.
	/// </summary>
	public static bool IsRail( GameObject obj )
	{
		TagComponent comp = obj.GetComponent<TagComponent>();	
		if ( comp == null ) 
			return false;
		
		if ( comp.tagName == TagNames.Rail )
			return true;
		
		if ( comp.tagName == TagNames.RailNoRide )
			return true;
		
		if ( comp.tagName == TagNames.Curb )
			return true;
			
		return false;
	}
	
	/// <summary>
	/// Returns true for NoRide, RailNoRide and NoRideOrRoll.
	/// </summary>
	public static bool IsNoRide( GameObject obj )
	{
		TagComponent comp = obj.GetComponent<TagComponent>();	
		if ( comp == null ) 
			return false;
		
		if ( comp.tagName == TagNames.NoRide )
			return true;
		
		if ( comp.tagName == TagNames.RailNoRide )
			return true;
			
		if ( comp.tagName == TagNames.NoRideOrRoll )
			return true;
			
		return false;
	}

}
