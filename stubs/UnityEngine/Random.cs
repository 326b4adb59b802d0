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
		public static Vector3 onUnitSphere
		{
			get
			{
				float z = Range(-1f, 1f), a = Range(0f, Mathf.PI * 2f), r = Mathf.Sqrt(1f - z * z);
				return new Vector3(r * Mathf.Cos(a), r * Mathf.Sin(a), z);
			}
		}
		public static Vector3 insideUnitSphere => onUnitSphere * Mathf.Pow((float)s_rng.NextDouble(), 1f / 3f);
		public static Vector2 insideUnitCircle
		{
			get { float a = Range(0f, Mathf.PI * 2f), r = Mathf.Sqrt((float)s_rng.NextDouble()); return new Vector2(r * Mathf.Cos(a), r * Mathf.Sin(a)); }
		}
		public static Quaternion rotation => Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f));
	}

	[Serializable]
	public struct LayerMask
	{
		[SerializeField] int m_Mask;
		public int value { get => m_Mask; set => m_Mask = value; }
		public static implicit operator int(LayerMask m) => m.m_Mask;
		public static implicit operator LayerMask(int i) => new LayerMask { m_Mask = i };

		// Unity's built-in layers plus the project's named layers: 8 (the rider's own colliders) and 14 are the layers src's
		// raycasts leave out; "Skater" must stay outside them, since Grinding moves the rail onto it for the whole grind
		static readonly string[] s_names = new string[32];
		static LayerMask()
		{
			s_names[0] = "Default"; s_names[1] = "TransparentFX"; s_names[2] = "Ignore Raycast"; s_names[4] = "Water"; s_names[5] = "UI";
			s_names[8] = "Player"; s_names[12] = "Skater"; s_names[9] = "Hud"; s_names[10] = "UI Effects"; s_names[11] = "Boundary Collision"; s_names[14] = "SkaterTrigger";
		}
		public static int NameToLayer(string name) { for (int i = 0; i < 32; i++) if (s_names[i] == name) return i; return -1; }
		public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? (s_names[layer] ?? "") : "";
		public static int GetMask(params string[] names) { int m = 0; foreach (var n in names) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; } return m; }
	}
}
