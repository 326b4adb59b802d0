/*
 * Editor-only upkeep: each frame in edit mode it gives every object tagged with a TagNames name a
 * TagComponent holding that value. It then destroys any TagComponent whose object's tag no longer
 * matches its tagName.
 */
using UnityEngine;


[ExecuteInEditMode]
class TagController : MonoBehaviour
{
	#region Methods
	
	void CreateTagComponents( TagComponent.TagNames tagName )
	{
		GameObject[] tagObjs = GameObject.FindGameObjectsWithTag( tagName.ToString() );
		if ( tagObjs != null ) 
		{
			for ( int i = 0; i < tagObjs.Length; ++i ) 
			{
				TagComponent tagComp = tagObjs[i].GetComponent<TagComponent>();
				if ( tagComp == null )
				{
					tagComp = tagObjs[i].AddComponent<TagComponent>();
				}
				tagComp.tagName = tagName;
			}
		}
	}
	
	#endregion
	
	#region Unity Methods
	
	
	public void Start()
	{
		// Disabling here means Update runs only in the editor outside play mode.
		if ( !Application.isEditor || Application.isPlaying )
		{
			enabled = false;	
		}
	}
	
	public void Update ()
	{
		for ( TagComponent.TagNames tagName = TagComponent.TagNames.Rail; tagName < TagComponent.TagNames.NumTagNames; ++tagName )
		{
			CreateTagComponents( tagName );
		}
		
		TagComponent[] comps = (TagComponent[])FindObjectsOfType(typeof(TagComponent));
		for ( int i = 0; i < comps.Length; ++i ) 
		{
			if ( comps[i].tag != comps[i].tagName.ToString() )
			{
				// DestroyImmediate is used because Destroy cannot be used in edit mode.
				DestroyImmediate( comps[i] ); 
			}
		}
	}
	
	#endregion
}
