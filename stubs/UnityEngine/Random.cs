// Plain stand-in for Unity's Random and LayerMask, written from the game's calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Random
	{
		static System.Random s_rng = new System.Random(12345);
		static int s_seed = 12345;
		public static int seed { get => s_seed; set { s_seed = value; s_rng = new System.Random(value); } }
		public static float value => (float)s_rng.NextDouble();
		public static float Range(float min, float max) => min + (max - min) * (float)s_rng.NextDouble();
		public static int Range(int min, int max) => min >= max ? min : s_rng.Next(min, max);
	}

	[Serializable]
	public struct LayerMask
	{
		[SerializeField] int m_Mask;
		public int value { get => m_Mask; set => m_Mask = value; }

		// Unity's built-in layers plus the project's named layers: 8 (the rider's own colliders) and 14 are the layers src's
		// raycasts leave out; "Skater" must stay outside them, since Grinding moves the rail onto it for the whole grind
		static readonly string[] s_names = new string[32];
		static LayerMask()
		{
			s_names[0] = "Default"; s_names[1] = "TransparentFX"; s_names[2] = "Ignore Raycast"; s_names[4] = "Water"; s_names[5] = "UI";
			s_names[8] = "Player"; s_names[12] = "Skater"; s_names[9] = "Hud"; s_names[10] = "UI Effects"; s_names[11] = "Boundary Collision"; s_names[14] = "SkaterTrigger";
		}
		public static int NameToLayer(string name) { for (int i = 0; i < 32; i++) if (s_names[i] == name) return i; return -1; }
	}
}
