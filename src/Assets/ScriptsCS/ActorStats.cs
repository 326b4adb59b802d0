/*
 * Builds the actor's visible body from an inventory list. SetupFromInventory first rewrites which
 * arm, leg, hand and shoe entries are equipped so they match the torso, the bottom and whether a
 * weapon is held. It then destroys every SkinnedMeshRenderer in the hierarchy but the first and
 * merges the chosen pieces into that renderer. Each piece is instantiated from a prefab, its
 * submeshes, materials and matching bones are collected, and the copy is destroyed. Two material
 * arrays are kept, normal and outline copies, and SetMaterialsOutline and SetMaterialsNormal
 * switch the renderer between them.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Actor Components/Actor Stats")]
public class ActorStats : MonoBehaviour {
	
	public static ActorStats instance {
		get { return Singleton<ActorStats>.instance; }
	}	
	
	protected ActorBase actor;
	
	private SkinnedMeshRenderer myRenderer;
	private Material[] materials = new Material[]{};
	private Material[] outlineMaterials = new Material[]{};
	
	public void BuildModelFromInventory(IList<Inventory> inventory) {
		// When a board skin is set, it replaces the material of whatever item sits in the Board
		// slot.
		Item signatureSkin = PersistentData.instance.theBoardSkinItem;
		var instances = new List<CombineInstance>();
		var bones = new List<Transform>();
		var transforms = gameObject.GetComponentsInChildren<Transform>();
		var newMaterials = new List<Material>();
		
		foreach (var item in inventory) {
			// Only Equiped and Sports entries are drawn; entries in any other location are
			// ignored.
			if (item.location != InventoryType.Equiped && item.location != InventoryType.Sports) {
				continue;
			}
			
			Item theItem = item.ToCompositeItem(0, null);
			if (item.slot == (int)CharacterSlot.Board && signatureSkin != null) {
				theItem.material = signatureSkin.material;
			}
			
			// An equipped item is hidden when any Sports entry uses the same slot, so the sports
			// piece is drawn in its place.
			bool hideItem = false; 
			if (item.location == InventoryType.Equiped) {
				foreach (var search in inventory) {
					if (search.location == InventoryType.Sports && search.slot == item.slot) {
						hideItem = true;
					}
				}
			}
			
			// Items with no model name add nothing to the combined mesh.
			if (!string.IsNullOrEmpty(theItem.model) && hideItem == false) {
				AddModel(theItem.model, theItem.texture, theItem.material, newMaterials, instances, transforms, bones);
			}
		}
		
		materials = newMaterials.ToArray();
		
		// With no instances, the renderer is left as it was and myRenderer keeps its previous
		// value.
		if (instances.Count > 0) {
			var renderer = gameObject.GetComponentInChildren<SkinnedMeshRenderer>();
			renderer.sharedMesh = new Mesh();
			// With mergeSubMeshes false, each instance stays its own submesh in the order added,
			// which lines up with the materials array. With useMatrices false, the source
			// transforms are ignored.
			renderer.sharedMesh.CombineMeshes(instances.ToArray(), false, false);
			renderer.bones = bones.ToArray();
			renderer.sharedMaterials = materials;
			myRenderer = renderer;
		}
		// Reading Renderer.materials returns per-renderer copies, so the outline shader swap below
		// changes only these copies and not the shared normal materials assigned next.
		outlineMaterials = myRenderer.materials;
		myRenderer.materials = materials;
		foreach (Material mat in outlineMaterials) {
			// For example, a material using shader "Toon/Lit" looks up "Toon/Lit Outline"; if none
			// exists, that copy keeps its original shader and an error is logged.
			string shaderName = mat.shader.name + " Outline";
			var theShader = Shader.Find(shaderName);
			if (theShader == null) {
				Util.DebugLogError("Couldn't find " + shaderName);
				continue;
			}
			mat.shader = theShader;
			// The render queue is copied from the outline shader so the material sorts the way
			// that shader expects.
			mat.renderQueue = theShader.renderQueue;
		}
	}
	
	public void SetMaterialsOutline() {
		if (outlineMaterials != null) {
			myRenderer.materials = outlineMaterials;
		}
	}
	
	public void SetMaterialsNormal() {
		if (myRenderer == null) {
			Util.DebugLog("SetMaterialsNormal with no myRenderer");
		} else if (outlineMaterials != null) {
			myRenderer.materials = materials;
		}
	}
	
	public void StripExtraMeshRenderers() {
		var renderers = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
		// Destroy any extra skinned mesh renderers. If we find them in the editor in the future, we can just add an extra flag for testing in prefabs
		// and not remove them.
		for (int i = 1; i < renderers.Length; ++i) {
			Destroy(renderers[i]);
		}
	}
	
	public void SetupFromInventory(int level, IList<Inventory> inventory, bool shellScreen) {
		if (inventory != null) {
			// The slot fix-up has to run first because BuildModelFromInventory decides what to
			// draw from each entry's location.
			inventory = SetArmsAndLegsFromInventory(inventory);
			
			StripExtraMeshRenderers();
			BuildModelFromInventory(inventory);
		}
	}
	
	public IList<Inventory> SetArmsAndLegsFromInventory(IList<Inventory> inventory) {
		if (inventory != null) {
			bool hoodie = false;
			
			// A fresh Inventory is treated as "not found" by the check below whenever its slot is
			// -1.
			var equippedInventory = new Inventory();
			foreach (var search in inventory) {
				if (search.location == InventoryType.Equiped && search.slot == (int)CharacterSlot.Torso) {
					equippedInventory = search;
					break;
				}
			}
			
	        if (equippedInventory.slot != -1) {
		        // The torso's sub_slot names the arm slot to show. For example, if it equals
		        // ArmsLong, every ArmsLong entry becomes Equiped and every ArmsShort, ArmsLongRed
		        // or ArmsSilly entry becomes None.
		        var torsoSlot = equippedInventory.sub_slot;
			    foreach (var search in inventory) {
			        if (search.slot == (int)CharacterSlot.ArmsShort || search.slot == (int)CharacterSlot.ArmsLong || search.slot == (int)CharacterSlot.ArmsLongRed || search.slot == (int)CharacterSlot.ArmsSilly) {
			        	if (search.slot == torsoSlot) {
							search.location = InventoryType.Equiped;
							var theItem = ItemManager.instance.GetItem(equippedInventory.item);
							// A torso whose item has HoodieHair as sub_slot2 sets hoodie, which
							// changes the hand choice below.
							if (theItem.sub_slot2 == CharacterSlot.HoodieHair) {			
								hoodie = true;
							}
				        } else {
							search.location = InventoryType.None;
				        }
			        }
			    }
	        } else {
				// With no equipped torso, the arm entries are left unchanged and hoodie stays
				// false.
				Util.DebugLog("ERROR! No Top found in equiped inventory");
	        }
			
			equippedInventory = new Inventory();
			foreach (var search in inventory) {
				if (search.location == InventoryType.Equiped && search.slot == (int)CharacterSlot.Bottom) {
					equippedInventory = search;
					break;
				}
			}
			
			if (equippedInventory.slot != -1) {
		        // The legs follow the same rule as the arms, keyed on the bottom's sub_slot.
		        var bottomSlot = equippedInventory.sub_slot;
		        foreach (var search in inventory) {
			        if (search.slot == (int)CharacterSlot.LegsShort || search.slot == (int)CharacterSlot.LegsLong || search.slot == (int)CharacterSlot.LegsLongRed || search.slot == (int)CharacterSlot.LegsSilly) {
				        if (search.slot == bottomSlot) {
							search.location = InventoryType.Equiped;
				        } else {
							search.location = InventoryType.None;
				        }
			        }
		        }
			}
			
			Inventory foundWeapon = null;
			foreach (var search in inventory) {
				// Only an equipped Weapon entry whose sub_slot is 10 counts as holding a weapon.
				if (search.location == InventoryType.Equiped && search.slot == (int)CharacterSlot.Weapon && search.sub_slot == 10) {
					foundWeapon = search;
					break;
				}
			}
			
			// With a weapon, HandLeft is equipped without a hoodie and HandRightOpen with one; the
			// other entries among HandLeft, HandRightOpen, HandRightFist and ShoeLeft become None.
			if (foundWeapon != null) {
		        foreach (var search in inventory) {
			        if (search.slot == (int)CharacterSlot.HandLeft || search.slot == (int)CharacterSlot.HandRightOpen || search.slot == (int)CharacterSlot.HandRightFist || search.slot == (int)CharacterSlot.ShoeLeft) {
				        if ((!hoodie && search.slot == (int)CharacterSlot.HandLeft) || (hoodie && search.slot == (int)CharacterSlot.HandRightOpen)) {
							search.location = InventoryType.Equiped;
				        } else {
							search.location = InventoryType.None;
				        }
			        }
		        }
			} else {
		        // With no weapon, a hoodie equips HandRightFist and no hoodie equips ShoeLeft; the
		        // other entries among the four hand and shoe slots become None.
		        foreach (var search in inventory) {
					if (hoodie && search.slot == (int)CharacterSlot.HandRightFist) {
						search.location = InventoryType.Equiped;
					} else if (!hoodie && search.slot == (int)CharacterSlot.ShoeLeft) {
						search.location = InventoryType.Equiped;
					} else if (search.slot == (int)CharacterSlot.HandLeft || search.slot == (int)CharacterSlot.HandRightOpen || search.slot == (int)CharacterSlot.HandRightFist || search.slot == (int)CharacterSlot.ShoeLeft) {
						search.location = InventoryType.None;
					}
		        }
			}
		}
		// The entries were changed in place, so the caller's list now holds the same edits that
		// are returned.
		return inventory;
	}
	
	private void AddModel(string modelName, string textureName, string newMat, List<Material> materials, List<CombineInstance> combineInstances, Transform[] transforms, List<Transform> bones) {
			// Each lookup failure below returns early and adds nothing to the materials, submeshes
			// or bones lists.
			Object prefab = AssetManager.instance.GetPrefab(modelName);
	        if (prefab == null) {
			Util.DebugLogError("MISSING PREFAB: " + modelName);
				return;
	        }

			Transform prefabRef = (Transform)Instantiate(prefab);
			if (prefabRef == null) {
				return;
			}

			GameObject part = prefabRef.gameObject;
			if (part == null) {
				return;
			}
	        SkinnedMeshRenderer meshParent = part.GetComponentInChildren<SkinnedMeshRenderer>();
			if (meshParent == null) {
				Util.DebugLogError("Could not find skinned mesh renderer " + part.name);
				return; // Not all pieces have skinned renderers.
			}
	        Material foundMaterial = null;
	        if(!string.IsNullOrEmpty(newMat)) {
	    		// Tries the name with "_3GS" appended first and falls back to the plain name; for
	    		// example "Red" tries "Red_3GS", then "Red".
	    		foundMaterial = AssetManager.instance.GetMaterial(newMat + "_3GS", false);
			    if (foundMaterial == null) {
			    	foundMaterial = AssetManager.instance.GetMaterial(newMat);
			    }
	            if (foundMaterial != null) {
					meshParent.sharedMaterial = foundMaterial;
		        } else {
					Util.DebugLogError("AssetManager look up failed! Could not find material \"" + newMat + "\"");
		        }
	        }
	        

			// Materials and submeshes are appended together for each piece, so the renderer's
			// material list follows the combined mesh's submesh order.
			materials.AddRange(meshParent.sharedMaterials);
			for (var idx = 0; idx < meshParent.sharedMesh.subMeshCount; idx++) {
				CombineInstance c;
				c = new CombineInstance();
				c.mesh = meshParent.sharedMesh;
				c.subMeshIndex = idx;
				combineInstances.Add(c);
			}
			
			// Bones are matched by name against the actor's own transforms, which were gathered
			// before any piece was instantiated; a bone with no matching name adds nothing.
			foreach (Transform bone in meshParent.bones) { 
				foreach (Transform od in transforms) { 
					if (od.name == bone.name) {
						bones.Add(od); 
						break; 
					}
				}
            }
			
	        // Only the instantiated copy is destroyed; the mesh and materials collected above are
	        // shared assets that the combine still uses.
	        Destroy(part);
	}
}
