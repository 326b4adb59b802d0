using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Rules the UI framework's small classes carry: list scroll percent, {Key} substitution, an animation's end, an
// upper-anchored text's turning centre, radio groups.
public class UiRulesTests
{
	// a list of 20 items without rows: scrolling only moves listscroll/extrascroll
	static UIElement MakeList (ListMode mode, int scrollstep) {
		UIElement list = ScriptableObject.CreateInstance<UIElement> ();
		list.listInfo = new ListInfo ();
		list.listInfo.elemwidth = 1;
		list.listInfo.scrollstep = scrollstep;
		list.listInfo.listmode = mode;
		list.listInfo.yspacing = 50;
		list.UpdateList (20);
		return list;
	}

	[Fact]
	public void ScrollPercentIsTheInverseOfScrollList () {
		foreach (ListMode mode in new ListMode[] {ListMode.SmoothScroll, ListMode.StepScroll}) {
			UIElement list = MakeList (mode, 2);
			foreach (float pct in new float[] {0f, 0.13f, 0.5f, 0.77f, 1f}) {
				list.ScrollList (pct);
				Assert.Equal (pct, list.listInfo.ScrollAsPercent (), 5);
			}
		}
	}

	[Fact]
	public void DraggingAListOneRowUpScrollsOneRow () {
		UIElement list = MakeList (ListMode.SmoothScroll, 1);
		list.DoScroll (new Vector3 (100, 300, 0), new Vector3 (100, 350, 0), 0f);
		Assert.Equal (1f, list.listInfo.listscroll + list.listInfo.extrascroll, 3);
	}

	[Fact]
	public void KeyMarkersAreReplacedByTheirValues () {
		string text = "You have {ColdCash} and need {Price}{}!";
		SubstitutionString sub = new SubstitutionString (ref text);
		Assert.Equal (new string[] {"ColdCash", "Price"}, sub.substitutions);
		sub.subobjects [0] = "|100";
		sub.subobjects [1] = 25;
		Assert.Equal ("You have |100 and need 25{}!", sub.GetFullString (ref text));

		string plain = "no markers";
		Assert.Null (new SubstitutionString (ref plain).substitutions);
	}

	[Fact]
	public void AnAnimationEndsAtExactlyOne () {
		AnimInfo_Single fade = new AnimInfo_Single ();
		fade.loaded = true;
		fade.delay = 0.1f;
		fade.time = 0.3f;
		fade.Activate (true);
		Assert.False (fade.IsFinished ());
		for (int frame = 0; frame < 60 && fade.GetCurrentPct (false) < 1f; frame++) {
			Assert.False (fade.IsFinished ());
			fade.timer += 1f / 60f;
		}
		Assert.InRange (fade.timer, 0.4f - 1e-5f, 0.4f + 1f / 60f);
		Assert.Equal (1f, fade.GetCurrentPct (false));
		Assert.Equal (1f, fade.GetCurrentPct (true));
		Assert.True (fade.IsFinished ());

		AnimInfo_Single unused = new AnimInfo_Single ();
		unused.Activate (true);
		Assert.True (unused.IsFinished ());
	}

	// An upper anchor hangs the text down from its top whichever way it runs: it turns about the same height.
	[Fact]
	public void UpperAnchoredTextTurnsAboutTheSameHeight () {
		UIBitmapTextSprite sprite = new UIBitmapTextSprite ();
		sprite.textDesc.font = new BitmapFontDesc ("Arial", 24, null, null, null, null, 0, 0, null, 5, 1f, 1);
		sprite.textDesc.width = 120;
		sprite.textDesc.height = 40;
		sprite.textDesc.anchor = TextAnchor.UpperCenter;
		float height = sprite.GetCenter ().y;
		sprite.textDesc.anchor = TextAnchor.UpperRight;
		Assert.Equal (new Vector2 (-120f, height), sprite.GetCenter ());
	}

	[Fact]
	public void ARadioGroupSwitchesTheOthersOffFirst () {
		UIElement[] buttons = new UIElement[3];
		List<string> changes = new List<string> ();
		for (int i = 0; i < buttons.Length; i++) {
			buttons [i] = ScriptableObject.CreateInstance<UIElement> ();
			buttons [i].name = "B" + i;
			buttons [i].AddCallback ((element, ev) => {
				if (ev == UIEvent.ButtonOnChanged) {
					changes.Add (element.name + (element.on ? " on" : " off"));
				}
				return false;
			});
		}
		UIUtils.MakeRadioGroup (0, buttons);
		UIUtils.MakeRadioGroup (0, buttons);
		changes.Clear ();

		buttons [2].DoEvent (UIEvent.Click);
		Assert.Equal (new bool[] {false, false, true}, new bool[] {buttons [0].on, buttons [1].on, buttons [2].on});
		Assert.Equal (new string[] {"B0 off", "B2 on"}, changes.ToArray ());

		buttons [2].DoEvent (UIEvent.Click);
		Assert.True (buttons [2].on);
	}
}
