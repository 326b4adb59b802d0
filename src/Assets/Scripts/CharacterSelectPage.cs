/*
 * Lets the player pick one of two characters through a pair of radio buttons whose array index is
 * stored as selectedCharacter. Activate wires the buttons and the callback, and OnScreenEnable
 * syncs the pressed button with the save data. CharacterSelectCallback applies a changed index by
 * rebuilding the inventory from that character's build and resetting the idle animation. The Buy
 * button is hidden here and its handlers only log.
 */
using UnityEngine;

public class CharacterSelectPage : ShellPage {

	#region Variables 
	
	/// <summary>
	/// A button's index in this array is the character number written to the save data.
	/// </summary>
	private UIElement[] genderButtons = new UIElement[2];
	
	private bool useGenderButtons = true;
	#endregion
	public override void Activate(string overrideStartState){
		genderButtons[0] = ScreenElement["MaleButton"];
		genderButtons[1] = ScreenElement["FemaleButton"];
		genderButtons[0].analyzeThis = true;
		genderButtons[1].analyzeThis = true;
		genderButtons[0].SetEnabled(useGenderButtons);
		genderButtons[1].SetEnabled(useGenderButtons);
		
		// The saved character index decides which button starts on.
		UIUtils.MakeRadioGroup(SaveDataInterface.curSaveData.selectedCharacter, genderButtons);
		
		ScreenElement.AddCallback(CharacterSelectCallback);
		
		base.Activate(overrideStartState);
	}
	
	// Called whenever the state changes to enable and show the elements of our screen
	public override void OnScreenEnable () {
		base.OnScreenEnable ();

		UIMobilePersistentMenu.buyButtonClicked += BuyButtonClicked;
		UIMobilePersistentMenu.selectButtonClicked += SelectButtonClicked;
		
		// find which gender is selected and call our callback to simulate the click
		for(int t = 0; t < genderButtons.Length; t++){
			if(t == SaveDataInterface.curSaveData.selectedCharacter){
				// Here t equals selectedCharacter, so the callback's change branch is skipped;
				// SetOn is what shows the saved button as on.
				CharacterSelectCallback(genderButtons[t], UIEvent.ButtonOnChanged);
				genderButtons[t].SetOn(true);
				break;
			}
		}
		
		ShellCameraManager.SetCameraPosition(ShellCameraPosition.CharacterMenu);

		UIMobilePersistentMenu.instance.SetBuyButtonToSelect();
		// Character choice is free, so only the back button is offered.
		UIMobilePersistentMenu.instance.ToggleBuyButton(false);
		UIMobilePersistentMenu.instance.ToggleBackButton(true);
		
		Analytics.Screen("CharacterSelect");
	}

	public override void OnScreenDisable () {
		// auto saves your selections
		SaveDataInterface.Save();
		
		base.OnScreenDisable();

		UIMobilePersistentMenu.buyButtonClicked -= BuyButtonClicked;
		UIMobilePersistentMenu.selectButtonClicked -= SelectButtonClicked;
	}
	
	protected override void LoadSecondaryAssets () {
		if(ItemManager.instance == null) return;
		
		ItemManager.instance.Initialize();
		
		if(ItemManager.instance.builds == null) return;
		
		// Walks every build's items and resolves each through ItemManager and AssetManager,
		// skipping null builds, null item arrays and items the manager does not know.
		for(int i = 0; i < ItemManager.instance.builds.Length; i++){
			if(ItemManager.instance.builds[i] == null) continue;
			if(ItemManager.instance.builds[i].items == null) continue;
			
			for(int j = 0; j < ItemManager.instance.builds[i].items.Length; j++){
				Item item = ItemManager.instance.GetItem(ItemManager.instance.builds[i].items[j].item);
				
				if(item != null){
					Material material = AssetManager.instance.GetMaterial(item.material);
					Transform model = AssetManager.instance.GetPrefab(item.model);
				}
			}
		}
	}
	
	public void BuyButtonClicked(){
		Util.DebugLog("CharacterSelect: Buy button clicked");
	}
	
	public void SelectButtonClicked(){
		Util.DebugLog("CharacterSelect: Select button clicked");
	}

	public void BackButtonClicked()
	{
		if (!isActive)
			return;
		
		Util.DebugLog("CharacterSelect: Back button clicked");
		ShellManager.instance.GoBackShellScreenIgnoreStates();
	}

	/// <summary>
	/// Maps the element to its index in genderButtons, or -1 for any other element. Only a real
	/// change of character touches the save data, inventory and analytics; re-sending the current
	/// index still returns true as handled.
	/// </summary>
	public bool CharacterSelectCallback( UIElement element, UIEvent ev ) {
		if(ev == UIEvent.ButtonOnChanged){
			int character = -1;
			for(int t = 0; t < genderButtons.Length; t++){
				if(element == genderButtons[t]){
					character = t;
					break;
				}
			}
			
			if(character != -1 && character != SaveDataInterface.curSaveData.selectedCharacter){
				SaveDataInterface.curSaveData.selectedCharacter = character;
				PersistentData.instance.SetInventoryFromBuild(character);
				ShellCharacterManager.instance.RefreshInventory();
				ShellCharacterManager.instance.animManager.SetIdleAnim("CharacterSelect");

				Analytics.Event("SelectedCharacter", character.ToString());
			}
			
			return true;
		}
		
		return false; 
	}
}
