// The jobs of the shell, each through the host's scenes from the Start screen, then the rules the pages rest on.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

public class ShellJobsTests : TestGame
{
	// A fresh game on the Start screen, holding `money` cold cash.
	static void Start(int money = 0)
	{
		Game.Boot();
		Game.Run("seconds 2\nclick PlayButton\nframes 5");
		SaveDataInterface.curSaveData.money = money;
	}

	// A flick up on a list (x, y: its centred row) by a little less than one row (dy): it settles on the next item.
	static string Next(int x, int y, int dy)
	{
		return string.Format("touch 0 down {0} {1}\nframes 1\ntouch 0 move {0} {2}\nframes 1\ntouch 0 up {0} {2}\nseconds 2\n", x, y, y + dy);
	}

	const string DebugMenu = "click ToggleDebugMenuButton\n";

	// ---- jobs ----

	[Fact]
	public void ChoosingACharacterRedressesTheBoarderAndIsSaved()
	{
		Start();
		string o = Game.Run("click CharacterSelectButton\nframes 10\nclick FemaleButton\nframes 30\nstate\nclick BackButton\nframes 5");
		Assert.Contains("camera=CharacterMenu boarderAnim=CharacterSelectFemale boarder=female_head+female_torso+female_pants+skin_40000", o);

		Game.Boot();
		o = Game.Run("seconds 2\nclick PlayButton\nframes 5\nstate");
		Assert.Contains("selected build: 1", o);
		Assert.Contains("boarder=female_head", o);
	}

	[Fact]
	public void TheBoardShopComparesBuysWithCashAndSelects()
	{
		Start();
		Game.Run("click BoardSelectButton\nframes 30");
		string o = Game.Run(Next(220, 380, 60) + "screen\nclick BuyButton\nframes 3\nscreen\nclick CancelButton\nframes 3");
		Assert.Contains("BoardNameText: Powder Hound", o);
		Assert.Contains("SpeedMeter: bar 0.0-0.3\nSpeedMeterDelta: bar 0.3-0.6 green", o);
		Assert.Contains("DialogBodyText: This costs |2,500 but you have |0.", o);

		SaveDataInterface.curSaveData.money = 3000;
		o = Game.Run("click BuyButton\nframes 3\nscreen\nstate");
		Assert.Contains("SpeedMeter: bar 0.0-0.6", o);
		Assert.Contains("BuyButtonText: SELECT", o);
		Assert.Contains("money=500", o);
		Assert.Equal(3505, SaveDataInterface.curSaveData.selectedBoard);

		Game.Run(Next(220, 380, -60) + "click BuyButton\nframes 3");
		Assert.Equal(3504, SaveDataInterface.curSaveData.selectedBoard);
	}

	[Fact]
	public void TheSkinShopPreviewsBuysAndKeepsTheSelectedSkin()
	{
		Start(1200);
		Game.Run("click BoardSelectButton\nframes 30\nclick SelectSkinButton\nframes 30");
		string o = Game.Run(Next(220, 380, 60) + "screen\nstate\nclick BuyButton\nframes 3\nstate");
		Assert.Contains("SkinNameText: Flames", o);
		Assert.Contains("camera=SkinMenu boarderAnim=BoardSelect boarder=male_head+male_torso+male_pants+skin_40001 money=1200", o);
		Assert.Contains("skin_40001 money=200", o);

		o = Game.Run(Next(220, 380, 60) + "state\nclick BackButton\nframes 30\nstate");
		Assert.Contains("page=SkinSelect game=Normal camera=SkinMenu boarderAnim=BoardSelect boarder=male_head+male_torso+male_pants+skin_40002", o);
		Assert.Contains("page=BoardSelect game=Normal camera=BoardMenu boarderAnim=BoardSelect boarder=male_head+male_torso+male_pants+skin_40001", o);
		Assert.Equal(40001, SaveDataInterface.curSaveData.selectedSkin);

		Game.Boot();   // the save holds the selected skin, not the one browsed to last
		Game.Run("seconds 2");
		Assert.Equal(40001, SaveDataInterface.curSaveData.selectedSkin);
	}

	[Fact]
	public void TheTrickShopListsTricksWhosePrerequisiteIsOwnedBuysAndPreviews()
	{
		Start(1000);
		Game.Run("click TrickSelectButton\nframes 30");
		List<string> before = Tricks();
		Assert.Contains("Mute Tweaked", before);
		Assert.DoesNotContain("Melon Tweaked", before);

		string o = Game.Run(Next(220, 400, 70) + Next(220, 400, 70) + Next(220, 400, 70) + Next(220, 400, 70) + "screen\nstate\nclick BuyButton\nframes 3\nstate");
		Assert.Contains("TrickNameText: Melon", o);
		Assert.Contains("camera=TrickMenu boarderAnim=Grab_Melon", o);
		Assert.Contains("money=0", o);
		Assert.Contains(5011, SaveDataInterface.curSaveData.purchasedTricks);
		Assert.Contains("Melon Tweaked", Tricks());
		Assert.Contains("Method", Tricks());

		o = Game.Run("click PreviewButton\nframes 30\nstate\nclick PreviewButton\nframes 30\nstate");
		Assert.Contains("page=TrickSelectZoomed game=Normal camera=TrickMenuZoomed", o);
		Assert.Contains("page=TrickSelect game=Normal camera=TrickMenu", o);
	}

	static List<string> Tricks()
	{
		Item[] items = (Item[])typeof(TrickSelectPage).GetField("theItems", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(ShellManager.instance.currentPage);
		return new List<Item>(items).ConvertAll(i => i.name);
	}

	[Fact]
	public void MountainsAreBoughtWithCashOrLockedByMedalPointsAndShowTheirRuns()
	{
		Start();
		// a tap on the centred row does what its SELECT does, and the list stays on that row: a second tap says so again
		string o = Game.Run("click MapSelectButton\nframes 30\n" + Next(640, 385, 115) + "tap 640 385\nframes 3\nclick ConfirmButton\nframes 3\ntap 640 385\nframes 3\nscreen\nclick ConfirmButton\nframes 3\n" + Next(640, 385, 115) + "click BuyButton\nframes 3\nscreen\nclick CancelButton\nframes 3");
		Assert.Contains("UnlockCostText: LOCKED 3", o);               // Angel's Peak: 3 medal points to go
		Assert.Contains("DialogHeadingText: MOUNTAIN LOCKED\nDialogBodyText: You need 3 more Medal Points", o);
		Assert.Contains("DialogBodyText: This costs |5,000 but you have |0.", o);

		SaveDataInterface.curSaveData.money = 5000;
		o = Game.Run("click BuyButton\nframes 3\nscreen\nstate\ntap 640 385\nframes 5\nscreen\nclick BackButton\nframes 5\nstate");
		Assert.Contains("MedalPointsText: Medal Points 0/6", o);
		Assert.Contains("money=0", o);
		Assert.Contains("AreaNameText: CANYON\nNamePlate: Red Rock\nNewIndicator: NEW\nLockedText: LOCKED 4", o);
		Assert.Contains("page=MountainSelect", o.Substring(o.LastIndexOf("scene=")));
	}

	[Fact]
	public void TheRunGridShowsMedalsLockedRunsAndAnUnlockedRunLoadsItsLevel()
	{
		Start();
		string o = Game.Run("click MapSelectButton\nframes 30\nclick BuyButton\nframes 5\nscreen\nclick LockedButton\nclick LockedButton\nframes 3\nscreen\nclick ConfirmButton\nframes 3");
		Assert.Contains("NamePlate: First Tracks\nNewIndicator: NEW\nLockedText: LOCKED 1\nLockedText: LOCKED 2", o);
		Assert.Contains("DialogHeadingText: RUN LOCKED", o);

		o = Game.Run("click BackButton\nframes 3\nclick BackButton\nframes 3\n" + DebugMenu + "click UnlockNextButton\n" + DebugMenu + "click MapSelectButton\nframes 30\nclick BuyButton\nframes 5\nscreen");
		Assert.Contains("NamePlate: First Tracks\nGoldIcon: GOLD\nNamePlate: Air Time", o);

		o = Game.Run("tap 230 470\nseconds 3\nstate");
		Assert.Contains("Loading level: Tutorial_New\n", o);
		Assert.Contains("scene=Tutorial_New page=InGameHud", o);
	}

	[Fact]
	public void TheBankGoesThroughBillingAndLeavesTheMoneyUnpaid()
	{
		Start(1234);
		string o = Game.Run("click BankButton\nframes 30\nscreen\nclick BuyButton\nscreen\nframes 10\nscreen\nclick ConfirmButton\nframes 3\nstate");
		Assert.Contains("CashNameText: Pile of Cash", o);
		Assert.Contains("DialogBodyText: Purchasing item", o);
		Assert.Contains("DialogHeadingText: PURCHASE CANCELED", o);
		Assert.Contains("page=Bank game=Normal", o);
		Assert.Contains("money=1234", o);
	}

	[Fact]
	public void TheCreditsScrollATapSpeedsThemUpAndContinueReturnsToTheShell()
	{
		// Continue returns to the shell from a level (from the shell itself the loading screen takes its restart path)
		Start();
		Game.Run("click MapSelectButton\nframes 30\nclick BuyButton\nframes 5\nclick IncompleteButton\nseconds 3");
		string o = Game.Run(DebugMenu + "click BurkeButton12\n" + DebugMenu + "tap 640 360\ntap 640 360\nseconds 20\nclick ContinueButton\nseconds 3\nstate");
		Assert.Contains("scene=Shell_3gs page=StartScreen", o);

		// shown again in the same session, from the shell, on the UI loaded anew: scrolling four times faster after two
		// taps, Continue shows within 20 s instead of 75 s
		o = Game.Run(DebugMenu + "click BurkeButton12\n" + DebugMenu + "tap 640 360\ntap 640 360\nseconds 20\nstate\nscreen");
		Assert.Contains("page=CreditsScreen", o);
		Assert.Contains("HeadingText: SummitX Snowboarding\nContinueButtonText: CONTINUE", o);
	}

	[Fact]
	public void BackOnTheStartScreenAfterAThirdGoldItsDialogsComeOneAtATime()
	{
		Start();
		Game.Run(DebugMenu + "click UnlockNextButton\nclick UnlockNextButton\nclick UnlockNextButton\n" + DebugMenu + "click MapSelectButton\nframes 30\nclick BuyButton\nframes 5\nclick IncompleteButton\nseconds 4\nclick PauseButton\nframes 3\nclick QuitButton\nseconds 4");
		string purchase = Game.Run("screen\nclick ConfirmButton\nframes 3");
		string rate = Game.Run("screen\nclick ConfirmButton\nframes 3");
		Assert.Contains("DialogHeadingText: PURCHASE ITEMS", purchase);
		Assert.DoesNotContain("RATE SUMMITX", purchase);
		Assert.Contains("DialogHeadingText: RATE SUMMITX SNOWBOARDING", rate);
		Assert.Contains("EtceteraBinding.showWebPage: https://play.google.com/store/apps/details?id=com.galrarex", rate);
	}

	[Fact]
	public void TheDebugMenuGivesMoneySavesLoadsUnlocksAndDeletes()
	{
		Start();
		string o = Game.Run(DebugMenu + "click UnlockTheWorldButton\nclick SaveDataButton\nstate");
		Assert.Contains("money=5000 medals=0", o);
		SaveDataInterface.curSaveData.money = 1;
		o = Game.Run("click LoadDataButton\nstate\nclick UnlockNextButton\nstate\nclick UnlockAllButton\nstate");
		Assert.Contains("Loading existing save data.", o);
		Assert.Contains("money=5000 medals=0", o);
		Assert.Contains("money=5000 medals=3", o);
		Assert.Contains("money=5000 medals=30", o);

		o = Game.Run("click DeleteSaveDataButton\nseconds 3\nstate");
		Assert.Contains("Creating new save data since none exists.", o);
		Assert.Contains("page=LandingScreen game=Normal camera=MainMenu", o);
		Assert.Contains("money=0 medals=0", o);
	}

	[Fact]
	public void TheDebugMenuMovesTheRidersTriggerThresholds()
	{
		Start();
		Game.Run("click MapSelectButton\nframes 30\nclick BuyButton\nframes 5\nclick IncompleteButton\nseconds 3");
		string o = Game.Run(DebugMenu + "frames 2\nscreen\nclick IncreaseTurnTrigger\nclick DecreaseSlideTrigger\nframes 2\nscreen");
		Assert.Contains("TurnValueText: Turn 0.50", o);
		Assert.Contains("TurnValueText: Turn 0.51", o);
		Assert.Contains("SlideValueText: Slide 0.99", o);
	}

	[Fact]
	public void EveryPageHasTheMenusBackAndItsBuyOrSelectButton()
	{
		Start();
		string[,] pages = { { "CharacterSelectButton", "" }, { "BoardSelectButton", "SELECT" }, { "TrickSelectButton", "BUY" }, { "MapSelectButton", "SELECT" }, { "BankButton", "BUY" } };
		for (int i = 0; i < pages.GetLength(0); i++)
		{
			string o = Game.Run("click " + pages[i, 0] + "\nframes 30\nscreen\nclick BackButton\nframes 30\nstate");
			Assert.Contains("BackButtonText: BACK", o);
			if (pages[i, 1].Length > 0) Assert.Contains("BuyButtonText: " + pages[i, 1], o);
			else Assert.DoesNotContain("BuyButtonText", o);
			Assert.Contains("page=StartScreen", o);
		}

		// the standard dialog's BANK button opens the bank
		string bank = Game.Run("click TrickSelectButton\nframes 30\n" + Next(220, 400, 70) + "click BuyButton\nframes 3\nclick ConfirmButton\nframes 5\nstate");
		Assert.Contains("page=Bank", bank);
	}

	// ---- rules ----

	[Theory]
	[InlineData(2499, false)]
	[InlineData(2500, true)]
	public void ABoardIsBoughtOnlyWithEnoughMoney(int money, bool bought)
	{
		Start(money);
		Game.Run("click BoardSelectButton\nframes 30\n" + Next(220, 380, 60) + "click BuyButton\nframes 3");
		Assert.Equal(bought, SaveDataInterface.curSaveData.purchasedItems.Contains(3505));
		Assert.Equal(bought ? 0 : money, SaveDataInterface.curSaveData.money);
	}

	[Fact]
	public void AnAreaUnlocksWithTheMedalPointsOfItsCheapestRun()
	{
		Start();
		ProgressionAreaData peak = ProgressionInterface.GetAreaData().Find(a => a.name == "Angel's Peak");
		Assert.False(ProgressionInterface.IsAreaUnlocked(peak));
		Assert.Equal(3, ProgressionInterface.GetMedalPointsToUnlockArea(peak));
		SaveDataInterface.curSaveData.medals = 3;
		Assert.True(ProgressionInterface.IsAreaUnlocked(peak));
	}

	// a text whose box is lower than one line of its font shows only its first line
	[Fact]
	public void ATextInABoxLowerThanItsFontShowsItsFirstLine()
	{
		Start();
		UIElement bank = UISystem.instance.GetElementByName("BankButtonText");	// Arial 24: a line is 20 px high
		bank.SetMaxHeight(10);
		bank.SetText("A\nB");
		string o = Game.Run("frames 1\nscreen");
		Assert.DoesNotContain("Exception", o);
		Assert.Contains("BankButtonText: A\\nB", o);
		Assert.Equal(1, bank.GetTextNumLines(bank.Text));
	}

	// With no template group of its own the UI loads group zero, and a font mesh made from one texture has no
	// control texture to give the distance-field material.
	[Fact]
	public void ATemplateGroupOutOfRangeLoadsGroupZeroAndAOneTextureFontMeshBuilds()
	{
		Start();
		Assert.True(UIInstanceManager.InitRuntimeTemplateManager(-1));
		UIOptions.instance.useDistanceFieldFonts = true;
		Assert.NotNull(UISpriteMesh.Create(null, "Label", new Texture2D(8, 8), "Arial", false));
		UIOptions.instance.useDistanceFieldFonts = false;
	}

	[Fact]
	public void AnUnpaidPurchaseLeavesTheMoneyAsItWas()
	{
		Start(1234);
		Item pack = ItemManager.instance.GetAllItemsWithMonetaryValue()[0];
		string id = pack.itunesid;
		PurchaseManager.Purchase(id);
		Game.Run("frames 10\nclick ConfirmButton\nframes 3");
		Assert.Equal(1234, SaveDataInterface.curSaveData.money);

		PurchaseManager.Purchase(id);   // only a store's answer of success pays
		IABAndroidManager.RaisePurchaseSucceededForTests(id);
		Assert.Equal(1234 + pack.monetaryValue, SaveDataInterface.curSaveData.money);
	}
}
