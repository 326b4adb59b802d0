/*
 * Builds a flat list of heading and name rows once, then scrolls a list element through it on a
 * timer and ends with a button that loads the Shell level. Init fills creditsData from the fixed
 * arrays, with blank padding rows between sections. CreditsListCallback copies one row into each
 * list entry the element requests by index. UpdatePage moves the scroll from 0 to 1 over 75
 * seconds at normal speed, lets taps speed it up, and reveals the continue button half a second
 * after the end.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One list row: a heading, a name, or both empty for a blank spacer row.
/// </summary>
[AddComponentMenu("Frontend/Credits Screen Page")]
public class CreditsData
{
	public string heading = string.Empty;
	public string name    = string.Empty;
	
	public CreditsData(string h, string n)
	{
		heading = h;
		name    = n;
	}
}

/// <summary>
/// Three lines per music entry; Init prints line2 only after line1, and line3 only after line2.
/// </summary>
public class BandInfo
{
	public string line1;
	public string line2;
	public string line3;
	
	public BandInfo(string s1, string s2, string s3)
	{
		line1 = s1;
		line2 = s2;
		line3 = s3;
	}
}

public class CreditsScreenPage : ShellPage
{
	/// <summary>
	/// Counts of blank rows before the first text, after the last, and between sections.
	/// </summary>
	private const int INTRO_PADDING = 14;
	private const int OUTRO_PADDING = 7;
	private const int COMPANY_SPACING = 5;
	/// <summary>
	/// Seconds for a full scroll at speed 1.
	/// </summary>
	private const float CREDITS_SCROLL_TIME = 75f;

	private bool scrollingCredits;
	private bool delayingButtonDisplay;
	private float timer;
	private UIElement theListElement;
	private UIElement continueButton;

	/// <summary>
	/// Lets Init return early when the rows were already built for the same list element, so
	/// creditsData is not appended twice.
	/// </summary>
	private bool isInitializedHack = false;

	private string[] freeRange = new string[]
	{
		"Aaron Pell",
		"Tessa Marlowe",
		"Curtis Vandel",
		"Owen Vandel",
		"Gunnar Ostby",
		"Noel Parrish",
		"Victor Lasko",
		"Dean Corwin",
		"Eli Barstow",
		"Nora Barstow",
		"Grant Holloway",
		"Reid Tolman",
		"Marcus Quill",
		"Ian Ashcroft",
		"Louis Benning",
		"Calvin Yeung",
		"Philip Dorsey",
		"Toby Renner",
		"Jonah Whitlock",
		"Luka Varga",
		"Hazel Prewitt",
		"Russell Obey",
		"Gunnar Ostby",
	};
	
	/// <summary>
	/// Not sorted by Init, so these rows keep their declared order.
	/// </summary>
	private string[] galrarex = new string[] 
	{
		"Minho Seo",
		"Jiwoo Baek",
		"Sora Nam",
		"Yuna (Haeun) Cho",
		"Dahye Song",
		"Tae-ho Shin",
		"Min-jae Choi",
		"Sang-hoon Ahn",
		"Ha-neul Jeon",
		"Eun-ji Ryu",
		"Dong-hyun Oh",
		"Ji-ho Moon",
		"Joon, HWANGBO",
		"Se-jin Yoo",
		"Bo Ra Han",
	};
	
	private string[] specialThanks = new string[]
	{
		"Stuart Kendle",
		"Automaton Snowboards",
		"Pop Outerwear",
		"Unity Technologies",
		"Unity Park (PIKKOTEKK)",
		"The Unity3D Community"
	}; 
	
	private string[] specialDogs = new string[]
	{
		"Ripley",
		"Chino",
		"Minniee J",
		"Teddy",
		"Leibniz",
		"Littlefoot",
		"Zephyr",
	};
	
	private BandInfo[] bandInfo = new BandInfo[]
	{
		new BandInfo("Cartographer",
			"Uneasy on the Eyes",
			"feedbackloop.net/cartographer"),
		new BandInfo("Cripple and Casino",
			"Crossroad",
			"www.crippleandcasino.com"),
		new BandInfo("ESWS",
			"Halo King",
			"tardcoreinternational.com/bands/ESWS.html"),
		new BandInfo("Ex Wives",
			"Stave",
			"www.xwvs.com"),
		new BandInfo("Generalissimo",
			"Thousand Yard Stare",
			"www.generalissimo.mu"),
		new BandInfo("Guitar vs. Gravity",
			"City of the Future",
			"www.gvsg.net"),
		new BandInfo("Have Special Power",
			"Black Charity",
			"www.havespecialpower.com"),
		new BandInfo("Hurry Up Shotgun",
			"Somebody Called",
			"www.hurryupshotgun.com"),
		new BandInfo("IfIHadAHiFi",
			"Song for the Dead Millionaire",
			"thehifi.blogspot.com"),
		new BandInfo("Long Thaw",
			"Help Computer",
			"www.myspace.com/longthaw"),
		new BandInfo("Moggs",
			"Take Take Take",
			"www.moggs.com"),
		new BandInfo("Mount Vicious",
			"Princess of the Brodeo",
			"www.mountvicious.com"),
		new BandInfo("Pegataur",
			"The Weeping Quiver",
			"www.facebook.com/pegataur"),
		new BandInfo("Police Teeth",
			"Taking a **** on Company Time",
			"www.facebook.com/policeteeth"),
		new BandInfo("Repeat After Me",
			"In the Cool of the Night",
			"www.facebook.com/ramisaband"),
		new BandInfo("Replicator",
			"Epoch",
			"www.replicator5000.com"),
		new BandInfo("Snailface",
			"I Am a Warlord",
			"www.wordclock.com/snailface"),
		new BandInfo("Stay Gold Pony Boy",
			"Tony Coca's Revenge",
			"www.sgpb.com"),
		new BandInfo("The Bismarck",
			"Death is for Heroes",
			"www.thebismarck.net"),
		new BandInfo("USS Horsewhip",
			"Amish Rakefight",
			"www.myspace.com/usshorsewhip"),
		new BandInfo("Victory and Associates",
			"Funundrum",
			"www.victoryandassociates.com"),
		new BandInfo("Will Witt",
			"No I Don't (produced by Count Bassy)",
			"www.youtube.com/yambomusic")
	};
	
	/// <summary>
	/// Scales elapsed time; each tap doubles it up to 4, and it resets to 1 on enable and at the
	/// end of the scroll.
	/// </summary>
	private float speedMultiplier = 1.0f;
	
	public static CreditsScreenPage instance {
		get {
			return Singleton<CreditsScreenPage>.instance;
		}
	}

	private List< CreditsData > creditsData = new List<CreditsData>();
	
	public override void Init() {

		if (isInitializedHack && theListElement == ScreenElement["CreditsElement"]) {
			return;
		}
		isInitializedHack = true;
		creditsData.Clear();

		// Random.Range with int bounds excludes the upper bound, so this is a coin flip between 0
		// and 1.
		bool useLastNameAlpha = (Random.Range(0, 2) == 0);
		
		// sort the ones we don't care about randomizing...
		System.Array.Sort(specialThanks);
		
		// When true the sort is by whole string, so by first word; when false it is by last word.
		// The sorts work in place, so the arrays keep that order afterwards.
		if (useLastNameAlpha) {
			System.Array.Sort(freeRange);
			System.Array.Sort(specialDogs);
		} else {
			// fix up our lists to use last names for sorting, and then revert back
			LastNameAlphaSort(freeRange);
			LastNameAlphaSort(specialDogs);
		}

		#region init creditData

		// intro padding
		AddPaddingToCreditsData(INTRO_PADDING);
		
		// intro attribution
		AddNameToCreditsData("SummitX Snowboarding");
		AddNameToCreditsData("v.1.0.0");
		AddPaddingToCreditsData(2);
		AddNameToCreditsData("Copyright 2011 Tallpine Studio LLC.");
		AddNameToCreditsData("Published by GalraRex Corp.");
		AddNameToCreditsData("All Rights Reserved");
		AddPaddingToCreditsData(2);
		
		// companies and names
		AddCompanyToCreditsData("Tallpine Studio", freeRange);
		AddPaddingToCreditsData(COMPANY_SPACING);
		
		AddCompanyToCreditsData("GalraRex", galrarex);
		AddPaddingToCreditsData(COMPANY_SPACING);
		
		AddCompanyToCreditsData("Special Thanks", specialThanks);
		AddPaddingToCreditsData(COMPANY_SPACING);
		
		AddCompanyToCreditsData("Tallpine Dogs", specialDogs);
		AddPaddingToCreditsData(COMPANY_SPACING);
		
		// music attribution
		AddHeadingToCreditsData("Music");
		// An entry with an empty line1 adds nothing, not even padding; every other entry is
		// followed by one blank row.
		for(int i = 0; i < bandInfo.Length; i++) {
			if(!string.IsNullOrEmpty(bandInfo[i].line1)) {
				AddNameToCreditsData(bandInfo[i].line1);
				if(!string.IsNullOrEmpty(bandInfo[i].line2)) {
					AddNameToCreditsData("\'" + bandInfo[i].line2 + "\'");
					if(!string.IsNullOrEmpty(bandInfo[i].line3)) {
						AddNameToCreditsData(bandInfo[i].line3);
					}
				}
				AddPaddingToCreditsData(1);
			}
		}
		AddPaddingToCreditsData(COMPANY_SPACING);
		
		// outro
		AddNameToCreditsData("Thank you for playing, check");
		AddNameToCreditsData("back frequently for updates.");
		AddHeadingToCreditsData("SummitX Snowboarding");
		
		// outro padding
		AddPaddingToCreditsData(OUTRO_PADDING);
		
		#endregion

		theListElement = ScreenElement["CreditsElement"];
		theListElement.layerFlags = theListElement.layerFlags | 16;
		theListElement.AddCallback( CreditsListCallback );
		// The element is sized from the row count and then raises ListChanged with a listIndex
		// into creditsData for each row.
		theListElement.UpdateList( creditsData.Count );
		
		continueButton = ScreenElement["ContinueButton"];
		// Hidden until UpdatePage finishes the scroll.
		continueButton.SetEnabled(false);
		continueButton.AddCallback(ButtonClicked);
	}
	
	public override void OnScreenEnable()
	{
		base.OnScreenEnable();
		UIMobilePersistentMenu.SetState(PersistentMenuState.Off); // makes sure the logo is in the right place
		speedMultiplier = 1.0f;
		timer = 0.0f;

		// Rewinds to the top and hides the button every time the screen is shown.
		theListElement.SetScrollValue(0.0f);
		continueButton.SetEnabled(false);
		scrollingCredits = true;
		
		Analytics.Screen("Credits");
	}
	
	
	public bool ButtonClicked(UIElement element, UIEvent ev)
	{
		if (ev == UIEvent.ButtonClicked)
		{
			if (element == continueButton)
			{
				PersistentData.instance.nextLevel = "Shell";
				PersistentData.instance.LoadNextLevel();
				
				// fade out
				if (SoundManager.instance != null && SoundManager.instance.audio.isPlaying) {
					// Only faded when music is playing, and then over a tenth of a second.
					UIMobilePersistentMenu.instance.musicManager.fadeOut = true;
					UIMobilePersistentMenu.instance.musicManager.fadeOutTime = 0.1f; // fade super quick!
				}

				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Padding rows have both heading and name empty.
	/// </summary>
	private void AddPaddingToCreditsData(int numSpaces)
	{
		for (int i = 0; i < numSpaces; ++i)
		{
			creditsData.Add(new CreditsData(string.Empty, string.Empty));
		}
	}
	
	private void AddCompanyToCreditsData(string companyName, string[] employeeNames)
	{
		AddHeadingToCreditsData(companyName);
		AddNamesToCreditsData(employeeNames);
	}
	
	private void AddNamesToCreditsData(string[] names)
	{
		for (int i = 0; i < names.Length; ++i)
		{
			AddNameToCreditsData(names[i]);
		}
	}
	
	private void AddNameToCreditsData(string name)
	{
		creditsData.Add(new CreditsData(string.Empty, name));
	}
	
	private void AddHeadingToCreditsData(string heading)
	{
		creditsData.Add(new CreditsData(heading, string.Empty));
	}

	public bool CreditsListCallback( UIElement element, UIEvent ev )
	{
		if( ev == UIEvent.ListChanged )
		{
			// listIndex must lie within creditsData, which holds because the list was sized from
			// its Count.
			CreditsData data = creditsData[ element.listIndex ];
			element.ChangeData( "HeadingField", data.heading );
			element.ChangeData( "NameField", data.name );
			return true;
		}
		
		return false; 
	}
	
	public override void UpdatePage()
	{
		if (!isInitialized || ScreenElement == null)
		{
			return;
		}

		// add to the timer, speed it up if they tap the screen!
		timer += Time.deltaTime * speedMultiplier;
		// Each new press doubles the speed, clamped to 1..4, giving 1, 2, 4, 4. The change applies
		// from the next frame because timer has already advanced. At 4x the 75-second scroll takes
		// about 18.75 seconds.
		if (InputEx.GetMouseButtonDown(0)) {
			speedMultiplier = Mathf.Clamp(speedMultiplier * 2.0f, 1.0f, 4.0f);
		}

		if (scrollingCredits)
		{
			// Elapsed time over 75 seconds, clamped to 0..1; for example, 30 seconds at speed 1
			// gives 0.4.
			float scrollFactor = Mathf.Clamp01(timer / CREDITS_SCROLL_TIME);
			theListElement.SetScrollValue(scrollFactor);
			
			// we're done, wait to enable button
			if (scrollFactor >= 1.0f)
			{
				// The timer and speed reset so the half-second wait below starts from the end of
				// the scroll at normal speed.
				scrollingCredits = false;
				delayingButtonDisplay = true;
				timer = 0.0f;
				speedMultiplier = 1.0f;
			}
		}
		
		if (delayingButtonDisplay && timer > 0.5f)
		{
			delayingButtonDisplay = false;
			continueButton.SetEnabled(true);
		}
	}

	// sorts manually based on last name
	private void LastNameAlphaSort(string[] names)
	{
		// Swaps to last word first, sorts, then swaps back, so "First Last" is sorted as "Last
		// First".
		ReverseFirstAndLastNames(names);
		System.Array.Sort(names);
		ReverseFirstAndLastNames(names); // reverts to normal!
	}

	// reverses first and last names so we can use built-in alpha sort for last names :P
	private void ReverseFirstAndLastNames(string[] names)
	{
		// A name without a space is left as it is.
		for (int i = 0; i < names.Length; ++i)
		{
			// don't go out of bounds!
			if (!names[i].Contains(" "))
			{
				continue;
			}
			
			// Example: "First Last" has its last space at 5 and a length of 10, so firstLength is
			// 4. Substring(6, 4) gives "Last" and Substring(0, 5) gives "First", producing "Last
			// First"; applying the swap again restores "First Last".
			int lastSpaceIndex = names[i].LastIndexOf(" ");
			
			int firstStart = lastSpaceIndex;
			int firstLength = names[i].Length - lastSpaceIndex - 1;
			
			names[i] = names[i].Substring(lastSpaceIndex + 1, firstLength) + " " + names[i].Substring(0, firstStart);
		}
	}
}
