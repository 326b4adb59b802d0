using System;
using System.Reflection;

// One animation slot of a UIElement (fade, scale, pie, move, texture); UIElement.DoAnimation advances timer and applies from -> to.
[Serializable]
public class AnimInfo
{
	public float delay;
	public float time;
	public float timer;
	public TimeCurve curve = TimeCurve.Linear;
	public bool isActive;
	public bool loaded;
	public bool loop;
	public bool loopPingPong;
	public bool reversed;
	public bool disableOnEnd;
	public int uiSoundIdAnimStart;
	public int uiSoundIdAnimEnd;
	public float uiVolumeAnimStart = 1f;
	public float uiVolumeAnimEnd = 1f;
	public float uiPitchAnimStart = 1f;
	public float uiPitchAnimEnd = 1f;

	// slots without data (not loaded) never start, so elements without animations enable and disable at once
	public void Activate (bool on) {
		if (!on) {
			this.isActive = false;
		} else if (this.loaded) {
			this.isActive = true;
			this.timer = 0;
			this.reversed = false;
		}
	}

	public bool IsFinished () {
		return !this.loaded || !this.isActive || this.GetCurrentPct (false) >= 1;
	}

	public void ClearTimes () {
		this.delay = 0;
		this.time = 0;
		this.timer = 0;
		this.isActive = false;
	}

	// 0 until the delay is over, then the played fraction of time; exactly 1 once the end is reached
	public float GetCurrentPct (bool useCurve) {
		if (this.timer < this.delay) {
			return 0;
		}
		if (this.time <= 0) {
			return 1;
		}
		float pct = (this.timer - this.delay) / this.time;
		if (pct >= 1) {
			return 1;
		}
		return useCurve ? Util.Curve (pct, this.curve) : pct;
	}

	public static AnimInfo_Array CloneAnim (AnimInfo_Array anim) {
		if (anim == null) {
			return null;
		}
		AnimInfo_Array copy = new AnimInfo_Array ();
		CopyCommon (anim, copy);
		copy.from = anim.from != null ? (float[])anim.from.Clone () : null;
		copy.to = anim.to != null ? (float[])anim.to.Clone () : null;
		return copy;
	}

	public static AnimInfo_Array ToAnimInfoArray (AnimInfo_Single anim) {
		if (anim == null) {
			return null;
		}
		AnimInfo_Array array = new AnimInfo_Array ();
		CopyCommon (anim, array);
		array.from = new float[] {anim.from};
		array.to = new float[] {anim.to};
		return array;
	}

	public static AnimInfo_Single FromAnimInfoArray (AnimInfo_Array anim) {
		if (anim == null) {
			return null;
		}
		AnimInfo_Single single = new AnimInfo_Single ();
		CopyCommon (anim, single);
		single.from = anim.from != null && anim.from.Length > 0 ? anim.from [0] : 0;
		single.to = anim.to != null && anim.to.Length > 0 ? anim.to [0] : 0;
		return single;
	}

	private static void CopyCommon (AnimInfo src, AnimInfo dst) {
		foreach (FieldInfo field in typeof(AnimInfo).GetFields (BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)) {
			field.SetValue (dst, field.GetValue (src));
		}
	}
}

[Serializable]
public class AnimInfo_Single : AnimInfo
{
	public float from;
	public float to;
}

[Serializable]
public class AnimInfo_Array : AnimInfo
{
	public float[] from;
	public float[] to;
}
