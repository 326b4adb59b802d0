/*
 * Scores a skater's tricks and combos every physics step, and keeps run tallies and saved stats.
 * FixedUpdate runs its steps in a fixed order: air time and rotation sums first, then trick
 * detection, trick-object tracking, landing grading, combo timing, distance tallies and bonus
 * time. Later steps therefore read the adjusted angles and landing state that earlier steps set in
 * the same frame. A combo is a list of ComboItem entries: AddTrick appends an open item,
 * UpdateTrick and SetSpin grow its finalScore, CloseTrick folds it into currentComboScore, and
 * CloseCombo applies comboMultiplier, records totals, stats and achievements, then starts the
 * timed reset. Most trick, speed and air state lives on the Skater and is read or written through
 * the forwarding properties.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

//keeps track of score/combo state
//checks for complex tricks
//checks makes/breaks
public class TrickTracker : MonoBehaviour {

    /// <summary>
    /// When true, AddToTrickObjectList logs each object it adds.
    /// </summary>
    public bool debug = false;

    /// <summary>
    /// Active while tricks are scoring; Resetting and ResettingFromBail count comboResetTimer down
    /// to InstantComboReset, which returns the state to Inactive.
    /// </summary>
    public enum ComboState {
        Active,
        Resetting,
        ResettingFromBail,
        Inactive,
    }

    //Make sure that input kind values are contiguous
    //and add a custom frame data querying function
    public enum eTrackValue
    {
        /// <summary>
        /// Each value indexes trackedValues, so eTrackLastComboScore is index 0, which CloseCombo
        /// and the analytics code read directly as trackedValues[0].
        /// </summary>
        eTrackLastComboScore,
        eTrackBestComboScore,
        eTrackTotalScore,

        eTrackLastGrindDistance,
        eTrackBestGrindDistance,
        eTrackTotalGrindDistance,

        eTrackLastVertHeight,
        eTrackBestVertHeight,
        eTrackTotalVertHeight,
            
        eTrackLastFallHeight,
        eTrackBestFallHeight,
        eTrackTotalFallHeight,

        eTrackLastFlatDistance,
        eTrackBestFlatDistance,
        eTrackTotalFlatDistance,

        eTrackLastSurfaceDistance,
        eTrackBestSurfaceDistance,
        eTrackTotalSurfaceDistance,

        eTrackLastManualDistance,
        eTrackBestManualDistance,
        eTrackTotalManualDistance,

        eTrackLastSpin,
        eTrackLastFlip,
        eTrackLastRoll,
        
        eTrackBestSpin,
        eTrackBestFlip,
        eTrackBestRoll,

        eTrackTotalSpin,
        eTrackTotalFlip,
        eTrackTotalRoll,

        eTrackLastGrabDuration,
        eTrackBestGrabDuration,
        eTrackTotalGrabDuration,

        eTrackBestTrickObjects,

        /// <summary>
        /// An array length, not a tracked value; it sizes trackedValues and bounds the loops in
        /// PrintFullTallies and ResetForChallenge.
        /// </summary>
        eTRACK_TOTAL_LENGTH
    }

    /// <summary>
    /// Holds a selection of Last and Best tracked values; this list is not read within this class.
    /// </summary>
    static internal eTrackValue[] omitFromLeaderboards = new eTrackValue[]{
        eTrackValue.eTrackLastComboScore,
        eTrackValue.eTrackLastGrindDistance,
        eTrackValue.eTrackLastVertHeight,
        eTrackValue.eTrackLastFallHeight,
        eTrackValue.eTrackLastManualDistance,
        eTrackValue.eTrackLastSpin,
        eTrackValue.eTrackLastGrabDuration,
        //must be in sync with the menu text in SportSinglePlayerMenu     
        eTrackValue.eTrackBestGrindDistance,
        eTrackValue.eTrackBestVertHeight,
        eTrackValue.eTrackBestFallHeight,
        eTrackValue.eTrackBestManualDistance,
        eTrackValue.eTrackBestSpin,
        eTrackValue.eTrackBestGrabDuration,
        eTrackValue.eTrackBestTrickObjects
    };

    /// <summary>
    /// Seven Total tracked values; like omitFromLeaderboards, it is not read within this class.
    /// </summary>
    static internal eTrackValue[] totalTrackValues = new eTrackValue[]{
        eTrackValue.eTrackTotalScore,
        eTrackValue.eTrackTotalGrindDistance,
        eTrackValue.eTrackTotalVertHeight,
        eTrackValue.eTrackTotalFallHeight,
        eTrackValue.eTrackTotalManualDistance,
        eTrackValue.eTrackTotalSpin,
        eTrackValue.eTrackTotalGrabDuration
    };

    /// <summary>
    /// These properties forward to fields on the Skater, so reads and writes here change the
    /// skater's own trick, locomotion state, timer and delta time.
    /// </summary>
    Skater.TrickType trickType {
        get { return skater.trickType; }
        set { skater.trickType = value; }
    }
    
    Skater.TrickType lastTrick
    {
        get { return skater.lastTrick; }
        set { skater.lastTrick = value; }
    }

    Skater.Loco state {
        get { return skater.lState; }
        set { skater.lState = value; }
    }

    float timer {
        get { return skater.locoTimer; }
        set { skater.locoTimer = value; }
    }

    float dT {
        get { return skater.dT; }
        set { skater.dT = value; }
    }

    /// <summary>
    /// lastFrameComboState is copied at the end of FixedUpdate, so during a step it holds the state
    /// from the previous step.
    /// </summary>
    internal ComboState comboState = ComboState.Inactive;
    internal ComboState lastFrameComboState = ComboState.Inactive;

    /// <summary>
    /// Counts down from comboResetMaxTime (one second) in visual time while a combo is resetting;
    /// when it reaches zero the item list is cleared.
    /// </summary>
    public float comboResetTimer;
    internal float comboResetMaxTime = 1.0f;

    //added to combo when landing after a trick in air.
    //dependent on the amount of trick completed in air.
    //e.g. lean in/out, spin, flip, roll.
    public float comboMeterDelta = 2.0f;

    /// <summary>
    /// UpdateTrick accumulates meters travelled during grinds and seconds held during grabs here;
    /// ChangeTrick zeroes it whenever trickType changes.
    /// </summary>
    internal float currentTrickScalar; //0-1 amount of trick completed
    /// <summary>
    /// Ticks down only while the combo is Active and the skater is grounded; AddTrick and each new
    /// rotation step in SetSpin refill it to comboMaxTime.
    /// </summary>
    public float comboTimeRemaining; //countdown to force complete
    public float comboMaxTime = 8; //reset comboTimeRemaining to this time

    /// <summary>
    /// Sum of the closed items' finalScore, each truncated to int; the open item's score is added
    /// only by GetComboScore until CloseTrick banks it.
    /// </summary>
    public int currentComboScore;
    /// <summary>
    /// Items are in the order performed; the last entry is the one still being scored while its
    /// open flag is set.
    /// </summary>
    public List<ComboItem> comboList;

    /// <summary>
    /// UpdateBonusTime consumes and zeroes this each step; nothing in this class adds to it.
    /// </summary>
    internal float flagBonusTime = 0;
    internal List<ComboObject> trickObjects; //list of objects to apply multiplier to when trick completed, cleared on combo close
    /// <summary>
    /// Receives the same ComboObject instances as trickObjects but is cleared only by
    /// ResetForChallenge, so in-place type changes made through trickObjects show here too.
    /// </summary>
    List<ComboObject> totalTrickObjects; //used only for stats

    //two ways to do this
    //  do a set of makes break names
    //      example 50-50 grind/bs 50-50 grind
    //      manual & nosemanual
    //      as far as I know there is no way to combine these two types of tricks
    //          with a powerslide for example

    int[] trickFrequency; //num times a trick is done, used for degression algorithms
    /// <summary>
    /// Seconds the current trickType has been held, advanced by skater.dT; it must pass
    /// trickDebounceTime before the trick enters the combo.
    /// </summary>
    float trickTimer;

    /// <summary>
    /// Base score and display name for each trick; the name is also the key for the saved per-trick
    /// stats that CloseTrick writes and AllGrabsAndFlipsDone reads. AddTrick looks up entries by
    /// the trick's integer value after Start sorts this array.
    /// </summary>
    public TrickItem[] TrickList = new TrickItem[] {
        new TrickItem( Skater.TrickType.Grind50Frontside             , 2000, "FS 50-50 Grind"),
        new TrickItem( Skater.TrickType.Grind50Backside              , 2000, "BS 50-50 Grind"),
        new TrickItem( Skater.TrickType.Grind50FrontsideReversed     , 2000, "FS 50-50 Grind Reversed"),
        new TrickItem( Skater.TrickType.Grind50BacksideReversed      , 2000, "BS 50-50 Grind Reversed"),
        new TrickItem( Skater.TrickType.BoardSlideFront              , 2000, "FS Board Slide"),
        new TrickItem( Skater.TrickType.BoardSlideBack               , 2000, "BS Board Slide"),
        new TrickItem( Skater.TrickType.Ollie                        , 100,  String.Empty),   //special case             
        new TrickItem( Skater.TrickType.Air                          , 100,  String.Empty),   //special case
        //must be in sync with trickOfTheRunPage GenerateData
        new TrickItem( Skater.TrickType.GrabBS                       , 2000, "Backside Grab"),
        new TrickItem( Skater.TrickType.GrabFS                       , 2000, "Frontside Grab"),
        new TrickItem( Skater.TrickType.GrabNose                     , 2000, "Nose Grab"),
        new TrickItem( Skater.TrickType.GrabNoseTweaked              , 2000, "Nose Grab Tweaked"),
        new TrickItem( Skater.TrickType.GrabTail                     , 2000, "Tail Grab"),
        new TrickItem( Skater.TrickType.GrabTailTweaked              , 2000, "Tail Grab Tweaked"),
        new TrickItem( Skater.TrickType.GrabMelon                    , 2000, "Melon"),
        new TrickItem( Skater.TrickType.GrabMelonTweaked             , 2000, "Watermelon"),
        new TrickItem( Skater.TrickType.GrabMute                     , 2000, "Mute"),
        new TrickItem( Skater.TrickType.GrabMuteTweaked              , 2000, "Mute Tweaked"),
        new TrickItem( Skater.TrickType.GrabNuclear                  , 2000, "Nuclear"),
        new TrickItem( Skater.TrickType.GrabNuclearTweaked           , 2000, "Nuclear Tweaked"),
        new TrickItem( Skater.TrickType.GrabStaleFish                , 2400, "Stale Fish"),
        new TrickItem( Skater.TrickType.GrabStaleFishTweaked         , 2400, "Stale Fish Tweaked"),
        new TrickItem( Skater.TrickType.GrabMethod                   , 2400, "Method"),
        new TrickItem( Skater.TrickType.GrabMethodTweaked            , 2400, "Method Tweaked"),
        new TrickItem( Skater.TrickType.GrabCrail                    , 2600, "Crail"),
        new TrickItem( Skater.TrickType.GrabCrailTweaked             , 2600, "Crail Tweaked"),
        new TrickItem( Skater.TrickType.GrabChickenSalad             , 2600, "Chicken Salad"),
        new TrickItem( Skater.TrickType.GrabChickenSaladTweaked      , 2600, "Chicken Salad Tweaked"),
        new TrickItem( Skater.TrickType.GrabCanadianBacon            , 2600, "Canadian Bacon"),
        new TrickItem( Skater.TrickType.GrabCanadianBaconTweaked     , 2600, "Canadian Bacon Tweaked"),
        new TrickItem( Skater.TrickType.GrabRoastBeef                , 2400, "Roast Beef"),
        new TrickItem( Skater.TrickType.GrabRoastBeefTweaked         , 2400, "Roast Beef Tweaked"),
        new TrickItem( Skater.TrickType.GrabJapanAir                 , 2600, "Japan Air"),
        new TrickItem( Skater.TrickType.GrabJapanAirTweaked          , 2600, "Japan Air Tweaked"),
        new TrickItem( Skater.TrickType.GrabSlob                     , 2600, "Slob"),         
        new TrickItem( Skater.TrickType.GrabSlobTweaked              , 2600, "Slob Tweaked"),
        new TrickItem( Skater.TrickType.GrabSuitCase                 , 2700, "Suit Case"),
        new TrickItem( Skater.TrickType.GrabSuitCaseTweaked          , 2700, "Suit Case Tweaked"),
        new TrickItem( Skater.TrickType.GrabFSTweaked                , 2000, "Tweaked Frontside"),
        new TrickItem( Skater.TrickType.GrabBSTweaked                , 2000, "Tweaked Backside"),
    };
    
    //how long you need to e holding the trick before adding it to the combo
    public float trickDebounceTime = 0.2f;

    //combo score mods for grind and manual
    public float grindScorePerMeter = 10; //new grind score is scorePerMeter * meters grinded + base
    public float manualScorePerSecond = 100f;
    /// <summary>
    /// AddTrick overwrites this for each grab, air or ollie, so the initial value is only the rate
    /// used before the first such trick.
    /// </summary>
    public float grabScorePerSecond = 400.0f;

    /// <summary>
    /// Reused buffer returned by GetActiveComboList; callers get the same list object each time,
    /// refilled on every call.
    /// </summary>
    List<string> activeComboList = new List<string>();
    /// <summary>
    /// Starts at 1 and grows in SetSpin by a bonus that shrinks with repeats for each new rotation
    /// step; InstantComboReset sets it back to 1.
    /// </summary>
    internal float comboMultiplier = 1;

    /// <summary>
    /// Completed rotations by axis and direction, counted on landing in UpdateSpinTracking; SetSpin
    /// uses them to shrink bonuses for repeats. Only Start zeroes them.
    /// </summary>
    int[] flipCount = new int[(int)FlipType.NUM_FLIPS];
    enum FlipType
    {
        FRONT_SPIN,
        BACK_SPIN,
        FRONT_FLIP,
        BACK_FLIP,
        FRONT_ROLL,
        BACK_ROLL,
        NUM_FLIPS
    }

    /// <summary>
    /// SetSpin adds the base score to the open item's finalScore and the multiplier bonus to
    /// comboMultiplier for the axis it rewards when a new rotation step appears.
    /// </summary>
    public int spin180BaseScore = 200;
    public float spin180MultiplierBonus = 0.25f;
    public int flipBaseScore = 400;
    public float flipMultiplierBonus = 1f;
    public int rollBaseScore = 600;
    public float rollMultiplierBonus = 1f;

    internal Skater skater;

    internal Skater.TrickType lastFrameTrick;

    public float landingPeakMultiplier = 2f;
    public float landingPerfectMultiplier = 1.5f;
    public float landingSloppyMultiplier = 0.5f;
    public int landingPeakScoreBonus = 500;
    public int landingPerfectScoreBonus = 500;
    public int landingGoodScoreBonus = 300;

    /// <summary>
    /// Run tallies indexed by eTrackValue; most Last values restart at each takeoff or at the start
    /// of a grind, manual or grab, while Best and Total values are kept until ResetForChallenge.
    /// </summary>
    internal double[] trackedValues = new double[(int)eTrackValue.eTRACK_TOTAL_LENGTH];

    /// <summary>
    /// Loaded from the SpeedBest stat in Start, raised while grounded in UpdateTalleys, and written
    /// back in OnDestroy.
    /// </summary>
    float fastestEver = 0; //m/s

    /// <summary>
    /// Used twice: SetSpin adds it before rounding rotation down, so a turn within 45 degrees of a
    /// step counts, and SetLanding calls a landing sloppy when an angle exceeds it.
    /// </summary>
    public float spinSlopDelta = 45f;
    /// <summary>
    /// For a rotating landing to count as Perfect, both the board-to-velocity angle and the
    /// board-to-landing-normal angle must be under this.
    /// </summary>
    public float spinPerfectDelta = 10f;
    internal LandingStyle landingStyle = LandingStyle.None;
    internal LandingStyle lastLandingStyle = LandingStyle.None;

    internal float landingNotificationTime = 2f;
    internal bool comboClosedThisFrame = false;

    /// <summary>
    /// fromMultiplier and fromObj hold a pending FROM object: a takeoff surface is committed to
    /// trickObjects only when a later OVER, TO or GRIND shows where the jump went.
    /// </summary>
    float fromMultiplier = 0;
    GameObject fromObj = null;

    /// <summary>
    /// Terrain types at takeoff and of the last terrain flown over; together they decide whether a
    /// jump cleared rock between two non-rock surfaces.
    /// </summary>
    TerrainType fromType = TerrainType.Default;
    TerrainType overType = TerrainType.Default;

    /// <summary>
    /// Analytics parameter dictionaries, reused across events and cleared before each fill.
    /// </summary>
    Dictionary<string,string> comboParams = new Dictionary<string,string>();
    Dictionary<string,string> trickParams = new Dictionary<string,string>();
    Dictionary<string,string> bailParams = new Dictionary<string,string>();

    /// <summary>
    /// Allocates the lists and counters that the update methods use, so FixedUpdate and the public
    /// methods expect Start to have run. lastRot is seeded so the first air step measures rotation
    /// from the spawn pose.
    /// </summary>
    public void Start () {
        skater = GetComponent<Skater>();

        lastRot = skater.myTransform.rotation;

        // AddTrick reads TrickList[(int)trick], so after this sort entry i must describe trick
        // type i.
        Array.Sort(TrickList);

        // Repeat counts per trick type for this component's lifetime; AddTrick divides base scores
        // by them, so a trick's value drops with each repeat.
        trickFrequency = new int[(int)Skater.TrickType.NumTricks];
        for( int i = 0; i < (int)Skater.TrickType.NumTricks; i++ )
        {
            trickFrequency[i] = 0;
        }
        trickObjects = new List<ComboObject>();
        totalTrickObjects = new List<ComboObject>();
        comboList = new List<ComboItem>();

        totalBonusTime = 0;
        lastTotalScore = 0f;

        fastestEver = SaveDataInterface.GetFloatStat("SpeedBest");
        for( int i = 0; i < (int)FlipType.NUM_FLIPS; ++i )
        {
            flipCount[i] = 0;
        }
        totalFlips = 0;
    }

    public float optGrabHoldTime = 0.5f;

    /// <summary>
    /// When the component goes away, saves the session's top speed and refreshes the saved
    /// trick-count and grab-point stats.
    /// </summary>
    void OnDestroy()
    {
        if( fastestEver > SaveDataInterface.GetFloatStat( "SpeedBest" ) )
        {
            Util.DebugLog( "fastest (meters per sec) " + fastestEver.ToString() );
            //best meters per sec to 100 mph
            if( SaveDataInterface.GetFloatStat( "SpeedBest" ) * 2.23693f < 100.0f
                && fastestEver * 2.23693f >= 100.0f )
            {
                // 2.23693 converts meters per second to miles per hour, so about 44.7 m/s is 100
                // mph; the achievement fires only in the session that first crosses that mark.
                AchievementManager.ReportAchievement( "SpeedBurn", 1.0f );
            }
            SaveDataInterface.SetFloatStat( "SpeedBest", fastestEver );
        }

        //this count could get skewed if player upgrades flip/grab
        //trick score per flip and grab used to be saved along with flipDone bool
        //and grabTime (tok them out since was covered by skill upgrades)
        AllGrabsAndFlipsDone();

    }

    /// <summary>
    /// Recomputes lifetime totals from saved stats rather than from this session. A trick counts
    /// once its per-name count is positive, and the six rotation directions count from their saved
    /// totals, so the maximum is TrickList.Length plus six.
    /// </summary>
    void AllGrabsAndFlipsDone()
    {
        int tricksDone = 0;
        float totalGrabTime = 0;
        foreach( TrickItem trick in TrickList )
        {
            if( SaveDataInterface.GetIntStat( trick.name ) > 0 )
            {
                tricksDone++;
            }
            // Sums the saved Points of every TrickList entry, grinds and board slides included,
            // not only grabs.
            totalGrabTime += SaveDataInterface.GetFloatStat( trick.name + "Points" );
        }
        // Spin directions need at least 180 saved degrees; flips and rolls count once their saved
        // total is above zero.
        if( SaveDataInterface.GetIntStat( "TotalFrontSpinDegrees" ) >= 180 )
            tricksDone++;
        if( SaveDataInterface.GetIntStat( "TotalBackSpinDegrees" ) >= 180 )
            tricksDone++;
        if( SaveDataInterface.GetIntStat( "TotalFrontFlips" ) > 0 )
            tricksDone++;
        if( SaveDataInterface.GetIntStat( "TotalBackFlips" ) > 0 )
            tricksDone++;
        if( SaveDataInterface.GetIntStat( "TotalFrontRolls" ) > 0 )
            tricksDone++;
        if( SaveDataInterface.GetIntStat( "TotalBackRolls" ) > 0 )
            tricksDone++;

        // Only raises the stored count, so progress is reported only when a new trick type has
        // been done since the last save.
        if( SaveDataInterface.GetIntStat( "TricksDone" ) < tricksDone )
        {
            SaveDataInterface.SetIntStat("TricksDone", tricksDone);

            //master of tricks
            AchievementManager.ReportAchievement( "MasterOfTricks", ( float )tricksDone / ( float )( TrickList.Length + ( int )FlipType.NUM_FLIPS ) );
        }

        // GrabDuration progress is reported as a fraction of 500000 points, e.g. 125000 points
        // reports 0.25, and completion is reported once, on the update that crosses the mark.
        if( SaveDataInterface.GetFloatStat( "GrabPointsTotal" ) < totalGrabTime )
        {
            if( SaveDataInterface.GetFloatStat( "GrabPointsTotal" ) < 500000.0f
                && totalGrabTime >= 500000.0f )
            {
                AchievementManager.ReportAchievement( "GrabDuration", 1 );
            }
            else if( totalGrabTime < 500000.0f )
            {
                AchievementManager.ReportAchievement( "GrabDuration", totalGrabTime / 500000.0f );
            }

            SaveDataInterface.SetFloatStat( "GrabPointsTotal", totalGrabTime );
        }
    }

    /// <summary>
    /// Order matters: UpdateSpinTracking zeroes the adjusted angles on takeoff before
    /// UpdateTrickObjects adds the Air item that copies them, and it runs the final SetSpin on
    /// landing before UpdateLanding grades the landing. The last-frame copies are taken at the end
    /// so every step compares against the previous step.
    /// </summary>
    public void FixedUpdate () {
        AirTime();
        UpdateSpinTracking();
        UpdateTrickTracking();
        UpdateTrickObjects();
        UpdateLanding();
        UpdateComboTimer();
        UpdateTalleys();
        UpdateBonusTime();
        lastFrameTrick = trickType;
        lastFrameComboState = comboState;
   }

    /// <summary>
    /// Marks the combo live and clears the last combo score. The 0.05-second floor keeps
    /// UpdateComboTimer from closing the combo in the same step it starts; AddTrick then refills
    /// the timer to comboMaxTime.
    /// </summary>
    internal void ComboActivate()
    {
        comboState = ComboState.Active;
        comboResetTimer = 0;
        trackedValues[( int )eTrackValue.eTrackLastComboScore] = 0;
        comboTimeRemaining = Mathf.Max( comboTimeRemaining, 0.05f );
    }

    /// <summary>
    /// Starts the timed reset: comboList and the scores stay in place for comboResetMaxTime, so the
    /// finished combo can still be read, while trickObjects is cleared at once.
    /// </summary>
    public void ResetCombo() {
        trackedValues[(int)eTrackValue.eTrackLastComboScore] = 0;
        comboTimeRemaining = 0;   
        comboState = ComboState.Resetting;
        comboResetTimer = comboResetMaxTime;

        trickObjects.Clear();
    }

    /// <summary>
    /// Ends the combo immediately: clears the item list and score and restores a multiplier of 1.
    /// </summary>
    public void InstantComboReset( bool fromBail )
    {
        comboList.Clear();  
        comboState = ComboState.Inactive;
        comboResetTimer = 0;
        currentComboScore = 0;
        comboMultiplier = 1;
    }

    /// <summary>
    /// Called on the first Bailing step. If there is a combo it reports the interrupted combo to
    /// analytics, then runs ResetCombo and overrides the state so UpdateComboTimer knows the reset
    /// came from a bail. CloseCombo is not called, so the combo's score never reaches the totals.
    /// </summary>
    public void ResetComboFromBail()
    {
        if( comboList.Count > 0 )
        {
            bailParams.Clear();
            bailParams.Add( "currentComboScore", Analytics.FiveBucketRange( currentComboScore, 20000f ) );
            bailParams.Add( "comboMultiplier", Analytics.FiveBucketRange( comboMultiplier, 10f ) );
            bailParams.Add( "comboScore", Analytics.FiveBucketRange( ( float )trackedValues[0], 200000f ) );
            bailParams.Add( "spins", Analytics.FiveBucketRange( comboList[ comboList.Count - 1 ].spinAngle, 8f ) );
            bailParams.Add( "rolls", Analytics.FiveBucketRange( comboList[ comboList.Count - 1 ].flipAngle, 10f ) );
            bailParams.Add( "flips", Analytics.FiveBucketRange( comboList[ comboList.Count - 1 ].rollAngle, 8f ) );
            bailParams.Add( "time", Analytics.FiveBucketRange( comboList[ comboList.Count - 1 ].scalar, 9f ) );
            Analytics.Event( "BailInCombo", bailParams );
        }

        ResetCombo();   
        comboState = ComboState.ResettingFromBail;

        if( InGameHudPage.instance != null )
        {
            InGameHudPage.instance.CloseTrickTracker( false );
        }
    }

    /// <summary>
    /// The resetting states count down in visual time. An active combo loses physics time only
    /// while grounded, so a long air never times out; CloseCombo runs on the step after the counter
    /// reaches zero or below.
    /// </summary>
    private void UpdateComboTimer()
    {
        if( comboState == ComboState.Resetting || comboState == ComboState.ResettingFromBail )
        {
            comboResetTimer -= PersistentData.instance.GetDeltaVisualTime();
            if( comboResetTimer <= 0 )
            {
                InstantComboReset( comboState == ComboState.ResettingFromBail );
            }
        }
        else if( comboState == ComboState.Active && !skater.AirState( skater.lState ) )
        {
            if( comboTimeRemaining <= 0 )
            {
                CloseCombo();
            }
            comboTimeRemaining -= PersistentData.instance.GetDeltaPhysicsTime();
        }
    }

    /// <summary>
    /// Finishes the combo: closes any open item so its score is included, writes the last, best and
    /// total scores, reports analytics, saves records and achievements, then starts the timed
    /// reset. The steps after the score update read comboList's last item, so at least one item
    /// must exist.
    /// </summary>
    public void CloseCombo()
    {
        if( comboList.Count > 0 && comboList[ comboList.Count - 1 ].open )
        {
            CloseTrick();
        }

        if( trackedValues[(int)eTrackValue.eTrackBestTrickObjects] < trickObjects.Count )
        {
            trackedValues[(int)eTrackValue.eTrackBestTrickObjects] = trickObjects.Count;
        }

        // Example: 3000 points with a multiplier of 1.5 records 4500 as the last combo score,
        // which is then added to the total.
        trackedValues[(int)eTrackValue.eTrackLastComboScore] = currentComboScore * comboMultiplier;

        // Index 0 is eTrackLastComboScore, so this compares the best against the score just
        // written.
        if( trackedValues[(int)eTrackValue.eTrackBestComboScore] < trackedValues[0] )
        {
            trackedValues[(int)eTrackValue.eTrackBestComboScore] = trackedValues[(int)eTrackValue.eTrackLastComboScore];
        }
        
        trackedValues[(int)eTrackValue.eTrackTotalScore] += trackedValues[(int)eTrackValue.eTrackLastComboScore];

        comboParams.Clear();
        comboParams.Add( "currentComboScore", Analytics.FiveBucketRange( currentComboScore, 20000f ) );
        comboParams.Add( "comboMultiplier", Analytics.FiveBucketRange( comboMultiplier, 10f ) );
        comboParams.Add( "comboScore", Analytics.FiveBucketRange( ( float ) trackedValues[0], 200000f ) );
        comboParams.Add( "spins", Analytics.FiveBucketRange( comboList[ comboList.Count - 1 ].spinAngle, 8f ) );
        comboParams.Add( "rolls", Analytics.FiveBucketRange( comboList[ comboList.Count - 1 ].flipAngle, 10f ) );
        comboParams.Add( "flips", Analytics.FiveBucketRange( comboList[ comboList.Count - 1 ].rollAngle, 8f ) );
        comboParams.Add( "landing", comboList[ comboList.Count - 1 ].landing.ToString() );
        comboParams.Add( "time", Analytics.FiveBucketRange( comboList[ comboList.Count - 1 ].scalar, 9f ) );
        comboParams.Add( "speed", Analytics.FiveBucketRange( skater.speed, 70f ) );
        Analytics.Event( "ComboComplete", comboParams );

        comboClosedThisFrame = true;

        int bestScore = SaveDataInterface.GetIntStat( "HighestComboScore" );
        // GetTotalTrickScore returns currentComboScore times comboMultiplier as an int, since the
        // last item is closed by now.
        int score = GetTotalTrickScore();
        // A stored best of 0 is treated as no record yet.
        if( score > bestScore || bestScore == 0 )
        {
            SaveDataInterface.SetIntStat( "HighestComboScore", score );
        }
        SaveDataInterface.UpdateIntStat( "TotalComboScore", score );

        if( score >= 30000 )
        {
            AchievementManager.ReportAchievement( "BigCombo", 1 );
        }
        if( score >= 75000 )
        {
            AchievementManager.ReportAchievement( "HugeCombo", 1 );
        }

        // Flip, roll and spin records come from the last item only. flipAngle and rollAngle are
        // whole rotations while spinAngle is in degrees, hence the divide by 180 below: 540
        // degrees is 3 spins.
        if( comboList[ comboList.Count - 1 ].flipAngle > 0 )
        {
            int totalFlips = SaveDataInterface.GetIntStat( "TotalFlips" );
            int mostFlips = SaveDataInterface.GetIntStat( "MostFlips" );
            int currentFlips = comboList[ comboList.Count - 1 ].flipAngle;

            // A lifetime total of zero, read before the update below, means this is the first
            // flip.
            if( totalFlips == 0 ) //new stat
                AchievementManager.ReportAchievement( "FirstFlip", 1 );

            if( currentFlips > mostFlips )
            {
                SaveDataInterface.SetIntStat( "MostFlips", currentFlips );
            }
            SaveDataInterface.UpdateIntStat( "TotalFlips", currentFlips );

            if( currentFlips >= 4 )
            {
                AchievementManager.ReportAchievement( "QuadAwesome", 1 );
            }
        }
        if( comboList[ comboList.Count - 1 ].rollAngle > 0 ) 
        {
            int mostRolls = SaveDataInterface.GetIntStat( "MostRolls" );
            int currentRolls = comboList[ comboList.Count - 1 ].rollAngle;
            if( currentRolls > mostRolls )
            {
                SaveDataInterface.SetIntStat( "MostRolls", currentRolls );
            }
            SaveDataInterface.UpdateIntStat( "TotalRolls", currentRolls );
        }
        if( comboList[ comboList.Count - 1 ].spinAngle > 0 )
        {
            int mostSpins = SaveDataInterface.GetIntStat( "MostSpins" );
        
            int currentSpins = comboList[ comboList.Count - 1 ].spinAngle / 180;
            if( currentSpins > mostSpins )
            {
                SaveDataInterface.SetIntStat( "MostSpins", currentSpins );
            }
            SaveDataInterface.UpdateIntStat( "TotalSpins", currentSpins );
            int totalSpins = SaveDataInterface.GetIntStat( "TotalSpins" );
            Util.DebugLog( "spinAngle: " + comboList[ comboList.Count - 1 ].spinAngle +
                ", currentSpins: " + currentSpins + ", totalSpins: " + totalSpins );

            // BigSpin progress is lifetime half-turns divided by 100.
            float spins = totalSpins / 100.0f;
            AchievementManager.ReportAchievement( "BigSpin", spins );
        }
        
        //hang time 5 minutes total - 300
        if( airTimer > 0.0f )
        {
            // airTimer still holds the last air's duration, because AirTime resets it only on the
            // next takeoff. HangTime progress is lifetime hang seconds divided by 300, reported
            // while the total before this update is under 300.
            float mostHang = SaveDataInterface.GetFloatStat( "MostHangTime" );
            if( airTimer > mostHang )
            {
                SaveDataInterface.SetFloatStat( "MostHangTime", airTimer );
            }
          
            float oldHangTime = SaveDataInterface.GetFloatStat( "TotalHangTime" );
            SaveDataInterface.UpdateFloatStat( "TotalHangTime", airTimer );
            float newHangTime = SaveDataInterface.GetFloatStat( "TotalHangTime" );
            if( oldHangTime < 300.0f )
            {
                float hangTime = newHangTime / 300.0f;                
                AchievementManager.ReportAchievement( "HangTime", hangTime );
            }
        }

        // Only Perfect landings feed an achievement, with a goal of 25; Sloppy and Danger only
        // update counts, and None records nothing.
        switch( landingStyle )
        {
            case LandingStyle.Perfect:
                SaveDataInterface.UpdateIntStat( "TotalPerfectLandings", 1 );
                int landings = SaveDataInterface.GetIntStat( "TotalPerfectLandings" );
                float perfectLandings = landings / 25.0f;
                AchievementManager.ReportAchievement( "PerfectLanding", perfectLandings );
             break;
            case LandingStyle.Sloppy:
                SaveDataInterface.UpdateIntStat( "TotalSloppyLandings", 1 );
             break;
            case LandingStyle.Danger:
                SaveDataInterface.UpdateIntStat( "TotalDangerLandings", 1 );
             break;
        }

        ResetCombo();
    }

    // these things give a combo bonus depending on how much time is spent manualing/grinding/grabbing
    private void AttemptAddToTrickObjectList( GameObject obj, TrickMultType type )
    {
        // Sometimes the terrain type is invalid
        if( obj == null )
            return;

        // When the object matches the newest entry, repeats are dropped: the same type (except
        // VERT), OVER after FROM or VERT, and FROM or TO after GRIND. OVER followed by TO or VERT
        // retypes that entry in place instead of adding a new one, because the object flown over
        // was then landed on or ridden as vert.
        if( trickObjects.Count > 0 && trickObjects[ trickObjects.Count - 1 ].obj == obj )
        {
            if( trickObjects[ trickObjects.Count - 1 ].type == type && type != TrickMultType.VERT )
                return;
            else if( trickObjects[ trickObjects.Count - 1 ].type == TrickMultType.FROM && type == TrickMultType.OVER )
                return;
            else if( trickObjects[ trickObjects.Count - 1 ].type == TrickMultType.VERT && type == TrickMultType.OVER )
                return;
            else if( trickObjects[ trickObjects.Count - 1 ].type == TrickMultType.GRIND && type == TrickMultType.FROM )
                return;
            else if( trickObjects[ trickObjects.Count - 1 ].type == TrickMultType.GRIND && type == TrickMultType.TO )
                return;
            else if( trickObjects[ trickObjects.Count - 1 ].type == TrickMultType.OVER && type == TrickMultType.TO )
            {
                // The retype also changes the same instance in totalTrickObjects, and clearing
                // nonTransitionTrick lets GetLastTrickObject return it.
                trickObjects[ trickObjects.Count - 1 ].type = TrickMultType.TO;
                nonTransitionTrick = false;
                return;
            }
            else if( trickObjects[ trickObjects.Count - 1 ].type == TrickMultType.OVER && type == TrickMultType.VERT )
            {
                trickObjects[ trickObjects.Count - 1 ].type = TrickMultType.VERT;
                nonTransitionTrick = false;
                return;
            }
        }
        // While the skater is still above the pending takeoff object, it is not recorded again as
        // FROM or counted as flown over.
        if( fromObj == obj )
        {
            if( type == TrickMultType.FROM )
                return;
            else if( type == TrickMultType.OVER )
                return;
        }

        // Unity Terrain objects are scored by terrain type instead of collider multipliers; the
        // only entry this branch can add is a ROCK entry worth 2.0.
        Terrain t = obj.GetComponent<Terrain>();
        if( t != null )
        {
            TerrainType terrainType = skater.board.GetTerrainTypeFromTerrainAlpha( t ); 
            switch( type )
            {
                case TrickMultType.FROM: //as we slide down the ramp/slope
                    fromType = terrainType;
                    overType = TerrainType.Default;
                    break;
                case TrickMultType.OVER:
                    // Once overType is Rock it stays Rock until the next FROM, so passing over
                    // rock anywhere during the jump counts.
                    if( overType != TerrainType.Rock )
                        overType = terrainType; //just finds the last thing we went over
                    break;
                case TrickMultType.TO:
                    // Example: take off from grass, fly over rock, land on dirt. fromType is not
                    // Rock, overType is Rock, and the landing type is not Rock, so a ROCK entry is
                    // added.
                    if( fromType != TerrainType.Rock && overType == TerrainType.Rock && terrainType != TerrainType.Rock )
                    {
                        AddToTrickObjectList( obj, TrickMultType.ROCK, 2.0f );
                    }
                    break;
            }
        }
        else
        {
            // Non-terrain objects need a TerrainTypeCollider; objects with neither component are
            // ignored.
            TerrainTypeCollider tt = obj.GetComponent<TerrainTypeCollider>();
            if( tt != null )
            {
                float mult = 0.0f;
                switch( type )
                {
                    case TrickMultType.FROM: //as we slide down the ramp/slope
                        // FROM is held as pending rather than added, so a takeoff counts only once
                        // the jump reaches an OVER, TO or GRIND.
                        fromMultiplier = tt.trickFromToMultiplier;
                        fromObj = obj;
                        break;
                    case TrickMultType.TO:
                        // Commits the pending takeoff before the landing object is added, which
                        // keeps FROM ahead of TO in the list.
                        if( fromMultiplier != 0.0f )
                            AddToTrickObjectList( fromObj, TrickMultType.FROM, fromMultiplier );

                        mult = tt.trickFromToMultiplier;
                        fromMultiplier = 0;
                        fromObj = null;
                        break;
                    case TrickMultType.OVER:
                        mult = tt.trickOverMultiplier;
                        if( fromMultiplier != 0.0f )
                            AddToTrickObjectList( fromObj, TrickMultType.FROM, fromMultiplier );

                        fromMultiplier = 0;
                        fromObj = null;
                        break;
                    case TrickMultType.MANUAL:
                        mult = tt.trickManualMultiplier;
                        break;
                    case TrickMultType.GRIND:
                        mult = tt.trickGrindMultiplier;
                        // Grinding the object the skater launched from doesn't count it as a FROM.
                        if( fromMultiplier != 0.0f && fromObj != obj ) 
                            AddToTrickObjectList( fromObj, TrickMultType.FROM, fromMultiplier );

                        fromMultiplier = 0;
                        fromObj = null;
                        break;
                    // A vert launch discards any pending FROM without committing it.
                    case TrickMultType.VERT:
                        mult = tt.trickVertMultiplier;
                        fromMultiplier = 0;
                        fromObj = null;
                        break;
                }
                // A zero multiplier on the collider means that object doesn't score for this kind
                // of contact.
                if( mult != 0 )
                {
                    AddToTrickObjectList( obj, type, mult );
                }
            }
        }
    }

    /// <summary>
    /// Appends one ComboObject to both the combo's list and the session list, and clears
    /// nonTransitionTrick so GetLastTrickObject reports the new entry; the multiplier argument
    /// appears only in the debug log.
    /// </summary>
    private void AddToTrickObjectList( GameObject obj, TrickMultType type, float multiplier )
    {
        int i = 1;

        ComboObject co = new ComboObject();
        co.obj = obj;
        co.type = type;
        trickObjects.Add( co );
        totalTrickObjects.Add( co );
        if( debug )
            Util.DebugLog( "added trickobj " + obj.name + " " + type + " repeated " + i + " multiplier " + multiplier + " total mult " + comboMultiplier );

        nonTransitionTrick = false;
    }

    /// <summary>
    /// Feeds AttemptAddToTrickObjectList from state changes. On takeoff the ground object is
    /// offered as VERT and then FROM; during grinds, vert lips and manuals the ridden object is
    /// offered; on landing the new ground object is offered as TO; and on every air step whatever
    /// lies below is offered.
    /// </summary>
    private void UpdateTrickObjects()
    {
        if( skater == null )
            return;

        //so we can add ground object if jump occured immediately
        if( skater.AirState( state ) && !skater.AirState( skater.lastFrameLstate ) )
        {
            landingStyle = LandingStyle.None;
            if( skater.lState != Skater.Loco.Ollie ) //done in ollie
                AddTrick( Skater.TrickType.Air ); //for grab

            if( skater.board.groundObject != null )
            {
                AttemptAddToTrickObjectList( skater.board.groundObject, TrickMultType.VERT );
                AttemptAddToTrickObjectList( skater.board.groundObject, TrickMultType.FROM );
            }
        }
        else if( state == Skater.Loco.Grinding )
        {
            AttemptAddToTrickObjectList( skater.grinding.grindObj, TrickMultType.GRIND );
        }
        else if( state == Skater.Loco.VertLip )
        {
            AttemptAddToTrickObjectList( skater.board.groundObject, TrickMultType.GRIND );
        }
        else if( (state == Skater.Loco.ManualHeel || state == Skater.Loco.ManualNose) )
        {
            AttemptAddToTrickObjectList( skater.board.groundObject, TrickMultType.MANUAL );
        }
        else if( !skater.AirState( state ) && skater.AirState( skater.lastFrameLstate ) )
        {
            //do this after because we land
            //just track landings for now
            //importantly dont track this if we're grinding
            if( skater.board.groundObject != null )
                AttemptAddToTrickObjectList( skater.board.groundObject, TrickMultType.TO );
        }

        if( skater.AirState( skater.lState ) )
        {
            //track what ramp we're over
            RaycastHit rayOut;
            // Casts 100 m straight down, skipping layers 2, 8 and 14 (layer 2 is Unity's Ignore
            // Raycast layer), and offers whatever collider it hits as OVER.
            if( Physics.Raycast( skater.myTransform.position, Vector3.down, out rayOut, 100.0f, ~( ( 1 << 2 ) | ( 1 << 8 ) | ( 1 << 14 ) ) ) )
            {
                AttemptAddToTrickObjectList( rayOut.collider.gameObject, TrickMultType.OVER );
            }
        }
    }

    /// <summary>
    /// Appends a new open item for the trick, first closing the previous open item so its score is
    /// banked. The new item copies the current adjusted rotation angles.
    /// </summary>
    public void AddTrick( Skater.TrickType trick)
    {
        if( comboList.Count > 0 && comboList[ comboList.Count - 1 ].open )
        {
            CloseTrick();
        }

        // Out-of-range values, including NumTricks, which stands for no trick, are logged and
        // dropped; the previous item has already been closed by then.
        if( trick < 0 || (int)trick >= (int)Skater.TrickType.NumTricks )
        {
            Util.DebugLog( "trying to add illegal trick to trick string " + trick.ToString() );
            return;
        }

        // A trick started during the plain timed reset wipes the old combo at once so the new one
        // starts clean; a reset from a bail is left to run its timer.
        if( comboState == ComboState.Resetting ) //jumped too fast
        {
            InstantComboReset( false );
        }
        TrickItem trickItem = TrickList[ (int)trick ];
        // Counted before scoring, so the first performance divides by 1, the second by 2, and so
        // on.
        trickFrequency[ (int)trick ] += 1;

        //add trick to list
        ComboItem comboItem = new ComboItem();
        comboItem.trick = trickItem;
        comboItem.spinAngle = adjustedSpinAngle;
        comboItem.flipAngle = adjustedFlipAngle;
        comboItem.rollAngle = adjustedRollAngle;
        comboItem.open = true;

        //trick specific scoring
        if( trick >= Skater.TrickType.GrabBS && trick < Skater.TrickType.NumTricks )
        {
            // Grabs start at zero and earn per second in UpdateTrick at this rate: base score over
            // repeats, times the skater's stat multiplier. A second Melon, for example, earns 2000
            // / 2 = 1000 per second before that multiplier.
            grabScorePerSecond = trickItem.score / trickFrequency[(int)trick];
            grabScorePerSecond *= skater.stats.TrickStatScoringmultiplier();
            comboItem.finalScore = 0;
        }
        else if( trick == Skater.TrickType.Air || trick == Skater.TrickType.Ollie ) //special case
        {
            // Air and ollie items earn the flat base score of 100 per second after the first
            // second of air, with no reduction for repeats.
            grabScorePerSecond = trickItem.score;
            comboItem.finalScore = 0;
        }
        else
        {
            // Other tricks get their reduced base score up front; a third BS Board Slide starts at
            // 2000 / 3.
            comboItem.finalScore = (trickItem.score / trickFrequency[(int)trick]);
        }

        comboList.Add( comboItem );

        //if combo is active movement resets its timer
        //when not active that is when you have completed a trick, in the air and have most of the trick done
        {
            // Every added trick keeps the combo alive for another comboMaxTime seconds of ground
            // time.
            ComboActivate();
            comboTimeRemaining = comboMaxTime;
        }
    }

    /// <summary>
    /// Runs each step unless the skater just bailed. A held trickType enters the combo once it has
    /// been held longer than trickDebounceTime, and from then on the open item's finalScore is
    /// recomputed from currentTrickScalar each step.
    /// </summary>
    public void UpdateTrick()
    {
        if( trickTimer > trickDebounceTime && trickType < Skater.TrickType.NumTricks )
        {
            // A new item is added only when the last item is a different trick or is already
            // closed, so holding one trick scores into a single item.
            if( comboList.Count == 0 || comboList[ comboList.Count - 1 ].trick.trickType != trickType || !comboList[ comboList.Count - 1 ].open )
            {
                AddTrick(trickType);

                comboList[comboList.Count - 1].scalar = 0;
            }
        }

        //this needs a bit more management
        switch( trickType )
        {
            case Skater.TrickType.Grind50Frontside:
            case Skater.TrickType.Grind50Backside:
            case Skater.TrickType.Grind50FrontsideReversed:
            case Skater.TrickType.Grind50BacksideReversed:
            case Skater.TrickType.BoardSlideFront:
            case Skater.TrickType.BoardSlideBack:
                // Grinds measure the distance moved since the last step.
                currentTrickScalar += ( skater.myTransform.position - skater.lastPos ).magnitude;
                if( trickTimer > trickDebounceTime )
                {
                    if( comboList.Count > 0 && comboList[ comboList.Count - 1 ].trick.trickType == trickType )
                    {
                        // Grind score is meters times grindScorePerMeter plus the base score
                        // reduced for repeats: 5 m on a second 50-50 gives 5 * 10 + 2000 / 2 =
                        // 1050.
                        if( trickFrequency[(int)trickType] == 0 )
                        {
                            comboList[comboList.Count - 1].finalScore = ( currentTrickScalar * grindScorePerMeter ) + comboList[ comboList.Count - 1 ].trick.score;
                        }
                        else
                        {
                            comboList[comboList.Count - 1].finalScore = (currentTrickScalar * grindScorePerMeter) + (comboList[comboList.Count - 1].trick.score / trickFrequency[(int)trickType]);
                        }

                        comboList[comboList.Count - 1].scalar = currentTrickScalar;
                    }
                }
                break;
        }
        if( trickType >= Skater.TrickType.GrabBS && trickType < Skater.TrickType.NumTricks )
        {
            // Grabs measure seconds held.
            currentTrickScalar += skater.dT;
            if( trickTimer > trickDebounceTime )
            {
                if( comboList.Count > 0 && comboList[ comboList.Count - 1 ].trick.trickType == trickType )
                {
                    float time = currentTrickScalar;
                    // Time held past optGrabHoldTime earns with diminishing returns, and repeats
                    // then scale it down: 1.5 s becomes 0.5 + sqrt(1.0) = 1.5, and a trick done
                    // once is scaled by 4 / (4 + 1) to 1.2 seconds' worth of grabScorePerSecond.
                    if( time > optGrabHoldTime )
                    {
                        time = optGrabHoldTime + Mathf.Sqrt( time - optGrabHoldTime );
                    }
                    time *= 4 / ( 4 + Mathf.Sqrt( trickFrequency[(int)trickType] ) );
                    comboList[comboList.Count - 1].finalScore = time * grabScorePerSecond;

                    comboList[comboList.Count - 1].scalar = currentTrickScalar;
                }
            }
        }
        if( comboList.Count > 0 )
        {
            //update the current jump 
            if( comboList[ comboList.Count - 1 ].trick.trickType == Skater.TrickType.Air
                || comboList[ comboList.Count - 1 ].trick.trickType == Skater.TrickType.Ollie )
            {
                // After one second of air, the Air or Ollie item earns grabScorePerSecond for each
                // second: the step that crosses one second adds the whole airTimer, later air
                // steps add dT, and grounded steps add nothing.
                if( skater.tracker.airTimer > 1.0f )
                {
                    comboList[ comboList.Count - 1 ].finalScore += ( skater.AirState( skater.lState ) ? ( skater.tracker.airTimer - skater.dT > 1.0f ? skater.dT : skater.tracker.airTimer ) : 0f ) * grabScorePerSecond;
                }
            }
        }

        // The timer runs only while some trick is held.
        if( trickType != Skater.TrickType.NumTricks ) //none state
            trickTimer += dT;
    }

    /// <summary>
    /// Closes the last item and banks its finalScore, truncated to int, into currentComboScore,
    /// then reports it and adds to the saved count, time and points stats for that trick name. The
    /// list must not be empty.
    /// </summary>
    public void CloseTrick()
    {
        comboList[ comboList.Count - 1 ].open = false;
        currentComboScore += ( int )comboList[ comboList.Count - 1 ].finalScore;

        trickParams.Clear();
        trickParams.Add( "trick", comboList[ comboList.Count - 1 ].trick.name );
        trickParams.Add( "time", Analytics.FiveBucketRange( comboList[ comboList.Count - 1 ].scalar, 5.0f ) );
        trickParams.Add( "score", Analytics.FiveBucketRange( comboList[ comboList.Count - 1 ].finalScore, 2000.0f ) );
        Analytics.Event( "TrickComplete", trickParams );

        //track total number of each trick
        SaveDataInterface.UpdateIntStat( comboList[ comboList.Count - 1 ].trick.name, 1 );
        SaveDataInterface.UpdateFloatStat( comboList[ comboList.Count - 1 ].trick.name + "Time", comboList[ comboList.Count - 1 ].scalar );
        SaveDataInterface.UpdateFloatStat( comboList[ comboList.Count - 1 ].trick.name + "Points", comboList[ comboList.Count - 1 ].finalScore );
    }

    /// <summary>
    /// Restarts the debounce timer and the measurement when trickType changes, so each trick's
    /// score starts from zero.
    /// </summary>
    public void ChangeTrick()
    {
        trickTimer = 0;
        currentTrickScalar = 0;
    }

    /// <summary>
    /// On the first Bailing step the combo is dropped instead of scored; otherwise a change of
    /// trickType restarts the timers before UpdateTrick runs. lastTrick takes the previous trick
    /// whenever trickType changes, bail or not.
    /// </summary>
    private void UpdateTrickTracking()
    {
        if( skater == null )
            return;

        if( skater.lState == Skater.Loco.Bailing && skater.lastFrameLstate != Skater.Loco.Bailing )
        {
            ResetComboFromBail();
        }
        else
        {
            if( trickType != lastFrameTrick )
            {
                ChangeTrick();
            }
            UpdateTrick();
        }

        if( lastFrameTrick != trickType )
        {
            lastTrick = lastFrameTrick;
        }
    }

    /// <summary>
    /// Keeps the Last, Best and Total distance and height tallies and their saved counterparts,
    /// driven by state edges: values reset when a state starts, accumulate while it lasts, and are
    /// folded into Best and Total when it ends.
    /// </summary>
    private void UpdateTalleys()
    {
        if( skater.AirState( state ) && !skater.AirState( skater.lastFrameLstate ) )
        {
            trackedValues[(int)eTrackValue.eTrackLastVertHeight] = 0;
            trackedValues[(int)eTrackValue.eTrackLastFallHeight] = 0;
            trackedValues[(int)eTrackValue.eTrackLastSurfaceDistance] = 0;
            trackedValues[(int)eTrackValue.eTrackLastFlatDistance] = 0;
            
            // takeOffPos stays Vector3.zero until the first takeoff; the landing branch uses that
            // to skip distance tallies for a landing with no recorded takeoff.
            takeOffPos = skater.myTransform.position;  
        }
        if( !skater.AirState( state ) && skater.AirState( skater.lastFrameLstate ) )
        {
            trackedValues[(int)eTrackValue.eTrackTotalVertHeight] += trackedValues[(int)eTrackValue.eTrackLastVertHeight];
            if( trackedValues[(int)eTrackValue.eTrackLastVertHeight] > trackedValues[(int)eTrackValue.eTrackBestVertHeight] )
            {
                trackedValues[(int)eTrackValue.eTrackBestVertHeight] = trackedValues[(int)eTrackValue.eTrackLastVertHeight];
            }
            SaveDataInterface.UpdateFloatStat( "VertHeightTotal", ( float )trackedValues[(int)eTrackValue.eTrackLastVertHeight] );
            float allTimeBest = SaveDataInterface.GetFloatStat( "VertHeightBest" );
            if( allTimeBest < trackedValues[(int)eTrackValue.eTrackLastVertHeight] )
            {
                SaveDataInterface.SetFloatStat( "VertHeightBest", ( float )trackedValues[(int)eTrackValue.eTrackLastVertHeight] );
            }

            trackedValues[(int)eTrackValue.eTrackTotalFallHeight] += trackedValues[(int)eTrackValue.eTrackLastFallHeight];
            if( trackedValues[(int)eTrackValue.eTrackLastFallHeight] > trackedValues[(int)eTrackValue.eTrackBestFallHeight] )
            {
                trackedValues[(int)eTrackValue.eTrackBestFallHeight] = trackedValues[(int)eTrackValue.eTrackLastFallHeight];
            }
            float allTimeFallTotal = SaveDataInterface.GetFloatStat( "FallHeightTotal" );
            SaveDataInterface.UpdateFloatStat( "FallHeightTotal", ( float )trackedValues[(int)eTrackValue.eTrackLastFallHeight] );
            float newFallTotal = SaveDataInterface.GetFloatStat( "FallHeightTotal" );
            
            allTimeBest = SaveDataInterface.GetFloatStat( "FallHeightBest" );
            // FreeFalling progress is lifetime fall meters divided by 50000, reported while the
            // total before this landing is under that.
            if( allTimeFallTotal < 50000 )
            {
                float magnitude = newFallTotal / 50000;
                AchievementManager.ReportAchievement( "FreeFalling", magnitude );
            }
            if( allTimeBest < trackedValues[(int)eTrackValue.eTrackLastFallHeight] )
            {
                SaveDataInterface.SetFloatStat( "FallHeightBest", ( float )trackedValues[(int)eTrackValue.eTrackLastFallHeight] );
            }
            if( takeOffPos != Vector3.zero )
            {
                // dist is the straight line from takeoff to landing and flatDist is its horizontal
                // part: a takeoff at (0, 2, 0) and a landing at (3, 0, 4) give about 5.39 and 5.
                Vector3 pos = skater.myTransform.position - takeOffPos;
                float dist = pos.magnitude;
                pos.y = 0;
                float flatDist = pos.magnitude;
                trackedValues[(int)eTrackValue.eTrackLastSurfaceDistance] = dist;
                trackedValues[(int)eTrackValue.eTrackTotalSurfaceDistance] += dist;
                if( dist > trackedValues[(int)eTrackValue.eTrackBestSurfaceDistance] )
                {
                    trackedValues[(int)eTrackValue.eTrackBestSurfaceDistance] = dist;
                }
                float oldDistanceTotal = SaveDataInterface.GetFloatStat( "DistanceTotal" );
                SaveDataInterface.UpdateFloatStat( "DistanceTotal", dist );
                float newDistanceTotal = SaveDataInterface.GetFloatStat( "DistanceTotal" );
                allTimeBest = SaveDataInterface.GetFloatStat( "DistanceBest" );
                // GoingTheDistance progress is lifetime meters divided by 25000, following the
                // same pattern as FreeFalling.
                if( oldDistanceTotal < 25000 )
                {
                    float magnitude = newDistanceTotal / 25000;
                    AchievementManager.ReportAchievement( "GoingTheDistance", magnitude );
                }
                if( allTimeBest < dist )
                {
                    SaveDataInterface.SetFloatStat( "DistanceBest", ( float )dist );
                }
                
                trackedValues[(int)eTrackValue.eTrackLastFlatDistance] = flatDist;
                trackedValues[(int)eTrackValue.eTrackTotalFlatDistance] += flatDist;
                if( flatDist > trackedValues[(int)eTrackValue.eTrackBestFlatDistance] )
                {
                    trackedValues[(int)eTrackValue.eTrackBestFlatDistance] = flatDist;
                }
            }
        }

        // Each air step splits vertical movement: rises add to vert height and drops add to fall
        // height, so a jump that goes up 2 m and down 3 m records 2 and 3.
        if( skater.AirState( state ) )
        {
            float dist = skater.myTransform.position.y - skater.lastPos.y;
            if( dist > 0 )
            {
                trackedValues[(int)eTrackValue.eTrackLastVertHeight] += dist;
            }
            else
            {
                trackedValues[(int)eTrackValue.eTrackLastFallHeight] -= dist;
            }
        }

        // The same start, accumulate and fold pattern follows for grinds, manuals and grabs,
        // reusing currentGrind and lastFrameState as general in-state flags.
        bool currentGrind = skater.lState == Skater.Loco.Grinding;
        bool lastFrameState = skater.lastFrameLstate == Skater.Loco.Grinding;
        if( currentGrind && !lastFrameState )
        {
            trackedValues[(int)eTrackValue.eTrackLastGrindDistance] = 0;
        }
        if( !currentGrind && lastFrameState )
        {
            trackedValues[(int)eTrackValue.eTrackTotalGrindDistance] += trackedValues[(int)eTrackValue.eTrackLastGrindDistance];
            if( trackedValues[(int)eTrackValue.eTrackLastGrindDistance] > trackedValues[(int)eTrackValue.eTrackBestGrindDistance] )
            {
                trackedValues[(int)eTrackValue.eTrackBestGrindDistance] = trackedValues[(int)eTrackValue.eTrackLastGrindDistance];
            }
        }
        if( currentGrind )
        {
            Vector3 dist = skater.myTransform.position - skater.lastPos;
            trackedValues[(int)eTrackValue.eTrackLastGrindDistance] += dist.magnitude;
        }

        currentGrind = skater.lState == Skater.Loco.ManualHeel || skater.lState == Skater.Loco.ManualNose;
        lastFrameState = skater.lastFrameLstate == Skater.Loco.ManualHeel || skater.lastFrameLstate == Skater.Loco.ManualNose;
        if( currentGrind && !lastFrameState )
        {
            trackedValues[(int)eTrackValue.eTrackLastManualDistance] = 0;
        }
        if( !currentGrind && lastFrameState )
        {
            trackedValues[(int)eTrackValue.eTrackTotalManualDistance] += trackedValues[(int)eTrackValue.eTrackLastManualDistance];
            if( trackedValues[(int)eTrackValue.eTrackLastManualDistance] > trackedValues[(int)eTrackValue.eTrackBestManualDistance] )
            {
                trackedValues[(int)eTrackValue.eTrackBestManualDistance] = trackedValues[(int)eTrackValue.eTrackLastManualDistance];
            }
        }
        if( currentGrind )
        {
            Vector3 dist = skater.myTransform.position - skater.lastPos;
            trackedValues[(int)eTrackValue.eTrackLastManualDistance] += dist.magnitude;
        }

        // The grab range runs from GrabBS to GrabBSTweaked inclusive in TrickType order, and
        // duration is counted in skater.dT seconds.
        currentGrind = skater.trickType >= Skater.TrickType.GrabBS && skater.trickType <= Skater.TrickType.GrabBSTweaked;
        lastFrameState = lastFrameTrick >= Skater.TrickType.GrabBS && lastFrameTrick <= Skater.TrickType.GrabBSTweaked;
        if( currentGrind && !lastFrameState )
        {
            trackedValues[(int)eTrackValue.eTrackLastGrabDuration] = 0;
        }
        if( !currentGrind && lastFrameState )
        {
            trackedValues[(int)eTrackValue.eTrackTotalGrabDuration] += trackedValues[(int)eTrackValue.eTrackLastGrabDuration];
            if( trackedValues[(int)eTrackValue.eTrackLastGrabDuration] > trackedValues[(int)eTrackValue.eTrackBestGrabDuration] )
            {
                trackedValues[(int)eTrackValue.eTrackBestGrabDuration] = trackedValues[(int)eTrackValue.eTrackLastGrabDuration];
            }
        }
        if( currentGrind )
        {
            trackedValues[(int)eTrackValue.eTrackLastGrabDuration] += skater.dT;
        }

        // Top speed counts only after two grounded steps with ground snapping on, so the landing
        // step and airborne speeds are never recorded.
        if( !skater.AirState( state ) && !skater.AirState( skater.lastFrameLstate ) && skater.groundSnapping && skater.speed > fastestEver )
        {
            fastestEver = skater.speed;
        }
    }

    /// <summary>
    /// Takes the summed rotation of the current air and turns it into steps: spin in multiples of
    /// 180 degrees, flips and rolls as counts of whole turns. When any step count rises, it rewards
    /// the newest step on the last item and on comboMultiplier.
    /// </summary>
    public void SetSpin( float spin, float flip, float roll )
    {
        // Dividing and then multiplying by the same number leaves the magnitude, so -190 is stored
        // as 190.
        trackedValues[(int)eTrackValue.eTrackLastSpin] = ( System.Math.Abs( spin ) / 180 ) * 180;
        trackedValues[(int)eTrackValue.eTrackLastFlip] = ( System.Math.Abs( flip ) / 360 ) * 360;
        trackedValues[(int)eTrackValue.eTrackLastRoll] = ( System.Math.Abs( roll ) / 360 ) * 360;

        int lastSpin = adjustedSpinAngle;
        int lastFlip = adjustedFlipAngle;
        int lastRoll = adjustedRollAngle;

        // Rounding adds spinSlopDelta first, so a spin counts from 135 degrees: 150 + 45 = 195,
        // and 195 / 180 truncates to 1, giving 180. Flips and rolls become counts: 320 + 45 = 365,
        // and 365 / 360 gives 1 flip.
        adjustedSpinAngle = ( System.Int32 )( ( trackedValues[(int)eTrackValue.eTrackLastSpin] + spinSlopDelta ) / 180 ) * 180;
        adjustedFlipAngle = ( System.Int32 )( ( trackedValues[(int)eTrackValue.eTrackLastFlip] + spinSlopDelta ) / 360 ) * 1;
        adjustedRollAngle = ( System.Int32 )( ( trackedValues[(int)eTrackValue.eTrackLastRoll] + spinSlopDelta ) / 360 ) * 1;

        if( lastSpin < adjustedSpinAngle || lastFlip < adjustedFlipAngle || lastRoll < adjustedRollAngle )
        {
            // If the combo is Inactive while items are still listed, the rotation updates the last
            // item; otherwise a new Air item takes the rotation and the combo timer is refilled.
            if( comboState != ComboState.Inactive || comboList.Count == 0 )
            {
                comboTimeRemaining = comboMaxTime; //reset combo time when completing a trick
                AddTrick( Skater.TrickType.Air );
            }
            //update current combo
            if( !comboList[ comboList.Count - 1 ].open )
                currentComboScore -= ( int )comboList[ comboList.Count - 1 ].finalScore;

            // A closed item's score is already in currentComboScore, so it is subtracted above
            // before the item's finalScore grows.
            comboList[ comboList.Count - 1 ].spinAngle = adjustedSpinAngle;
            comboList[ comboList.Count - 1 ].flipAngle = adjustedFlipAngle;
            comboList[ comboList.Count - 1 ].rollAngle = adjustedRollAngle;

            float mult = 1f;
            // Only one axis is rewarded per call: spin first, then flip, then roll. Its bonus
            // shrinks with repeats in the same direction; after four earlier front spins the 0.25
            // spin bonus becomes 0.25 * 4 / (4 + 2), about 0.167.
            if( lastSpin < adjustedSpinAngle )
            {
                mult = spin180MultiplierBonus;
                if( spin > 0 )
                {
                    // reverseSpin records the sign of the rewarded axis, which IsSpinBackward
                    // returns.
                    reverseSpin = false;
                    mult *= 4 / ( 4 + Mathf.Sqrt( flipCount[(int)FlipType.FRONT_SPIN] ) );
                }
                else
                {
                    reverseSpin = true;
                    mult *= 4 / ( 4 + Mathf.Sqrt( flipCount[(int)FlipType.BACK_SPIN] ) );
                }
                comboList[ comboList.Count - 1 ].finalScore += spin180BaseScore;
                Util.DebugLog( "spinSlopDelta last " + lastSpin + " cur " + adjustedSpinAngle + " mult " + mult );
            }
            else if( lastFlip < adjustedFlipAngle )
            {
                mult = flipMultiplierBonus;
                if( flip > 0 )
                {
                    reverseSpin = false;
                    mult *= 4 / ( 4 + Mathf.Sqrt( flipCount[(int)FlipType.FRONT_FLIP] ) );
                }
                else
                {
                    reverseSpin = true;
                    mult *= 4 / ( 4 + Mathf.Sqrt( flipCount[(int)FlipType.BACK_FLIP] ) );
                }
                comboList[ comboList.Count - 1 ].finalScore += flipBaseScore;
            }
            else if( lastRoll < adjustedRollAngle )
            {
                mult = rollMultiplierBonus;
                if( roll > 0 )
                {
                    reverseSpin = false;
                    mult *= 4 / ( 4 + Mathf.Sqrt( flipCount[(int)FlipType.FRONT_ROLL] ) );
                }
                else
                {
                    reverseSpin = true;
                    mult *= 4 / ( 4 + Mathf.Sqrt( flipCount[(int)FlipType.BACK_ROLL] ) );
                }
                comboList[ comboList.Count - 1 ].finalScore += rollBaseScore;
            }

            comboMultiplier += mult;
        }
        
    }

    /// <summary>
    /// Reads the Last tallies, which hold the current or most recent air: it returns true for more
    /// than 170 degrees of spin or at least a full flip or roll.
    /// </summary>
    public bool WasMyLastJumpASpin()
    {    
        return System.Math.Abs( trackedValues[(int)eTrackValue.eTrackLastSpin] ) > 170 
            || System.Math.Abs( trackedValues[(int)eTrackValue.eTrackLastFlip] ) >= 360 
            || System.Math.Abs( trackedValues[(int)eTrackValue.eTrackLastRoll] ) >= 360;
    }

    /// <summary>
    /// Rounded rotation of the current air, set by SetSpin: spin in degrees, flip and roll as
    /// counts of turns. Zeroed at takeoff and copied into each new item by AddTrick.
    /// </summary>
    internal int adjustedSpinAngle;
    internal int adjustedFlipAngle;
    internal int adjustedRollAngle;

    /// <summary>
    /// lastRot is the previous step's rotation; the summed fields add up the per-step rotation
    /// during one air and are zeroed on the ground.
    /// </summary>
    Quaternion lastRot;
    float summedHeadingInAir;
    float summedFlippingInAir;
    float summedRollingInAir;
    /// <summary>
    /// When true, GetLastTrickObject returns null; SetLanding sets it after a landing with a real
    /// trick, and adding or retyping a trick object clears it.
    /// </summary>
    internal bool nonTransitionTrick = false;

    /// <summary>
    /// Spins, flips and rolls of any kind completed in this session, counted on landing.
    /// </summary>
    int totalFlips = 0;

    /// <summary>
    /// Measures rotation since the previous step in the skater's local frame and sums it per axis
    /// while airborne, calling SetSpin each step. On landing it runs SetSpin once more, then counts
    /// the dominant axis of the air toward flipCount and the saved stats before clearing the sums.
    /// </summary>
    private void UpdateSpinTracking()
    {
        bool air = skater.AirState( state );
        bool lastFrameAir = skater.AirState( skater.lastFrameLstate );

        if( air )
        {
            if( !lastFrameAir )
            {
                trackedValues[(int)eTrackValue.eTrackLastSpin] = 0;
                trackedValues[(int)eTrackValue.eTrackLastFlip] = 0;
                trackedValues[(int)eTrackValue.eTrackLastRoll] = 0;

                adjustedSpinAngle = 0;
                adjustedFlipAngle = 0;
                adjustedRollAngle = 0;
            }

            // Inverse(lastRot) * rotation gives the change since the last step in local axes; the
            // sums below add the Euler y part to the heading sum, x to the flipping sum and z to
            // the rolling sum.
            UnityEngine.Quaternion q = UnityEngine.Quaternion.Inverse( lastRot ) * skater.myTransform.rotation;
            float flipping = Util.ClampAngle180( q.eulerAngles.y ); 
            float rolling = Util.ClampAngle180( q.eulerAngles.x ); 
            float heading = Util.ClampAngle180( q.eulerAngles.z ); 
            
            // A per-step change above 90 degrees on these axes is treated as the Euler
            // decomposition jumping by 180 and is folded back, so 178 becomes -2.
            if( Mathf.Abs( flipping ) > 90.0f ) //front or back flip
            {
                flipping = Util.ClampAngle180( flipping - 180.0f );
            }
            if( Mathf.Abs( heading ) > 90.0f )  //front or back roll
            {
                heading = Util.ClampAngle180( heading - 180.0f );
            }

            summedHeadingInAir += flipping;
            summedFlippingInAir += rolling;
            summedRollingInAir += heading;
            SetSpin( summedHeadingInAir, summedFlippingInAir, summedRollingInAir );
        }
        else
        {
            // On the landing step the final SetSpin runs first. The air then counts as a spin if
            // heading dominates both other sums and passes 180 degrees, else as a flip if flipping
            // beats rolling and passes 350, else as a roll past 350. The saved stats add the
            // rounded Last tally in degrees.
            if( lastFrameAir )
            {
                //ensure we count the last spin correctly, it's not automatically counted in the above logic
                SetSpin( summedHeadingInAir, summedFlippingInAir, summedRollingInAir );

                //check the combo
                if( Mathf.Abs( summedHeadingInAir ) > Mathf.Abs( summedFlippingInAir ) 
                    && Mathf.Abs( summedHeadingInAir ) > Mathf.Abs( summedRollingInAir ) && Mathf.Abs( summedHeadingInAir ) > 180.0f )
                {
                    if( summedHeadingInAir > 0 )
                    {
                        flipCount[(int)FlipType.FRONT_SPIN]++;
                        SaveDataInterface.UpdateIntStat( "TotalFrontSpinDegrees", ( int )trackedValues[(int)eTrackValue.eTrackLastSpin] );
                    }
                    else
                    {
                        flipCount[(int)FlipType.BACK_SPIN]++;
                        SaveDataInterface.UpdateIntStat( "TotalBackSpinDegrees", ( int )trackedValues[(int)eTrackValue.eTrackLastSpin] );
                    }
                    totalFlips++;
                }
                else if( Mathf.Abs( summedFlippingInAir ) > Mathf.Abs( summedRollingInAir ) && Mathf.Abs( summedFlippingInAir ) > 350.0f )
                {
                    if( summedFlippingInAir > 0 )
                    {
                        flipCount[(int)FlipType.FRONT_FLIP]++;
                        SaveDataInterface.UpdateIntStat( "TotalFrontFlips", ( int )trackedValues[(int)eTrackValue.eTrackLastFlip] );
                    }
                    else
                    {
                        flipCount[(int)FlipType.BACK_FLIP]++;
                        SaveDataInterface.UpdateIntStat( "TotalBackFlips", ( int )trackedValues[(int)eTrackValue.eTrackLastFlip] );
                    }
                    totalFlips++;
                }
                else if( Mathf.Abs( summedRollingInAir ) > 350.0f )
                {
                    if( summedRollingInAir > 0 )
                    {
                        flipCount[(int)FlipType.FRONT_ROLL]++;
                        SaveDataInterface.UpdateIntStat( "TotalFrontRolls", ( int )trackedValues[(int)eTrackValue.eTrackLastRoll] );
                    }
                    else
                    {
                        flipCount[(int)FlipType.BACK_ROLL]++;
                        SaveDataInterface.UpdateIntStat( "TotalBackRolls", ( int )trackedValues[(int)eTrackValue.eTrackLastRoll] );
                    }
                    totalFlips++;
                }
            }

            summedHeadingInAir = 0;
            summedFlippingInAir = 0;
            summedRollingInAir = 0;
        }
        // Updated every step, including on the ground, so the first air step measures only that
        // step's rotation.
        lastRot = skater.myTransform.rotation;
    }

    /// <summary>
    /// Grades the landing on the step the skater touches down, then keeps landingTimer running for
    /// landingNotificationTime in visual time.
    /// </summary>
    void UpdateLanding()
    {
        bool air = skater.AirState( state );
        bool lastFrameAir = skater.AirState( skater.lastFrameLstate );
        if( lastFrameAir && !air )
        {
            SetLanding();
        }
        if( justLanded )
        {
            landingTimer = landingNotificationTime;
            justLanded = false;
        }
        else if( landingTimer > 0 )
        {
            landingTimer -= PersistentData.instance.GetDeltaVisualTime();
        }
        else
        {
            landingTimer = 0;
        }
    }

    internal float landingTimer;
    /// <summary>
    /// Static, so it is shared by every TrickTracker; whichever instance runs UpdateLanding next
    /// consumes it.
    /// </summary>
    internal static bool justLanded = false;

    //combo axis

    public float GetCurrentSpinAngle()
    {
        // Returns the rotation of the newest item, or 0 when there are no items; spin is in
        // degrees, flip and roll are counts of turns.
        if( comboList == null || comboList.Count == 0 )
            return 0;
        return comboList[ comboList.Count - 1 ].spinAngle;
    }
    public float GetCurrentFlipAngle()
    {
        if( comboList == null || comboList.Count == 0 )
            return 0;
        return comboList[ comboList.Count - 1 ].flipAngle;
    }
    public float GetCurrentRollAngle()
    {
        if( comboList == null || comboList.Count == 0 )
            return 0;
        return comboList[ comboList.Count - 1 ].rollAngle;
    }


    /// <summary>
    /// Duration of the current or last air in physics time. It resets only at the next takeoff, so
    /// after landing it still holds the last air for CloseCombo and SetLanding.
    /// </summary>
    internal float airTimer = 0f;
    public void AirTime()
    {
        if( skater.AirState( skater.lState ) )
        {
            if( !skater.AirState( skater.lastFrameLstate ) )
            {
                airTimer = 0f;
            }
            airTimer += PersistentData.instance.GetDeltaPhysicsTime();
            
        }
    }

    Vector3 takeOffPos;
    internal bool reverseSpin = false;

    /// <summary>
    /// Called on the landing step, after the final SetSpin. Danger applies if the last trick object
    /// is a ROCK entry. Perfect needs some rotation with both angles under spinPerfectDelta. Sloppy
    /// needs an angle over spinSlopDelta after more than a second of air. Anything else is None.
    /// </summary>
    public void SetLanding()
    {
        //check style
        float angleFromVelocity = Vector3.Angle( skater.myTransform.forward, skater.velocity );
        float angleFromYOfLanding = Vector3.Angle( skater.myTransform.up, skater.jumping.landNorm );

        lastLandingStyle = landingStyle;

        //danger if landing on rock or similar objects
        if( OverRockLanding() )
            landingStyle = LandingStyle.Danger;
        else if( ( adjustedSpinAngle >= 180 || adjustedFlipAngle > 0 || adjustedRollAngle > 0 )
            && angleFromVelocity < spinPerfectDelta && angleFromYOfLanding < spinPerfectDelta )
            landingStyle = LandingStyle.Perfect;
        else if( ( angleFromVelocity > spinSlopDelta || angleFromYOfLanding > spinSlopDelta ) && airTimer > 1.0f )
            landingStyle = LandingStyle.Sloppy;
        else
            landingStyle = LandingStyle.None;

        // For a closed last item, its score is taken out and put back clamped at zero, so
        // currentComboScore does not go negative here.
        if( comboList.Count > 0 )
        {
            //update current combo
            if( !comboList[ comboList.Count - 1 ].open )
            {
                currentComboScore -= ( int )comboList[ comboList.Count - 1 ].finalScore;
            }

            if( !comboList[ comboList.Count - 1 ].open )
            {
                currentComboScore = System.Math.Max( 0, currentComboScore + ( int )Mathf.Max( comboList[ comboList.Count - 1 ].finalScore, 0 ) );
            }

            // nonTransitionTrick is set when the last item is anything but Air or the adjusted
            // angles reach these thresholds, which hides the last trick object from
            // GetLastTrickObject.
            if( comboList[ comboList.Count - 1 ].trick.trickType != Skater.TrickType.Air
                || adjustedSpinAngle >= 180
                || adjustedFlipAngle >= 360
                || adjustedRollAngle >= 360 )
            {
                nonTransitionTrick = true;
            }
        }

        justLanded = true;

        //totalling up of the spins
        if( trackedValues[(int)eTrackValue.eTrackLastSpin] > trackedValues[(int)eTrackValue.eTrackBestSpin] )
        {
            trackedValues[(int)eTrackValue.eTrackBestSpin] = trackedValues[(int)eTrackValue.eTrackLastSpin];
        }
        // Totals take only rotations above 180 degrees, so a plain 180 spin can raise Best but not
        // Total.
        if( trackedValues[(int)eTrackValue.eTrackLastSpin] > 180 )
        {
            trackedValues[(int)eTrackValue.eTrackTotalSpin] += trackedValues[(int)eTrackValue.eTrackLastSpin];
        }
        if( trackedValues[(int)eTrackValue.eTrackLastFlip] > trackedValues[(int)eTrackValue.eTrackBestFlip] )
        {
            trackedValues[(int)eTrackValue.eTrackBestFlip] = trackedValues[(int)eTrackValue.eTrackLastFlip];
        }
        if( trackedValues[(int)eTrackValue.eTrackLastFlip] > 180 )
        {
            trackedValues[(int)eTrackValue.eTrackTotalFlip] += trackedValues[(int)eTrackValue.eTrackLastFlip];
        }
        if( trackedValues[(int)eTrackValue.eTrackLastRoll] > trackedValues[(int)eTrackValue.eTrackBestRoll] )
        {
            trackedValues[(int)eTrackValue.eTrackBestRoll] = trackedValues[(int)eTrackValue.eTrackLastRoll];
        }
        if( trackedValues[(int)eTrackValue.eTrackLastRoll] > 180 )
        {
            trackedValues[(int)eTrackValue.eTrackTotalRoll] += trackedValues[(int)eTrackValue.eTrackLastRoll];
        }
    }

    /// <summary>
    /// Builds newest-first display strings by reversing comboList in place and back again. An item
    /// with spin 360 and one flip named Melon becomes "360 1 Melon".
    /// </summary>
    public List<string> GetActiveComboList()
    {
        activeComboList.Clear();
        comboList.Reverse();
        foreach( ComboItem item in comboList )
        {
            string tmp = string.Empty;
            if( item.spinAngle > 0 )
                tmp += item.spinAngle + " ";
            if( item.flipAngle > 0 )
                tmp += item.flipAngle + " ";
            if( item.rollAngle > 0 )
                tmp += item.rollAngle + " ";
                
            tmp += item.trick.name;
            activeComboList.Add( tmp );
        }
        comboList.Reverse();
        return activeComboList;
    }

    /// <summary>
    /// Includes the open item's running score, which CloseTrick has not banked yet, but does not
    /// apply comboMultiplier.
    /// </summary>
    public int GetComboScore()
    {
        if( comboList == null || comboList.Count == 0 )
        {
            return 0;
        }

        if( comboList[ comboList.Count - 1 ].open )
        {
            return currentComboScore + ( int )comboList[ comboList.Count - 1 ].finalScore;
        }
        return currentComboScore;
    }

    /// <summary>
    /// Debug dump of the combo's objects, items and score.
    /// </summary>
    private void PrintWholeCombo()
    {
        Util.DebugLog( "Trick Objects: " + trickObjects.Count );
        foreach( ComboObject obj in trickObjects )
        {
            Util.DebugLog( obj.type + " " + obj.obj.name );
        }

        Util.DebugLog( "Tricks: " + comboList.Count );
        foreach( ComboItem comboItem in comboList )
        {
            Util.DebugLog( "Roll " + comboItem.rollAngle + " Flip " + comboItem.flipAngle + " Spin " + comboItem.spinAngle + " " + comboItem.trick.trickType + " for " + comboItem.scalar + " with " + comboItem.landing );
        }

        Util.DebugLog( "Combo Score " + currentComboScore + " comboMultiplier " + comboMultiplier );
    }

    //assumes combo is closed upon landing
    public ComboObject GetLastTrickObject()
    {
        // Returns null after a landing flagged as a real trick, or when the current combo has no
        // objects.
        if( nonTransitionTrick )
        {
            return null;
        }

        if( trickObjects.Count > 0 )
        {
            return trickObjects[ trickObjects.Count - 1 ];
        }

        return null;
    }

    /// <summary>
    /// Debug dump of every tracked value and the distinct-object counts.
    /// </summary>
    private void PrintFullTallies()
    {
        for( eTrackValue i = eTrackValue.eTrackLastComboScore; i < eTrackValue.eTRACK_TOTAL_LENGTH; i++ )
        {
            Util.DebugLog( i.ToString() + " " + trackedValues[(int)i] );
        }

        Util.DebugLog( " total Jumped Objects " + GetTotalJumpedTrickObjects() );
        Util.DebugLog( " totalTrickObjects " + GetTotalTrickObjects() );
    }

    /// <summary>
    /// Counts the totalTrickObjects entries that have no equal (==) earlier entry within the inner
    /// loop's range.
    /// </summary>
    private int GetTotalTrickObjects()
    {
        int totalSame = 0;
        for( int i = 0; i < totalTrickObjects.Count; i++ )
        {
            bool same = false;
            for( int n = 0; n < i - 1; n++ )
            {
                if( totalTrickObjects[ i ] == totalTrickObjects[ n ] )
                {
                    same = true;
                }
            }
            if( !same )
            {
                totalSame++;
            }
        }
        return totalSame;
    }

    /// <summary>
    /// The same count, restricted to OVER entries.
    /// </summary>
    private int GetTotalJumpedTrickObjects()
    {
        int totalSame = 0;
        for( int i = 0; i < totalTrickObjects.Count; i++ )
        {
            if( totalTrickObjects[ i ].type == TrickMultType.OVER )
            {
                bool same = false;
                for( int n = 0; n < i - 1; n++ )
                {
                    if( totalTrickObjects[ i ] == totalTrickObjects[ n ] && totalTrickObjects[ n ].type == TrickMultType.OVER )
                    {
                        same = true;
                    }
                }
                if( !same )
                {
                    totalSame++;
                }
            }
        }
        return totalSame;
    }

    /// <summary>
    /// Returns meters for a grind or seconds for a grab of the current trick.
    /// </summary>
    public float GetGrabTime()
    {
        return currentTrickScalar;
    }

    public float GetComboTimeRemaining()
    {
        return comboTimeRemaining;
    }

    public string GetTrickName()
    {
        if( comboList == null || comboList.Count == 0 )
        {
            return string.Empty;
        }
        else
        {
            return comboList[ comboList.Count - 1 ].trick.name;
        }
    }

    /// <summary>
    /// Returns the combo score including the open item, times comboMultiplier and truncated: 1000
    /// with a multiplier of 1.75 gives 1750.
    /// </summary>
    public int GetTotalTrickScore()
    {
        if( comboList == null || comboList.Count == 0 ) //no trick for you
        {
            return 0;
        }
        else
        {
            return ( int )( GetComboScore() * comboMultiplier );
        }
    }

    public int GetTotalScore()
    {
        return ( int )( trackedValues[(int)eTrackValue.eTrackTotalScore] );
    }

    public float GetComboMultiplier()
    {
        return comboMultiplier;
    }

    public bool IsSpinBackward()
    {
        return reverseSpin;
    }

    /// <summary>
    /// Counts the items whose measured scalar is at least optGrabHoldTime (meters or seconds,
    /// whichever the item records), and only while the combo is Active.
    /// </summary>
    public int GetNumFullTricksInThisCombo()
    {
        if( IsTrickActive() )
        {
            int fullTricks = 0;
            for( int i = 0; i < comboList.Count; ++i )
            {
                if( comboList[ i ].scalar >= optGrabHoldTime )
                {
                    fullTricks++;
                }
            }
            return fullTricks;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// True once the newest item is still the held trick and has measured more than 0.25.
    /// </summary>
    public bool FullGrab()
    {
        if( comboList.Count == 0 )
            return false;

        if( comboList[ comboList.Count - 1 ].scalar > 0.25f && comboList[ comboList.Count - 1 ].trick.trickType == trickType)
            return true;

        return false;
    }

    /// <summary>
    /// Adds outside points to the run total; UpdateBonusTime will grant bonus seconds for any
    /// thresholds this crosses.
    /// </summary>
    public void AddToTotalScore( int bonus )
    {
        trackedValues[(int)eTrackValue.eTrackTotalScore] += bonus;
    }

    public LandingStyle GetLandingStyle()
    {
        return landingStyle;
    }

    public float GetAirTime()
    {
        return airTimer;
    }

    /// <summary>
    /// Only Active counts, so both resetting states return false.
    /// </summary>
    public bool IsTrickActive()
    {
        return comboState == ComboState.Active;
    }

    /// <summary>
    /// Reports a ROCK entry only once: the entry is retyped to TO here, so a second check for the
    /// same landing returns false.
    /// </summary>
    private bool OverRockLanding()
    {
        if( trickObjects.Count == 0 )
            return false;

        if( trickObjects[ trickObjects.Count - 1 ].type != TrickMultType.ROCK )
            return false;

        trickObjects[ trickObjects.Count - 1 ].type = TrickMultType.TO;  
        return true;
    }

    /// <summary>
    /// Zeroes every tracked value and the session object list and ends any combo at once;
    /// flipCount, trickFrequency and saved stats are left as they are.
    /// </summary>
    public void ResetForChallenge()
    {
        for( eTrackValue i = eTrackValue.eTrackLastComboScore; i < eTrackValue.eTRACK_TOTAL_LENGTH; i++ )
        {
            trackedValues[(int)i] = 0;
        }

        totalTrickObjects.Clear();

        InstantComboReset( false );
    }
 
    //what functions differ, dont re-call them otherwise
    public void EnterChallengeMode()
    {
        // Entering does the full reset, while ExitChallengeMode below only ends the combo and
        // keeps the tallies.
        ResetForChallenge();
    }

    public void ExitChallengeMode()
    {
        InstantComboReset( false );
    }

    //time bonus
    public int baseTimeBonusScore = 100;
    /// <summary>
    /// Bonus seconds are granted each time the run total reaches the threshold baseTimeBonusScore
    /// times timeBonusScoreExponential to the power n, which with the defaults is 100, 200, 400,
    /// 800 and so on; an exponent of exactly 1 uses n times the base instead.
    /// </summary>
    public float timeBonusScoreExponential = 2;
    public float bonusTimePerTrigger = 5;
    internal float totalBonusTime = 0;
    float lastTotalScore = 0f;

    /// <summary>
    /// Starts from flagBonusTime, adds bonusTimePerTrigger for each threshold passed since the last
    /// step, and passes a positive result to the current run item. Example: a total rising from 150
    /// to 450 passes 200 and 400, giving 10 seconds; the loop stops at 800, which is above the
    /// total, or after 100 thresholds.
    /// </summary>
    public void UpdateBonusTime()
    {
        totalBonusTime = flagBonusTime;
        flagBonusTime = 0;
        
        float n = 0;
        int nthScore = 0;
        while( GetTotalScore() > nthScore && n < 100 )
        {
            if( timeBonusScoreExponential == 1.0f )
            {
                nthScore = ( int )n * baseTimeBonusScore;
            }
            else
            {
                // The int cast applies to the power before multiplying, so fractional powers are
                // truncated: an exponent of 1.5 gives 1 and then 2 times the base for n of 1 and
                // 2.
                nthScore = ( int )Mathf.Pow( timeBonusScoreExponential, n ) * baseTimeBonusScore;
            }
            if( nthScore > lastTotalScore && nthScore <= GetTotalScore() )
            {
                totalBonusTime += bonusTimePerTrigger;
            }
            n++;
        }
        // Remembered so each threshold pays only once as the total rises.
        lastTotalScore = GetTotalScore();

        if( skater.tracker.totalBonusTime > 0 && PersistentData.instance != null && PersistentData.instance.currentRunItem != null )
        {
            PersistentData.instance.currentRunItem.AddTimeBonus( totalBonusTime );
        }
    }
}
