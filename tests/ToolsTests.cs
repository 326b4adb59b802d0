// The game's tools that compute something, each through its own code on input made here:
// the atlas packer, the bone table generator, the filter-width and hybrid distance-field textures, the cubemap alpha ramp,
// the terrain splat sampler and the decal builder. Then the tools run by the host's `tool` command:
// what the OnGUI tools drew and pressed, the preview's pick, the debug menu's DebugSkater key and the free camera.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class ToolsTests : TestGame
{
	public ToolsTests()
	{
		EngineLoop.Reset();
	}

	[Fact]
	public void AtlasRectsFitTheAtlasDoNotOverlapAndHoldTheirTextures()
	{
		int[,] sizes = { { 100, 50 }, { 64, 64 }, { 64, 64 }, { 200, 30 }, { 16, 16 }, { 120, 120 }, { 30, 90 } };
		Texture2D[] textures = new Texture2D[sizes.GetLength(0)];
		for (int i = 0; i < textures.Length; i++) textures[i] = Tools.Filled("tex" + i, sizes[i, 0], sizes[i, 1], new Color(i / 10f, 1f - i / 10f, 0.5f, 1f));

		AtlasOutput output = Tools.PackAtlas(256, 256, textures);

		Assert.Equal(textures.Length, output.textures.Length);
		for (int i = 0; i < output.textures.Length; i++)
		{
			Rect r = output.texCoords[i];
			Texture2D atlas = output.atlases[output.atlasPerTexture[i]];
			Assert.Equal(output.textures[i].width, r.width);
			Assert.Equal(output.textures[i].height, r.height);
			Assert.True(r.xMin >= 0 && r.yMin >= 0 && r.xMax <= atlas.width && r.yMax <= atlas.height, "rect " + r + " outside " + atlas.width + "x" + atlas.height);
			for (int j = 0; j < i; j++)
				if (output.atlasPerTexture[j] == output.atlasPerTexture[i])
					Assert.False(r.Overlaps(output.texCoords[j]), r + " overlaps " + output.texCoords[j]);
			// texCoords count y from the top, the atlas's pixels from the bottom
			Color inAtlas = atlas.GetPixel((int)(r.x + r.width / 2), atlas.height - 1 - (int)(r.y + r.height / 2));
			Assert.Equal(output.textures[i].GetPixel(0, 0), inAtlas);
		}
	}

	[Fact]
	public void PackedTextureNodeIsFullWhenNothingMoreFits()
	{
		PackedTextureNode root = new PackedTextureNode(new Rect(0, 0, 64, 64));
		PackedTextureNode a = root.Insert(new Texture2D(64, 30));
		PackedTextureNode b = root.Insert(new Texture2D(64, 30));
		Assert.NotNull(a);
		Assert.NotNull(b);
		Assert.Equal(new Rect(0, 33, 64, 30), b.rect);   // 3 px of padding below the first
		Assert.Null(root.Insert(new Texture2D(8, 8)));
	}

	[Fact]
	public void BoneTablePairsLeftAndRightLimbs()
	{
		GameObject rider = Tools.Skeleton("Rider");
		BoneTable table = Tools.GenerateBoneTable(rider, Tools.Skeleton("BindingPose"));

		HashSet<string> pairs = new HashSet<string>();
		foreach (BoneMap m in table.GetAllElements())
		{
			pairs.Add(m.BoneLeftPath + "|" + m.BoneRightPath);
			pairs.Add(m.BoneRightPath + "|" + m.BoneLeftPath);
		}
		Assert.Contains("Hips/Spine/LeftShoulder/LeftArm/LeftHand|Hips/Spine/RightShoulder/RightArm/RightHand", pairs);
		Assert.Contains("Hips/LeftUpLeg/LeftLeg/LeftFoot|Hips/RightUpLeg/RightLeg/RightFoot", pairs);
		Assert.Contains("Hips/LeftUpLeg|Hips/RightUpLeg", pairs);
		Assert.Contains("Hips/Spine/Neck/Head|Hips/Spine/Neck/Head", pairs);   // a middle bone mirrors onto itself
		Assert.DoesNotContain("Hips/LeftUpLeg|Hips/LeftUpLeg", pairs);
		Assert.Equal(11, table.GetNumElements());   // 17 bones: the root, 4 middle bones, 6 left/right pairs
	}

	[Fact]
	public void FilterWidthTextureHoldsSixteenStepsPerMipLevel()
	{
		Texture2D t = CreateFilterWidthTexture.CreateTexture();
		Assert.Equal(512, t.width);
		Assert.Equal(10, t.mipmapCount);
		Assert.Equal(144f / 255f, t.GetPixels(0)[0].a, 4);
		Assert.Equal(80f / 255f, t.GetPixels(4)[100].a, 4);
		Assert.Equal(0f, t.GetPixels(9)[0].a, 4);
	}

	[Fact]
	public void HybridDistanceTextureTakesTheFieldAsItsFirstLevel()
	{
		GameObject go = new GameObject("SDF");
		go.SetActive(false);
		go.AddComponent<MeshFilter>();
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Hybrid SDF"));
		CreateHybridSignedDistanceTexture c = go.AddComponent<CreateHybridSignedDistanceTexture>();
		c.signedDistanceTexture = Tools.DiscField(128);
		c.normalMippedTexture = Tools.GreyMips(128);
		go.SetActive(true);
		EngineLoop.Frame();

		Texture2D main = c.normalMippedTexture;
		Assert.Equal(1f, main.GetPixel(64, 64).a, 3);      // the disc's centre
		Assert.Equal(0.5f, main.GetPixel(96, 64).a, 3);    // its edge, 32 texels out
		Assert.Equal(0.1f, main.GetPixels(1)[0].a, 3);     // level 1 kept
		Assert.Equal(1f, c.controlTex.GetPixels(0)[0].a);
		Assert.Equal(0f, c.controlTex.GetPixels(3)[0].a);
		Assert.Same(c.controlTex, go.GetComponent<Renderer>().material.GetTexture("_ControlTex"));
	}

	[Fact]
	public void CubemapAlphaRisesSixteenStepsPerMipLevel()
	{
		Cubemap cube = new Cubemap(128, TextureFormat.ARGB32, true);
		GameObject go = new GameObject("Cube");
		go.SetActive(false);
		RuntimeCubemapCreator c = go.AddComponent<RuntimeCubemapCreator>();
		c.cubeToConvert = cube;
		c.testMat = new Material(Shader.Find("Specular Test"));
		go.SetActive(true);

		Assert.Equal(0f, cube.GetPixels(CubemapFace.PositiveX, 0)[0].a, 4);
		Assert.Equal(48f / 255f, cube.GetPixels(CubemapFace.NegativeY, 3)[5].a, 4);
		Assert.Equal(112f / 255f, cube.GetPixels(CubemapFace.NegativeZ, 7)[0].a, 4);
	}

	[Fact]
	public void TerrainAlphaSamplesTheSplatMapUnderAPoint()
	{
		Terrain terrain = Tools.SplatTerrain();   // 100 m, 16x16 splats: layer 0 = x / 15, layer 1 = 1 - layer 0
		Vector3 at = terrain.transform.position;

		float[] point = GetTerrainAlpha.Point(terrain, at.x + 75f, at.z + 50f);   // splat x 12
		Assert.Equal(12f / 15f, point[0], 4);
		Assert.Equal(3f / 15f, point[1], 4);
		float[] between = GetTerrainAlpha.Bilinear(terrain, at.x + 76.25f, at.z + 50f);   // splat x 12.2
		Assert.Equal(12.2f / 15f, between[0], 3);
	}

	[Fact]
	public void DecalTesterClickPutsAQuadOnTheFloor()
	{
		GameObject floor = new GameObject("Floor");
		floor.transform.position = new Vector3(0f, -0.5f, 0f);
		floor.AddComponent<BoxCollider>().size = new Vector3(20f, 1f, 20f);
		GameObject camGo = new GameObject("Main Camera");
		camGo.tag = "MainCamera";
		Camera cam = camGo.AddComponent<Camera>();
		camGo.transform.position = new Vector3(0f, 10f, 0f);
		camGo.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
		GameObject go = new GameObject("Decals");
		go.SetActive(false);
		DecalSystem system = go.AddComponent<DecalSystem>();
		Decal decal = new GameObject("Splat").AddComponent<Decal>();
		decal.MinSize = decal.MaxSize = 2f;
		DecalTester tester = go.AddComponent<DecalTester>();
		tester.DecalSystem = system;
		tester.LeftMouse_Decal = decal;
		go.SetActive(true);

		Vector2 centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
		Input.SetTouch(0, TouchPhase.Began, centre);
		EngineLoop.Frame();
		Input.SetTouch(0, TouchPhase.Ended, centre);
		EngineLoop.Frame();

		MeshFilter quad = GameObject.Find("Decal instance (Splat)").GetComponent<MeshFilter>();
		Vector3[] v = quad.sharedMesh.vertices;
		Assert.Equal(4, v.Length);
		foreach (Vector3 p in v)
		{
			Assert.Equal(0.1f, p.y, 3);   // just above the floor's top
			Assert.Equal(1f, Mathf.Abs(p.x), 3);
			Assert.Equal(1f, Mathf.Abs(p.z), 3);
		}
	}

	[Fact]
	public void MaterialInstanceTestsButtonsArePressedByTheTextsItDraws()
	{
		Game.Boot("Empty");
		string o = Game.Run("tool materials");
		Assert.Contains("GUI: set all to separate material\nGUI: set all to same material\n", o);
		Assert.Contains("press \"set all to separate material\": Box0 SharedMat (Instance) _Color RGBA(1.000, 1.000, 1.000, 1.000)", o);
		Assert.Contains("press \"set all to same material\": Box0 SharedMat _Color RGBA(0.500, 0.500, 0.500, 1.000)", o);
	}

	[Fact]
	public void BundleManagerDebugsWindowListsTheDirectoryTheManagerRead()
	{
		Game.Boot("Empty");
		string o = Game.Run("tool bundles");
		Assert.Contains("GUI: Bundle Manager\nGUI: GC\n", o);
		Assert.Contains("GUI: LEVELS\nGUI: ---\nGUI: Tutorial_New (2)\nGUI: ASSETS\nGUI: ---\nGUI: Tutorial_New (2)\nGUI: ---\nGUI: Boards (3)\nGUI: ---\nGUI: Help Computer (1)\n", o);
	}

	[Fact]
	public void APreviewPointOnTheViewsBackgroundPicksNothing()
	{
		Game.Boot("Empty");
		string o = Game.Run("tool preview UI/Shell/BoardSelect 640 100");
		Assert.Contains("pick at (640, 100): nothing", o);
		Assert.DoesNotContain("Exception", o);
	}

	[Fact]
	public void TheDebugMenuKeyTurnsDebugSkaterOnAndItDrawsTheRidersAnimations()
	{
		Game.Boot("Empty");
		string o = Game.Run("tool debugskater");
		Assert.Contains("DebugSkater off\n", o);
		Assert.Contains("DebugSkater on; the OnGUI drew:\nGUI: WaitingIdle", o);
	}

	[Fact]
	public void TheFreeCameraAloneMovesTheCamera()
	{
		Game.Boot("Empty");
		string o = Game.Run("tool camera free q 1");
		Match m = Regex.Match(o, @"camera from the rider \((\S+), (\S+), (\S+)\) -> \((\S+), (\S+), (\S+)\)");
		Assert.True(m.Success, o);
		float[] v = new float[6];
		for (int i = 0; i < 6; i++) v[i] = float.Parse(m.Groups[i + 1].Value, System.Globalization.CultureInfo.InvariantCulture);
		float moved = (new Vector3(v[3], v[4], v[5]) - new Vector3(v[0], v[1], v[2])).magnitude;
		Assert.InRange(moved, 4.5f, 5.5f);   // 5 m/s up for a second, SkaterCam not pulling it back
	}
}
