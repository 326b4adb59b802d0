/*
 * Packs a batch of textures into one or more atlas textures. Textures are registered between
 * StartAtlasGeneration and EndAtlasGeneration; outside that window, registering or removing one
 * only logs a warning. The layout sorts by area, opens each atlas with the largest unplaced
 * texture and fills it greedily through PackedTextureNode.Insert. It can then shrink the last
 * atlas by repeated halving. EndAtlasGeneration renders the layout and returns an AtlasOutput,
 * while CalculateAtlasInfo and CalculateAtlasCount run the same layout without creating textures.
 */
using UnityEngine;
using System;

public class UIAtlas {
	
	public bool useCompression = false;
	
	/// <summary>
	/// Starting atlas size; an atlas doubles a side when its first texture is larger than that
	/// side.
	/// </summary>
	public int maxAtlasWidth = 1024;
	public int maxAtlasHeight = 1024;
	private bool reduceAtlasSizeWherePossible = true;
	
	private bool generationInProgress = false;
	private bool skipAlphaZeroOptimization = false;
	/// <summary>
	/// Registered textures. One texture may appear more than once; it is then placed once, and
	/// every entry shares its rect.
	/// </summary>
	private System.Collections.Generic.List<Texture2D> newTextures = new System.Collections.Generic.List<Texture2D>();
	
	public UIAtlas(int maxWidth, int maxHeight, bool useCompression, bool reduceAtlasSizeWherePossible) {
		this.maxAtlasWidth = maxWidth;
		this.maxAtlasHeight = maxHeight;
		this.useCompression = useCompression;
		this.reduceAtlasSizeWherePossible = reduceAtlasSizeWherePossible;
	}

	public void StartAtlasGeneration(bool skipAlphaZeroOptimization) {
		if (generationInProgress) {
			Util.DebugLogWarning("Trying to start atlas generation, but generation already in progress.");
			return;
		}
		generationInProgress = true;
		this.skipAlphaZeroOptimization = skipAlphaZeroOptimization;
	}
	
	public void RegisterNewAtlasTexture(Texture2D texture) {
		if (!generationInProgress) {
			Util.DebugLogWarning("Trying to register texture, but atlas generation not in progress.");
			return;
		}
		newTextures.Add(texture);
	}
	
	/// <summary>
	/// Removes one registered entry per array element, the first match, and ignores textures that
	/// were never registered.
	/// </summary>
	public void UnregisterTextures(Texture2D[] textures) {
		if (!generationInProgress) {
			Util.DebugLogWarning("Trying to register texture, but atlas generation not in progress.");
			return;
		}
		
		if (textures == null) {
			return;
		}
		
		for (int i = 0;  i < textures.Length;  i++) {
			int index = newTextures.IndexOf(textures[i]);
			if (index != -1) {
				newTextures.RemoveAt(index);
			}
		}
	}

	/// <summary>
	/// Returns null if StartAtlasGeneration was not called first. Otherwise it clears the
	/// registered list and ends the session, so a new one can be started.
	/// </summary>
	public AtlasOutput EndAtlasGeneration(bool destroyOriginalTextures) {
		if (!generationInProgress) {
			Util.DebugLogWarning("Trying to end atlas generation, but generation is not active.");
			return null;
		}

		AtlasOutput result = CreateAtlases();
		
		if (destroyOriginalTextures) {
			newTextures.Clear();
			UnloadOriginalTextures();
		}
		
		generationInProgress = false;
		newTextures.Clear();
		
		return result;
	}
	
	/// <summary>
	/// Reports the layout without building textures. It gives each distinct texture once, in atlas
	/// order, with its atlas index, plus each atlas's pixel size, and returns the atlas count. It
	/// sorts newTextures in place, so indices into that list change.
	/// </summary>
	public int CalculateAtlasInfo(out Texture2D[] textures, out int[] atlasTextureMap, out Vector2[] atlasSizes) {
		SortBySize(newTextures);
		System.Collections.Generic.List<System.Collections.Generic.List<int>> atlases = new System.Collections.Generic.List<System.Collections.Generic.List<int>>();
		System.Collections.Generic.List<System.Collections.Generic.List<Rect>> newTexLocations = new System.Collections.Generic.List<System.Collections.Generic.List<Rect>>();
		System.Collections.Generic.List<PackedTextureNode> atlasNodes = new System.Collections.Generic.List<PackedTextureNode>();
		GenerateAtlasLayout_Full(out atlases, out newTexLocations, out atlasNodes);
		
		System.Collections.Generic.List<Texture2D> texturesList = new System.Collections.Generic.List<Texture2D>();
		
		System.Collections.Generic.List<int> textureMap = new System.Collections.Generic.List<int>();
		
		for (int i = 0;  i < atlases.Count;  i++) {
			
			System.Collections.Generic.List<Texture2D> textures2 = new System.Collections.Generic.List<Texture2D>();
			
			for (int j = 0;  j < atlases[i].Count;  j++) {
				
				textures2.Add(newTextures[atlases[i][j]]);
				
			}
			
			for (int j = 0;  j < textures2.Count;  j++) {
				if (!texturesList.Contains(textures2[j])) {
					texturesList.Add(textures2[j]);
					textureMap.Add(i);
				}
			}
			
		}

		textures = texturesList.ToArray();
		atlasTextureMap = textureMap.ToArray();
		
		atlasSizes = new Vector2[atlasNodes.Count];
		for (int i = 0;  i < atlasNodes.Count;  i++) {
			atlasSizes[i] = new Vector2(atlasNodes[i].rect.width,atlasNodes[i].rect.height);
		}

		return atlasNodes.Count;
	}
	
	public int CalculateAtlasCount() {
		SortBySize(newTextures);
		System.Collections.Generic.List<System.Collections.Generic.List<int>> atlases = new System.Collections.Generic.List<System.Collections.Generic.List<int>>();
		System.Collections.Generic.List<System.Collections.Generic.List<Rect>> newTexLocations = new System.Collections.Generic.List<System.Collections.Generic.List<Rect>>();
		System.Collections.Generic.List<PackedTextureNode> atlasNodes = new System.Collections.Generic.List<PackedTextureNode>();
		GenerateAtlasLayout_Full(out atlases, out newTexLocations, out atlasNodes);
		return atlasNodes.Count;
	}
	
	/// <summary>
	/// Lays out the atlases, draws each one, and records every distinct texture's atlas index and
	/// pixel rect.
	/// </summary>
	private AtlasOutput CreateAtlases() {
		
		System.Collections.Generic.List<System.Collections.Generic.List<int>> atlases;
		System.Collections.Generic.List<System.Collections.Generic.List<Rect>> newTexLocations;
		System.Collections.Generic.List<PackedTextureNode> atlasNodes;
		GenerateAtlasLayout_Full(out atlases, out newTexLocations, out atlasNodes);
		
		Texture2D[] atlasesArray = new Texture2D[atlases.Count];
		System.Collections.Generic.List<Texture2D> texturesList = new System.Collections.Generic.List<Texture2D>();
		System.Collections.Generic.List<Rect> texCoordsList = new System.Collections.Generic.List<Rect>();
		
		System.Collections.Generic.List<int> textureMap = new System.Collections.Generic.List<int>();
		
		for (int i = 0;  i < atlases.Count;  i++) {
			
			System.Collections.Generic.List<Texture2D> textures = new System.Collections.Generic.List<Texture2D>();
			
			for (int j = 0;  j < atlases[i].Count;  j++) {
				
				textures.Add(newTextures[atlases[i][j]]);
				
			}
			
			Texture2D tmp = null;
			CreateAtlas(atlasNodes[i], textures, newTexLocations[i], out tmp);
			atlasesArray[i] = tmp;
			
			if (newTexLocations[i] == null) {
				Util.DebugLogError("failed to create atlas");
			}
			
			// When the alpha pass below is skipped, compression happens here straight after
			// drawing. Otherwise it waits until that pass has rewritten the pixels.
			if (useCompression && skipAlphaZeroOptimization) {
				tmp.Compress(true);
			}
			
			for (int j = 0;  j < textures.Count;  j++) {
				
				Rect texCoordUnnormalized = new Rect(0,0,textures[j].width,textures[j].height);
						
				float offsetX = texCoordUnnormalized.xMin / textures[j].width * tmp.width;
				float offsetY = texCoordUnnormalized.yMin / textures[j].height * tmp.height;
				
				// The rect is the packed location, flipped below within the atlas height. In an
				// atlas 1024 high, a texture 64 high packed at y 0 ends with yMin 960 and yMax
				// 1024.
				float x = offsetX + newTexLocations[i][j].x;
				float y = offsetY + newTexLocations[i][j].y;
				
				Rect newTexCoord = new Rect(x, y,
					texCoordUnnormalized.width,
					texCoordUnnormalized.height);
			
				//Swap y because Unity has flipped y-axis.
				float originalYMin = newTexCoord.yMin;
				newTexCoord.yMin = tmp.height - newTexCoord.yMax;
				newTexCoord.yMax = tmp.height - originalYMin;
				
				// Repeated entries of one texture are recorded only once.
				if (!texturesList.Contains(textures[j])) {
					texturesList.Add(textures[j]);
					texCoordsList.Add(newTexCoord);
					textureMap.Add(i);
				}
				
			}
			
		}
		
		//Clear color data of fully transparent pixels.
		if (!skipAlphaZeroOptimization) {
			// Zero-alpha pixels also get zero RGB, so every fully transparent texel holds the same
			// value.
			for (int i = 0;  i < atlasesArray.Length;  i++) {
				Color[] colorData = atlasesArray[i].GetPixels();
				for (int j = 0;  j < colorData.Length;  j++) {
					if (colorData[j].a == 0.0f) {
						colorData[j] = new Color(0,0,0,0);
					}
				}
				atlasesArray[i].SetPixels(colorData);
				atlasesArray[i].Apply(false, false);
				if (useCompression) {
					atlasesArray[i].Compress(true);
				}
			}
		}
		
		AtlasOutput atlasOutput = new AtlasOutput();
		atlasOutput.atlases = atlasesArray;
		atlasOutput.textures = texturesList.ToArray();
		atlasOutput.texCoords = texCoordsList.ToArray();
		atlasOutput.atlasPerTexture = textureMap.ToArray();
		
		return atlasOutput;
	}
	
	/// <summary>
	/// Lays out at the maximum size, then, if reduction is on, tries to repack the last atlas's
	/// textures at smaller sizes. Each try halves the longer side, or the height when the atlas is
	/// square. It unmarks only the last atlas's textures, so the earlier atlases stay as they are.
	/// Trying stops once a layout needs more than one atlas or a side reaches 1.
	/// </summary>
	private void GenerateAtlasLayout_Full(out System.Collections.Generic.List<System.Collections.Generic.List<int>> atlases, out System.Collections.Generic.List<System.Collections.Generic.List<Rect>> newTexLocations, out System.Collections.Generic.List<PackedTextureNode> atlasNodes) {
		
		//Sort textures after size. Larger textures should be processed before smaller ones. Smaller textures can then better fill in unused gaps.
		SortBySize(newTextures);
		bool[] processedTextures2 = new bool[newTextures.Count];
		
		atlases = new System.Collections.Generic.List<System.Collections.Generic.List<int>>();
		newTexLocations = new System.Collections.Generic.List<System.Collections.Generic.List<Rect>>();
		atlasNodes = new System.Collections.Generic.List<PackedTextureNode>();
		
		GenerateAtlasLayout(processedTextures2, atlases, newTexLocations, atlasNodes, maxAtlasWidth, maxAtlasHeight);
		
		if (reduceAtlasSizeWherePossible) {
			if (atlases.Count > 0) {
				int lastAtlasWidth = (int)atlasNodes[atlases.Count-1].rect.width;
				int lastAtlasHeight = (int)atlasNodes[atlases.Count-1].rect.height;
				
				int retryCount = 0;
				
				System.Collections.Generic.List<int> last_atlases = null;
				System.Collections.Generic.List<Rect> last_newTexLocations = null; 
				PackedTextureNode last_atlasNodes = null; 
				
				while (true) {
					
					if (lastAtlasHeight <= 1 || lastAtlasWidth <= 1) {
						break;
					}
					
					int newWidth = lastAtlasWidth;
					int newHeight = lastAtlasHeight;
					
					if (newWidth > newHeight) { newWidth /= 2; }
					else { newHeight /= 2; }
					
					for (int i = 0;  i < atlases[atlases.Count-1].Count;  i++) {
						processedTextures2[atlases[atlases.Count-1][i]] = false;
					}
					
					retryCount++;
					
					System.Collections.Generic.List<System.Collections.Generic.List<int>> atlases2 = new System.Collections.Generic.List<System.Collections.Generic.List<int>>();
					System.Collections.Generic.List<System.Collections.Generic.List<Rect>> newTexLocations2 = new System.Collections.Generic.List<System.Collections.Generic.List<Rect>>();
					System.Collections.Generic.List<PackedTextureNode> atlasNodes2 = new System.Collections.Generic.List<PackedTextureNode>();
					
					GenerateAtlasLayout(processedTextures2, atlases2, newTexLocations2, atlasNodes2, newWidth, newHeight);
					
					if (atlasNodes2.Count != 1) {
						break;
					}
					
					lastAtlasWidth = newWidth;
					lastAtlasHeight = newHeight;
					
					last_atlases = atlases2[0];
					last_newTexLocations = newTexLocations2[0];
					last_atlasNodes = atlasNodes2[0];
					
				}
				
				// Two or more tries means at least one halved layout fit in a single atlas, and
				// last_* holds the smallest such layout. For example, if 1024 by 1024 contents fit
				// 1024 by 512 but not 512 by 512, the 1024 by 512 layout is kept.
				if (retryCount >= 2) {
					
					atlases[atlases.Count-1] = last_atlases;
					newTexLocations[atlases.Count-1] = last_newTexLocations;
					atlasNodes[atlases.Count-1] = last_atlasNodes;
					
				}
			}
		}
		
		
	}
	
	/// <summary>
	/// Fills atlases one after another until every texture is marked processed. Each atlas opens
	/// with the largest unprocessed texture and doubles a side until that texture fits; a 1500-wide
	/// texture with a width of 1024 gets 2048. It then keeps inserting the largest texture that
	/// still fits. atlasCounter equals the index of the lists just added.
	/// </summary>
	private void GenerateAtlasLayout(bool[] processedTextures, System.Collections.Generic.List<System.Collections.Generic.List<int>> atlases, System.Collections.Generic.List<System.Collections.Generic.List<Rect>> newTexLocations, System.Collections.Generic.List<PackedTextureNode> atlasNodes, int atlasWidth, int atlasHeight) {
		int atlasCounter = 0;
		while (true) {
			
			//Find largest texture which hasn't been processed yet.
			int index = FindLargestTexture(newTextures, processedTextures);
			if (index == -1) {
				//No more textures to process. Quit loop.
				break;
			}
			
			atlases.Add(new System.Collections.Generic.List<int>());
			newTexLocations.Add(new System.Collections.Generic.List<Rect>());
			
			Texture2D largestTexture = newTextures[index];
			
			int minWidth = atlasWidth;
			while (minWidth < largestTexture.width) {
				minWidth *= 2;
			}
			
			int minHeight = atlasHeight;
			while (minHeight < largestTexture.height) {
				minHeight *= 2;
			}
			
			PackedTextureNode atlasNode = new PackedTextureNode(new Rect(0,0,minWidth,minHeight));
			atlasNodes.Add(atlasNode);
			
			PackedTextureNode firstNode = atlasNode.Insert(newTextures[index]);

			//Mark all textures with the same texture as processed.
			int k = index;
			// Gives the same rect to the run of identical entries after index, which SortBySize
			// placed next to each other.
			while (k < newTextures.Count && newTextures[k] == newTextures[index]) {
				atlases[atlasCounter].Add(k);
				newTexLocations[atlasCounter].Add(firstNode.rect);
				processedTextures[k] = true;
				k++;
			}
			
			while (true) {
				Rect newLocation;
				//Add largest texture that fits and mark as processed.
				int index2 = AddLargestTextureThatFits(newTextures, processedTextures, atlasNode, out newLocation);
				if (index2 != -1) {
					
					//Mark all textures with the same texture as processed.
					k = index2;
					while (k < newTextures.Count && newTextures[k] == newTextures[index2]) {
						atlases[atlasCounter].Add(k);
						newTexLocations[atlasCounter].Add(newLocation);
						processedTextures[k] = true;
						k++;
					}
					
				} else {
					//No more textures fit in this atlas. Continue with the next unprocessed texture.
					break;
				}
			}
			
			atlasCounter++;
			
		}
		
	}
	
	/// <summary>
	/// Sorts in place by area, largest first, using selection. After each pick, any later entries
	/// holding the same texture are swapped in right behind it. Among equal areas the earliest
	/// entry wins, so a grouped run stays together. For example, B(16), A(4), C(4), A(4) becomes B,
	/// A, A, C.
	/// </summary>
	private void SortBySize(System.Collections.Generic.List<Texture2D> textures) {
		for (int i = 0;  i < textures.Count;  i++) {
						
			int largestIndex = -1;
			int largestArea = 0;
			
			//Find largest remaining texture.
			for (int j = i; j < textures.Count;  j++) {
				int area = textures[j].width*textures[j].height;
				if (area > largestArea) {
					largestIndex = j;
					largestArea = area;
				}
			}
			
			//Pre-Swap
			Texture2D tempTexture = textures[i];
			textures[i] = textures[largestIndex];
			textures[largestIndex] = tempTexture;
			
			//Take all textures that are the same and put them next to each other.
			int s = 0;
			for (int j = largestIndex+1;  j < textures.Count;  j++) {
					if (textures[i] == textures[j]) {
						s++;
						tempTexture = textures[i+s];
						textures[i+s] = textures[j];
						textures[j] = tempTexture;
					}
			}
		}
	}
	
	/// <summary>
	/// Draws the layout into a new ARGB32 texture the size of the root node, cleared to
	/// transparent, then copies each texture's pixels into its packed rect. Apply keeps the texture
	/// readable, which the later alpha pass needs in order to read the pixels.
	/// </summary>
	private void CreateAtlas(PackedTextureNode rootNode, System.Collections.Generic.List<Texture2D> textures, System.Collections.Generic.List<Rect> newLocations, out Texture2D atlas) {
		atlas = new Texture2D((int)rootNode.rect.width, (int)rootNode.rect.height, TextureFormat.ARGB32, false);
		
		//Fill in unused pixels in atlas
		int width = (int)rootNode.rect.width;
		int height = (int)rootNode.rect.height;
		int textureSize = width * height;
		
		Color[] colorData = new Color[textureSize];
		Color fillColor = new Color(0,0,0,0);
		for (int i = 0;  i < colorData.Length;  i++) {
			colorData[i] = fillColor;
		}
		atlas.SetPixels(colorData);
		
		//Copy all textures to main atlas
		for (int i = 0;  i < textures.Count;  i++) {
			Color[] sourceData = textures[i].GetPixels();
			atlas.SetPixels((int)newLocations[i].x, (int)newLocations[i].y, (int)newLocations[i].width, (int)newLocations[i].height, sourceData);
		}
		
		atlas.Apply(false, false);
	}
	
	/// <summary>
	/// The strict comparison returns the lowest index among equal areas. Zero-area textures are
	/// never chosen, and the result is -1 when none remain.
	/// </summary>
	private int FindLargestTexture(System.Collections.Generic.List<Texture2D> textures, bool[] processedTextures) {
		//Find largest texture which hasn't been processed yet.
		int result = -1;
		int largestArea = 0;
		
		for (int i = 0; i < textures.Count;  i++) {
			if (!processedTextures[i]) {
				int area = textures[i].width*textures[i].height;
				if (area > largestArea) {
					largestArea = area;
					result = i;
				}
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// Tries the unplaced textures from the largest area down. A texture that does not fit is
	/// skipped only for the rest of this call, because usedTextures is local. Returns -1 once every
	/// candidate has failed.
	/// </summary>
	private int AddLargestTextureThatFits(System.Collections.Generic.List<Texture2D> textures, bool[] processedTextures, PackedTextureNode node, out Rect newLocation) {
		newLocation = new Rect();
		bool[] usedTextures = new bool[textures.Count];
		
		while (true) {
			//Find largest texture which hasn't been processed or tried yet.
			int result = -1;
			int largestArea = 0;
			
			for (int i = 0; i < textures.Count; i++) {
				if (!usedTextures[i] && !processedTextures[i]) {
					int area = textures[i].width*textures[i].height;
					if (area > largestArea) {
						largestArea = area;
						result = i;
					}
				}
			}
			
			if (result == -1) {
				return -1;
			}
			
			//Returns null if there wasn't room for the texture.
			PackedTextureNode newNode = node.Insert(textures[result]);
			if (newNode != null) {
				newLocation = newNode.rect;
				return result;
			} else {
				usedTextures[result] = true;
			}
		}
	}
	
	private void UnloadOriginalTextures() {
	}

}

/// <summary>
/// Result of EndAtlasGeneration. textures, texCoords and atlasPerTexture run in parallel.
/// atlasPerTexture[i] is an index into atlases, and texCoords hold pixel rects with y flipped.
/// </summary>
public class AtlasOutput {
	public Texture2D[] textures;
	public Texture2D[] atlases;
	public int[] atlasPerTexture;
	public Rect[] texCoords;
	
	public AtlasOutput() {
	}

}
