using UnityEngine;


public class ProgressionSpawner : MonoBehaviour
{
	public Transform debugProgressionPrefab;   // used when we need to jump instantly into a level
	public int 		 debugProgressionArtIndex =-1;

	public Transform[] artElements;
	public Transform persistentDataPrefab;
	public Transform mainCameraPrefab;
	public Transform uiSystemPrefab;

	public static ProgressionSpawner instance{
		get{return Singleton<ProgressionSpawner>.instance;}
	}

	
	public void Start()
	{
		SetupArtElements(-1);

		if (MainStage.instance!=null){NukeProgression(MainStage.instance.transform);}	  // here to catch in this level restarts

		// hacky spawn of essentials
		if (UISystem.instance==null)	Instantiate(uiSystemPrefab,transform.position,transform.rotation);
		if (Camera.main==null) 			Instantiate(mainCameraPrefab,transform.position,transform.rotation);



		/// sometimes the persistant data isnt set up, so do it here
		if (PersistentData.instance==null) 
		{
			FREEFALL.DEBUG									= true;
			Instantiate(persistentDataPrefab,transform.position,transform.rotation);
			if (PersistentData.instance != null)
			{

				PersistentData.instance.debugLevel				= Application.loadedLevelName;
				PersistentData.instance.debugProgression		= debugProgressionPrefab.name;
				PersistentData.instance.debugArtIndex			= debugProgressionArtIndex;
				PersistentData.instance.useDebugLevel 			= true;
				PersistentData.instance.loadStraightIntoLevel	= true;	
			
				PersistentData.instance.Initialize();

				ShellManager.instance.NameOfFirstPage			= "InGameHud";

				// default board for prototyping
				if (PersistentData.instance.theBoardInv == null) PersistentData.instance.SetBoard(3504);
			}


		}



		// hacky load:
		SpawnProgression();
		
				
		
		
		// Start controlling
		PersistentData.ChangeGameState(GameState.Active);

		
	}
		
		
	void SpawnProgression()
	{

		
		string progressionPrefabName 		= 	PersistentData.instance.nextProgression;
		int    nextArtIndex					=	PersistentData.instance.nextArtIndex;
		SetupArtElements(nextArtIndex);
		
	
		
		if (!string.IsNullOrEmpty(progressionPrefabName))
		{
			
			Util.DebugLog("Loading progression prefab \""+progressionPrefabName+"\"");
			// Send level name screen view	
			Analytics.Screen(progressionPrefabName);
			
			// Initialize Asset Manager
			AssetManager.instance.Initialize();
			
			// get the prefab from the asset manager
			Transform spawnMe = AssetManager.instance.GetPrefab( progressionPrefabName );

			// spawn into mission prefab to start doing stuff
			if (spawnMe==null) 
			{
				Util.DebugLogError("Error, unable to find progression prefab \""+progressionPrefabName+"\" in AssetManager, aborting.");
				return;
			}
			Transform spawnedTrans = (Transform)Instantiate(spawnMe,transform.position,transform.rotation);
			if (spawnedTrans !=null) 
			{
				spawnedTrans.parent = null;
				spawnedTrans.name   = progressionPrefabName +" (Spawned)";
			}
			
		}
	}

	void SetupArtElements(int idx)
	{
		if (artElements == null)
		{
			return ;
		}

		for (int count = 0; count < artElements.Length; ++count)
		{
			if (artElements[count] == null)
			{
				continue ;
			}

			if (count == idx)
			{
#if UNITY_3_5
				artElements[count].gameObject.SetActiveRecursively(true);
#else
				artElements[count].gameObject.SetActive(true);
#endif
			}
			else
			{
#if UNITY_3_5
				artElements[count].gameObject.SetActiveRecursively(false);
#else
				artElements[count].gameObject.SetActive(false);
#endif
			}
		}
	}

	void NukeProgression(Transform obj)
	{
		foreach (Transform child in  obj) 
		{
			NukeProgression(child);
		}
		
		Destroy (obj.gameObject);
		Singleton<MainStage>.ClearInstance();
		
	}

	void OnApplicationQuit()
	{
		// make sure to clean up here
		Pool.DestroyAllPools();
	}
}
