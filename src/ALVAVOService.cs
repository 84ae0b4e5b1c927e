/*
 * Holds the game's shared service component. It picks the active platform profile from child
 * components and exposes that profile's feature flags. It also caches the per-level rule helper,
 * offers random, shuffle and trim helpers and counter-aware text templating, drives a custom mouse
 * cursor, runs a tester log and tunes level difficulty through a clamped benefit score. The
 * Instance getter finds or creates the component and runs Initialize, which must select a
 * platform; the static flag properties read that platform with no null check. Awake starts the
 * tester log, Update and LateUpdate advance log timers, the cursor and a date-gated session timer,
 * and session code calls the OnBenefitNoteAbout methods in start, target-reached or win/lose, then
 * finished order. Most tester-log state is static, so it is shared across the process and guarded
 * by xIsTestLogOn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Text;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

using Random = UnityEngine.Random;


using Union.Common;
using Yurowm.GameCore;

public class ALVAVOService : MonoBehaviourAssistant<ALVAVOService>
{	
    /// <summary>
    /// Initialize compares each value with the Partner field, and a child platform listing the
    /// matching partner is chosen before any platform-type match is tried. Unity stores enum fields
    /// by their numeric value, so inserting or reordering members changes what already saved scenes
    /// select.
    /// </summary>
    public enum Partners
    {
        CalreRen,
        BFG,
        iWin,
        WildTangent,
        AppStore_Buy,
        AppStore_TryAndBuy,
        AppStore_IAP,
    }

    /// <summary>
    /// -1 means no id yet. xTestLogStart assigns one once per process, and the id then prefixes
    /// every log line, forms part of the log file name and is added to the sent email subject.
    /// </summary>
    public static int xTesterCurrentSessionID = -1;

    /// <summary>
    /// Awake uses this to decide whether to start the tester log at all. UpdateCursor also uses it
    /// to decide whether the debug panel's lock state affects the custom cursor.
    /// </summary>
    public bool xTestLog = false;
    /// <summary>
    /// A value of 0 or more makes OnLevelsAreLoaded rewrite the stored progress: levels up to this
    /// number are marked as played, and later ones are reset.
    /// </summary>
    public int xLevelStart = -1;
    public bool xTestLogOnConsole = true;
    /// <summary>
    /// With an empty prefix no log file is created, so entries reach only the console and
    /// xTestSendLog returns before sending anything.
    /// </summary>
    public string xTestLogFileNamePrefix = "testlog";

    /// <summary>
    /// Seconds of cooldown after a send. The same period is used to drain the error counter in
    /// xTestLogUpdate.
    /// </summary>
    public const float xTestLogSendingTime = 60;
    /// <summary>
    /// Once this many errors or exceptions have been counted, xTestAppLog ignores further ones
    /// until xTestLogUpdate lowers the counter again.
    /// </summary>
    public const int xTestLogErrorNumber = 3;

    /// <summary>
    /// PlayerPrefs key under which an accepted tester code is stored and later read back by
    /// xTestWriter and xTestSendLog.
    /// </summary>
    public string xTesterPrefsID = "xTestLoginV096a";
    public int xTesterLevelLimit = -1;

    /// <summary>
    /// When this array is empty, xTesterDoLogin accepts any input without storing it, and
    /// xTestWriter only asks for a code if none is stored.
    /// </summary>
    public string[] xTesterCodes;
    public GameObject xTesterLogin;

    /// <summary>
    /// Benefit is clamped to this range. BenefitMax also serves as the 100 in the percentage blend
    /// of ModifyBenefitByMovesUsed.
    /// </summary>
    public const int BenefitMin = 0;
    public const int BenefitMax = 100;

    /// <summary>
    /// Added to Benefit on a lost level before the moves-used adjustment; a negative value lowers
    /// the score.
    /// </summary>
    public int BenefitAtLoseAddition = -5;
    /// <summary>
    /// Percentage weight given to the newly computed benefit when it is blended with the old one;
    /// the rest of BenefitMax goes to the old value.
    /// </summary>
    public int BenefitByMoveUsedRatioP = 35;
    /// <summary>
    /// Applied only when the new benefit would be higher than the old one, so upward moves are
    /// damped before the blend.
    /// </summary>
    public int BenefitByMoveUsedIncreaseOffset = -5;
    /// <summary>
    /// Widens the top of the move range to the original start moves plus this offset; 0 or less
    /// disables this candidate.
    /// </summary>
    public int BenefitMoveRangeMaxOffset = 15;
    /// <summary>
    /// Widens the top of the move range to the original start moves times this ratio; 0 or less
    /// disables this candidate.
    /// </summary>
    public float BenefitMoveRangeMaxRatio = 1.25f;
    /// <summary>
    /// The benefit value that maps exactly to the level's original start move count.
    /// </summary>
    public int BenefitCentreValueForMoves = 50;

    /// <summary>
    /// Per-unit move penalties that GetMovesUsed adds for each goal still unfinished, so a loss far
    /// from the target counts as more moves used.
    /// </summary>
    public float BenefitMeasuringLoseMovesForColorGoal = 0.5f;
    public float BenefitMeasuringLoseMovesForIngredientGoal = 0.5f;
    public float BenefitMeasuringLoseMovesForGlassGoal = 0.5f;
    public float BenefitMeasuringLoseMovesForStoneGoal = 0.65f;
    public float BenefitMeasuringLoseMovesForSandwichGoal = 0.5f;
    public float BenefitMeasuringLoseMovesForSome = 0.5f;


    public Button TutorialButtonForShop;
    public Button TutorialButtonForSpining;
    
    /// <summary>
    /// RandomSelected switches on the timer in UpdateCamera. Elements 0, 1 and 2 of RandomRates are
    /// compared there with the local year, month and day.
    /// </summary>
    public bool RandomSelected = false;
    public int[] RandomRates = new int[3];

    private static ALVAVOService mInstance = null;
    /// <summary>
    /// Lazily resolves the single instance. It first looks for one in the scene, otherwise creates
    /// a new GameObject carrying the component, and in both cases runs Initialize before returning.
    /// </summary>
    public static ALVAVOService Instance
    {
        get
        {
            if (mInstance != null)
                return mInstance;

            mInstance = FindObjectOfType<ALVAVOService>();
            if (mInstance == null)
            {
                GameObject serviceObject = new GameObject();
                mInstance = Toolkit.AddOneComponent<ALVAVOService>(serviceObject);
            }
            mInstance.Initialize();

            return mInstance;
        }
    }

    public const bool IsUsingI2Langage = true;
    
    /// <summary>
    /// Matched against each child platform's Partners list during Initialize.
    /// </summary>
    public Partners Partner;

    /// <summary>
    /// If set, its reference resolution is rescaled in Initialize to the selected platform's canvas
    /// height.
    /// </summary>
    public CanvasScaler UICanvasScaler;

    /// <summary>
    /// Template copied under CreatedLevelRuleHelpers when the current rule has no helper child of
    /// its own.
    /// </summary>
    public LevelRuleHelper DefaultLevelRuleHelper;
    public Transform CreatedLevelRuleHelpers;

    //benefit measuring level
    public bool IsLevelMeasuringBenefit;
    public int LevelMeasuringBenefitNumber;
    /// <summary>
    /// -1 while no benefit-scaled level is running. It holds the level's own start move count
    /// between the start and finished notes, and the range and benefit calculations return early
    /// while it is negative.
    /// </summary>
    public int BenefitMovesCountAtStartOriginal { get; private set; }

    /// <summary>
    /// Selects which platform value GetPlatformFilter returns.
    /// </summary>
    public enum PlatformFilters
    {
        IsLife,
        IsCoinStore,
        IsFreeCoin,
        UICanvasHeight,
        IsIAP,
        IsAdverts,
        IsSocials,
        IsRating,
        IsExit,
        IsMultiProfiles
    }

    //custom cursor
    public GameObject CustomCursor;
    /// <summary>
    /// Orthographic camera size at which the custom cursor has scale 1; UpdateCursor scales it in
    /// proportion to the main camera.
    /// </summary>
    public float CustomCursorCameraSize = 6;
    /// <summary>
    /// Seconds before the custom cursor may appear. Update counts it down to 0, and UpdateCursor
    /// keeps the system cursor until then.
    /// </summary>
    public float CustomCursorTimer = 0.5f;

    /// <summary>
    /// Initialize does not reset this, so a platform chosen once stays selected on later Initialize
    /// calls.
    /// </summary>
    private ALVAVOServicePlatform currentPlatform;
    /// <summary>
    /// Set only by OnApplicationFocus. It starts false, so the custom cursor stays hidden until the
    /// first focus event arrives.
    /// </summary>
    private bool focused;

    private Dictionary<string, ALVAVOServicePlatform> platformsByName = new Dictionary<string, ALVAVOServicePlatform>();

    /// <summary>
    /// Goes through Instance, so the first access anywhere triggers lookup and Initialize.
    /// </summary>
    public static ALVAVOServicePlatform CurrentPlatform
    {
        get { return Instance.currentPlatform; }
    }

    /// <summary>
    /// Like the flags below it, this forwards to the selected platform with no null check.
    /// </summary>
    public static bool IsLife
    {
        get
        {
            return CurrentPlatform.IsLife;
        }
    }

    public static bool IsCoinStore
    {
        get
        {
            return CurrentPlatform.IsCoinStore;
        }
    }

    public static bool IsFreeCoin
    {
        get
        {
            return CurrentPlatform.IsFreeCoin;
        }
    }

    /// <summary>
    /// Pixel height used by Initialize to rescale the canvas; 0 or less leaves the canvas
    /// unchanged.
    /// </summary>
    public static int UICanvasHeight
    {
        get
        {
            return CurrentPlatform.UICanvasHeight;
        }
    }

    public static bool IsIAP
    {
        get
        {
            return CurrentPlatform.IsIAP;
        }
    }

    public static bool IsAdverts
    {
        get
        {
            return CurrentPlatform.IsAdverts;
        }
    }

    public static bool IsSocials
    {
        get
        {
            return CurrentPlatform.IsSocials;
        }
    }

    public static bool IsRating
    {
        get
        {
            return CurrentPlatform.IsRating;
        }
    }

    public static bool IsExit
    {
        get
        {
            return CurrentPlatform.IsExit;
        }
    }
    
    public static bool IsMultiProfiles
    {
        get
        {
            return CurrentPlatform.IsMultiProfiles;
        }
    }

	/*
	* ALVAVOService::Initialize
	* 
	*/
    private void Initialize()
    {
        // Instance can run this on a component found in the scene, and this line makes sure the
        // static reference points at the object being initialized.
        if (mInstance != this)
            mInstance = this;

        // Called before the platform search. This method also clears the static rule-helper cache
        // so that no helper from an earlier scene is reused.
        Globals.Current.LoadComponent();

        platformsByName.Clear();

        currentLevelRuleHelper = null;
        currentLevelRuleType = null;
        currentLevelIndex = -1;

        // The true argument includes inactive children, and the search also covers platform
        // components on this same GameObject.
        ALVAVOServicePlatform[] platforms =  GetComponentsInChildren<ALVAVOServicePlatform>(true);
        foreach (ALVAVOServicePlatform platform in platforms)
        {
            // name
            if (platform.Name == null)
            {
                // A platform with no name gets "Default" when it sits on the service object
                // itself, otherwise the name of its GameObject.
                if (platform.gameObject == gameObject)
                    platform.Name = "Default";
                else
                    platform.Name = platform.gameObject.name;
            }
            // Every platform is registered by name, even after a platform has already been
            // selected; the continue only skips the matching steps.
            platformsByName[platform.Name] = platform;
            if (currentPlatform != null)
                continue;

            // partner
            if (platform.Partners.Length > 0)
            {
                foreach (Partners partner in platform.Partners)
                    if (partner == Partner)
                    {
                        currentPlatform = platform;
                        break;
                    }
                if (currentPlatform != null)
                    continue;
            }

            // platform
            if (platform.Platforms.Length > 0)
            {
                foreach(Globals.Platforms platf in platform.Platforms)
                    if (platf == Union.Common.Globals.Platform)
                    {
                        currentPlatform = platform;
                        break;
                    }
                if (currentPlatform != null)
                    continue;
            }
        }
     
        // Stops startup outright, since the flag properties and canvas scaling both need a
        // selected platform.
        if (currentPlatform == null)
            throw new UnityException("No platform selected! ");

        if (currentPlatform.UICanvasHeight > 0 && UICanvasScaler != null)
        {
            // Keeps the reference aspect ratio and swaps in the platform height. For example,
            // 1920x1080 with a platform height of 720 gives a ratio of 1.777…, so the new
            // reference becomes 1280x720.
            float ratio = UICanvasScaler.referenceResolution.x / UICanvasScaler.referenceResolution.y;
            UICanvasScaler.referenceResolution = new Vector2(ratio * currentPlatform.UICanvasHeight, currentPlatform.UICanvasHeight);
        }

        if (CustomCursor != null)
        {
            // Hidden on mobile. On other platforms UpdateCursor is run once straight away, and
            // then a coroutine keeps it updated each frame.
            CustomCursor.gameObject.SetActive(Application.isMobilePlatform == false);
            UpdateCursor();
            StartCoroutine(DoCustomCursor());
        }
    }

	/*
	* ALVAVOService::OnLevelsAreLoaded
	* 
	*/
    public void OnLevelsAreLoaded()
    {
        // Developer shortcut: after the levels load, it rewrites each level's statistics so that
        // levels up to xLevelStart count as passed and all later ones as unplayed.
        if (xLevelStart >= 0)
        {
            foreach (LevelDesign level in LevelAssistant.main.designs)
            {
                CurrentUser.main.UpdateLevelStatistic(level.number, delegate (User.LevelStatistic levelStatistic)
                {
                    if (level.number <= xLevelStart)
                    {
                        // A best score of 0 or less is raised to 1; an existing positive score is
                        // kept.
                        if (levelStatistic.bestScore <= 0)
                            levelStatistic.bestScore = 1;
                        levelStatistic.mapDialogIsPlayed = true;
                        levelStatistic.levelDialogIsPlayed = true;
                    }
                    else
                    {
                        // Positive scores above the start level are cleared, and dialog flags are
                        // reset so the dialogs play again.
                        if (levelStatistic.bestScore > 0)
                            levelStatistic.bestScore = 0;
                        levelStatistic.mapDialogIsPlayed = false;
                        levelStatistic.levelDialogIsPlayed = false;
                    }
                });
            }
            // The profile is written and maps are refreshed once, after every level has been
            // updated.
            UserUtils.WriteProfileOnDevice(CurrentUser.main);
            LevelMapDisplayer.RefreshAll();
        }
    }

	/*
	* ALVAVOService::GetPlatformFilter
    * 
    * 0: false
    * 1: true
	*/
    public int GetPlatformFilter(PlatformFilters filter)
    {
        // Returns -1 when no platform is selected or the filter is unknown, 1 or 0 for the boolean
        // flags, and the raw pixel value for UICanvasHeight.
        if (CurrentPlatform == null) return -1;
        switch(filter)
        {
            case PlatformFilters.IsLife:
                return (CurrentPlatform.IsLife == true) ? 1 : 0;
            case PlatformFilters.IsCoinStore:
                return (CurrentPlatform.IsCoinStore == true) ? 1 : 0;
            case PlatformFilters.IsFreeCoin:
                return (CurrentPlatform.IsFreeCoin == true) ? 1 : 0;
            case PlatformFilters.UICanvasHeight:
                return CurrentPlatform.UICanvasHeight;
            case PlatformFilters.IsAdverts:
                return (CurrentPlatform.IsAdverts == true) ? 1 : 0;
            case PlatformFilters.IsIAP:
                return (CurrentPlatform.IsIAP == true) ? 1 : 0;
            case PlatformFilters.IsSocials:
                return (CurrentPlatform.IsSocials == true) ? 1 : 0;
            case PlatformFilters.IsRating:
                return (CurrentPlatform.IsRating == true) ? 1 : 0;
            case PlatformFilters.IsExit:
                return (CurrentPlatform.IsExit == true) ? 1 : 0;
            case PlatformFilters.IsMultiProfiles:
                return (CurrentPlatform.IsMultiProfiles == true) ? 1 : 0;
        }
        return -1;
    }

	/*
	* ALVAVOService::FlushLevelRuleHelper
	* 
	* "Прибить" существующую активную ссылку
	*/
    public void FlushLevelRuleHelper()
    {
        // Clearing all three keys makes the next GetLevelRuleHelper call rebuild the helper
        // instead of returning the cached one.
        currentLevelRuleHelper = null;
        currentLevelRuleType = null;
        currentLevelIndex = -1;
    }

	/*
	* ALVAVOService::Exit
	* 
	*/
    public void Exit()
    {
        // Coroutines are stopped first so the cursor coroutine cannot reactivate the cursor before
        // the application quits.
        StopAllCoroutines();

        if (CustomCursor != null)
            CustomCursor.gameObject.SetActive(false);

        Application.Quit();
    }

    /// <summary>
    /// Static cache of the last built helper, keyed by the rule's runtime type and level number.
    /// Initialize and FlushLevelRuleHelper reset it.
    /// </summary>
    private static LevelRuleHelper currentLevelRuleHelper = null;
    private static Type currentLevelRuleType = null;
    private static int currentLevelIndex = -1;

	/*
	* ALVAVOService::GetLevelDesign
    * 
    * "GetLevelDesign" we have: level design or null
	*/
    public LevelDesign GetLevelDesign()
    {
        // Returns null whenever either the design or the rule cannot be resolved, even if the
        // other one was found.
        LevelDesign levelSelected = null;
        LevelRule rule = null;
        if (!GetLevelRuleAndDesign(out levelSelected, out rule))
            return null;

        return levelSelected;
    }

	/*
	* ALVAVOService::GetLevelRule
    * 
    * "GetLevelRule" we have: level rule or null
	*/
    public LevelRule GetLevelRule()
    {
        // Like GetLevelDesign, this returns null unless both the design and the rule were found.
        LevelDesign levelSelected = null;
        LevelRule rule = null;
        if (!GetLevelRuleAndDesign(out levelSelected, out rule))
            return null;

        return rule;
    }

	/*
	* ALVAVOService::GetLevelRuleAndDesign
    * 
    * "GetLevelRuleAndDesign" we have: level rule, level design or null
	*/
    public bool GetLevelRuleAndDesign(out LevelDesign levelSelected, out LevelRule rule)
    {
        // Both outputs start as null, so a caller that ignores the return value still sees null
        // for anything that was not found.
        levelSelected = null;
        rule = null;

        // The level chosen on the map comes first; its type field supplies the rule.
        if (LevelDesign.selected != null)
        {
            levelSelected = LevelDesign.selected;
            if (levelSelected == null)
                return false;

            rule = levelSelected.type;
        }

        // Falls back to the running session when the selected level has no rule. This can replace
        // levelSelected with the session's design, or with null.
        if (rule == null && SessionInfo.current != null)
        {
            levelSelected = SessionInfo.current.design;
            if (levelSelected != null)
            {
                rule= levelSelected.type;
            }

            // When the session design carries no type, the session's own rule is used instead.
            if (rule == null) {
	            rule = SessionInfo.current.rule;
            }
        }

        // Succeeds only when both values are present.
        return (levelSelected != null) && (rule != null);
    }

    /*
  * ALVAVOService::GetLevelRuleHelper
  * 
  */
    public LevelRuleHelper GetLevelRuleHelper()
    {
        LevelDesign levelSelected = null;
        LevelRule rule = null;
        if (!GetLevelRuleAndDesign(out levelSelected, out rule)) {
            FlushLevelRuleHelper();
            return null;
        }

        int number = levelSelected.number;

        if (rule == null) {
            FlushLevelRuleHelper();
            return null;
        }

        // Cache hit: the same rule class and the same level number return the existing helper
        // without re-initializing it.
        if (currentLevelRuleHelper != null && rule.GetType() == currentLevelRuleType && number == currentLevelIndex)
            return currentLevelRuleHelper;

        // Copies made earlier from the default template are destroyed before a new helper is
        // chosen.
        if (CreatedLevelRuleHelpers != null)
            CreatedLevelRuleHelpers.DestroyChildren();

        // A helper placed under the rule object itself takes priority over the default template.
        LevelRuleHelper helperSelected = rule.GetComponentInChildren<LevelRuleHelper>();
        if (helperSelected == null)
        {
            // Without a container or a template there is no fallback; in that case the method
            // returns null and the cache keys are left untouched.
            if (CreatedLevelRuleHelpers == null || DefaultLevelRuleHelper == null)
                return null;

            helperSelected = DefaultLevelRuleHelper.Instantiate<LevelRuleHelper>(CreatedLevelRuleHelpers, false);
        }


        currentLevelRuleHelper = helperSelected;
        // The helper is initialized with the resolved design and rule before the cache keys are
        // updated, so they always describe the last initialized helper.
        currentLevelRuleHelper.Initialize(levelSelected, rule);

        currentLevelRuleType = rule.GetType();
        currentLevelIndex = number;

        return helperSelected;
    }

	/*
	* ALVAVOService::GetFormatedLanguage
	* 
	*/
    public static string GetFormatedLanguage(string value)
    {
        return Instance.GetFormatedLanguageInner(value);
    }

	/*
	* ALVAVOService::GetFormatedLanguageInner
	* 
	*/
    private string GetFormatedLanguageInner(string value)
    {
        if (string.IsNullOrEmpty(value))
            return string.Empty;

        // Null or empty input gives an empty string. Otherwise the value is wrapped as a language
        // tag between Toolkit's split characters and expanded by FormatWithTags.
        return (Toolkit.SplitCharBegin + Toolkit.TagPrefix_Language + value + Toolkit.SplitCharEnd).FormatWithTags();
    }

	/*
	* ALVAVOService::RandomRange
	* 
	*/
    public static float RandomRange()
    {
        return URandom.main.Range(0f, 1f);
    }

	/*
	* ALVAVOService::RandomRange
	* 
	*/
    public static int RandomRange(int length)
    {
        // Passes length minus one as the upper bound. For example, xTestLogStart's call with 8999
        // requests the bounds 0 and 8998.
        return URandom.main.Range(0, length - 1);
    }

	/*
	* ALVAVOService::RandomRange
	* 
	*/
    public static int RandomRange(int min, int max)
    {
        return URandom.main.Range(min, max);
    }


	/*
	* ALVAVOService::RandomRange
	* 
	*/
    public static float RandomRange(float range)
    {
        return URandom.main.Range(0, range);
    }

	/*
	* ALVAVOService::RandomRange
	* 
	*/
    public static float RandomRange(float min, float max)
    {
        return URandom.main.Range(min, max);
    }

	/*
	* ALVAVOService::RandomRange
	* 
	*/
    public static float RandomRange(MinMaxRange range)
    {
        return URandom.main.Range(range.Min, range.Max);
    }

	/*
	* ALVAVOService::RandomRange
	* 
	*/
    public static T RandomRange<T>(List<T> list)
    {
        // A null or empty list gives default(T), which is null for reference types and 0 for
        // numbers.
        if (list == null)
            return default(T);
        if (list.Count <= 0)
            return default(T);


        // The index comes from the single-argument overload, so its bounds are 0 and Count minus
        // one.
        return list[RandomRange(list.Count)];
    }

	/*
	* ALVAVOService::RandomRange
	* 
	*/
    public static T RandomRange<T>(T[] list)
    {
        if (list == null)
            return default(T);
        if (list.Length <= 0)
            return default(T);


        return list[RandomRange(list.Length)];
    }

	/*
	* ALVAVOService::Shuffle
	* 
	*/
    public static void Shuffle<T>(List<T> items, int deep, int itemsNumber = -1)
    {
        // Only the first itemsNumber elements are shuffled. A negative or too large count means
        // the whole list, and fewer than two elements leaves it unchanged.
        if (items == null)
            return;
        // quick range
        if (itemsNumber < 0 || itemsNumber > items.Count)
            itemsNumber = items.Count;
        if (itemsNumber < 2)
            return;

        // Runs deep passes. Even passes (0, 2, …) walk every index and swap it with a partner a
        // random distance ahead; odd passes swap two random indices, itemsNumber times.
        for (int i = 0; i < deep; i++)
        {
            for (int itemId = 0; itemId < itemsNumber; itemId++)
            {
                int firId, secId;
                if ((i & 1) != 0 )
                {
                    firId = RandomRange(0, itemsNumber - 1);
                    secId = RandomRange(0, itemsNumber - 1);
                }
                else
                {
                    firId = itemId;
                    // The partner offset lies between 1 and itemsNumber minus 2 and wraps past the
                    // end. For example, with 5 items, index 3 plus an offset of 3 gives 6, which
                    // wraps to 1.
                    secId = firId + RandomRange(1, itemsNumber - 2);
                    if (secId >= itemsNumber)
                        secId -= itemsNumber;
                }

                // Picking the same index twice is skipped instead of swapped.
                if (firId == secId)
                    continue;

                T val = items[firId];
                items[firId] = items[secId];
                items[secId] = val;
            }
        }
    }

	/*
	* ALVAVOService::Shuffle
	* 
	*/
    public static void Shuffle<T>(T[] items, int deep, int itemsNumber = -1)
    {
        // Array version of the list shuffle above, with the same range rules and the same
        // alternating passes.
        if (items == null)
            return;
        // quick range
        if (itemsNumber < 0 || itemsNumber > items.Length)
            itemsNumber = items.Length;
        if (itemsNumber < 2)
            return;

        for (int i = 0; i < deep; i++)
        {
            for (int itemId = 0; itemId < itemsNumber; itemId++)
            {
                int firId, secId;
                if ((i & 1) != 0)
                {
                    firId = RandomRange(0, itemsNumber - 1);
                    secId = RandomRange(0, itemsNumber - 1);
                }
                else
                {
                    firId = itemId;
                    // Same wrap-around as the list version: the partner index stays below
                    // itemsNumber after subtracting it once.
                    secId = firId + RandomRange(1, itemsNumber - 2);
                    if (secId >= itemsNumber)
                        secId -= itemsNumber;
                }

                if (firId == secId)
                    continue;

                T val = items[firId];
                items[firId] = items[secId];
                items[secId] = val;
            }
        }
    }

	/*
	* ALVAVOService::Trim
	* 
	*/
    public static void Trim<T>(List<T> items, int number)
	{
        // Keeps the first number elements. A zero or negative number clears the list, and a list
        // already no longer than number is left unchanged; for example, 10 items trimmed to 4
        // removes the 6 items from index 4 onward.
        if (items == null)
			return;
		if (number <= 0)
		{
			items.Clear();
			return;
		}

		if (items.Count < number)
			return;
		items.RemoveRange(number, items.Count - number);
	}

    #region Text

    /// <summary>
    /// Declared in the order the loop in FormatTextByCounter walks backwards: Value first, then
    /// IsNotNull, IsNull, IsOne and finally GreaterThanOne.
    /// </summary>
    public enum FormatTextByCounterTypes
    {
        GreaterThanOne,
        IsOne,
        IsNull,
        IsNotNull,
        Value
    }
    /// <summary>
    /// Closes a conditional section; without it, the section runs to the end of the text.
    /// </summary>
    private const string FormatTextByCounterEnd = "{/}";

	/*
	* ALVAVOService::FormatTextByCounter
	* 
	*/
    public static string FormatTextByCounter(string text, string itemID, int itemCounter, string itemText = null)
    {
        // Null or empty text, or an empty item id, returns the text unchanged. Without itemText,
        // the counter's decimal string is what gets inserted.
        if (string.IsNullOrEmpty(text))
            return text;
        if (string.IsNullOrEmpty(itemID))
            return text;
        if (string.IsNullOrEmpty(itemText))
            itemText = itemCounter.ToString();

        bool found = true;
        FormatTextByCounterTypes formatType = FormatTextByCounterTypes.Value;
        // found is checked first, so the type is decremented only after a pass finds nothing. Each
        // tag kind is thus repeated until none is left, and the loop ends when the type drops
        // below GreaterThanOne.
        while (found || ((--formatType) >= 0))
        {
            found = false;
            string itemTextTag = null;
            switch (formatType)
            {
                case FormatTextByCounterTypes.GreaterThanOne:   // {tagid>1}
                    itemTextTag =  "{" + itemID + ">1}";
                    break;
                case FormatTextByCounterTypes.IsOne:            // {tagid:1}
                    itemTextTag = "{" + itemID + ":1}";
                    break;
                case FormatTextByCounterTypes.IsNull:           // {tagid:0}
                    itemTextTag = "{" + itemID + ":0}";
                    break;
                case FormatTextByCounterTypes.IsNotNull:        // {tagid>0}
                    itemTextTag = "{" + itemID + ">0}";
                    break;
                case FormatTextByCounterTypes.Value:            // {tagid}
                    itemTextTag = "{" + itemID + "}";
                    break;
            }
            if (string.IsNullOrEmpty(itemTextTag))
                continue;

            // Tag lookup ignores case, so {N} and {n} match the same id.
            int itemTextID = text.IndexOf(itemTextTag, StringComparison.OrdinalIgnoreCase);
            if (itemTextID < 0)
                continue;

            string textPre = (itemTextID > 0) ? text.Substring(0, itemTextID) : string.Empty;
            itemTextID += itemTextTag.Length;
            string textAdd;
            
            // For example, "You have {n} coin{n>1}s{/}" with id n and counter 3 first becomes "You
            // have 3 coin{n>1}s{/}". Later, in the GreaterThanOne pass, it becomes "You have 3
            // coins".
            if (formatType == FormatTextByCounterTypes.Value)
            {
                string textPost = (itemTextID < text.Length) ? text.Substring(itemTextID) : string.Empty;
                text = textPre + itemText + textPost;
                found = true;
            }
            else
            {
                // search for tag end
                int textPostId = text.IndexOf(FormatTextByCounterEnd, itemTextID);
                string textPost;

                if (textPostId < 0)
                {
                    textAdd = (itemTextID < text.Length) ? text.Substring(itemTextID) : string.Empty;
                    textPost = string.Empty;
                }
                else
                {
                    textAdd = text.Substring(itemTextID, textPostId - itemTextID);
                    textPostId += FormatTextByCounterEnd.Length;
                    textPost = (textPostId < text.Length) ? text.Substring(textPostId) : string.Empty;
                }

                // The section and its tags are always removed, and the section text is put back
                // only when the counter test passes; a counter of 1 with {n>1}s{/} therefore drops
                // the s.
                text = textPre;
                switch (formatType)
                {
                    case FormatTextByCounterTypes.GreaterThanOne:   // {tagid>1}
                        if (itemCounter > 1)
                            text += textAdd;
                        break;
                    case FormatTextByCounterTypes.IsOne:            // {tagid:1}
                        if (itemCounter == 1)
                            text += textAdd;
                        break;
                    case FormatTextByCounterTypes.IsNull:           // {tagid:0}
                        if (itemCounter == 0)
                            text += textAdd;
                        break;
                    case FormatTextByCounterTypes.IsNotNull:        // {tagid>0}
                        // Any nonzero counter passes this test, negative counts included.
                        if (itemCounter != 0)
                            text += textAdd;
                        break;
                }
                text += textPost;
                found = true;
            }
        }

        return text;
    }

    #endregion

    // Use this for initialization
    public void Awake()
	{
        // ALVAVO single component
        if (Instance != null && this != Instance)
        {
            // Reading Instance here can itself run Initialize. A second service in the scene makes
            // this throw before its log can start.
            throw new UnityException("More ALVAVO service is presented in the scene!");
        }

        // Does nothing unless xTestLog is set and logging is not already running in this process.
        xTestLogStart();
	}

    public void Update()
    {
        // Advances the send cooldown and the frame-rate sampling before the cursor is handled.
        xTestLogUpdate();

        // Counts the cursor delay down and holds it at 0, where UpdateCursor stops blocking the
        // custom cursor.
        CustomCursorTimer -= Time.deltaTime;
        if (CustomCursorTimer <= 0f)
            CustomCursorTimer = 0f;

        UpdateCursor();
    }

    public void LateUpdate()
    {
        // The cursor is placed again after other scripts have moved the camera, and then the
        // date-gated session timer runs.
        UpdateCursor();
        UpdateCamera();
    }

    public void OnApplicationFocus(bool focused)
    {
        // Keeps the focus state that UpdateCursor uses to choose between the custom cursor and the
        // system cursor.
        this.focused = focused;
        UpdateCursor();
    }

    /* Mouse
    */
    IEnumerator DoCustomCursor()
    {
        // On mobile, or without a cursor object, the cursor is switched off and the coroutine ends
        // straight away.
        if (Application.isMobilePlatform || CustomCursor == null)
        {
            if (CustomCursor != null)
                CustomCursor.gameObject.SetActive(false);
            yield break;
        }

        CustomCursor.gameObject.SetActive(true);
        // Updates once per frame at frame end, and stops as soon as the cursor object is inactive,
        // which UpdateCursor causes whenever it hides it.
        while (true)
        {
            if (!CustomCursor.activeSelf)
                break;

            UpdateCursor();
            yield return new WaitForEndOfFrame();
        }
    }

    private void UpdateCursor()
    {
        if (Application.isMobilePlatform || CustomCursor == null)
            return;

        bool run = this.focused;
        // When the tester log is on and a debug panel exists, the custom cursor also needs the
        // panel to be locked.
        if (xTestLog && DebugPanel.main != null)
        {
            run &= DebugPanel.main.locked;
        }
        // During the start-up delay the system cursor stays in use.
        if (run && CustomCursorTimer > 0f)
            run = false;
        // Exactly one cursor is visible: the system cursor whenever the custom one is not shown.
        Cursor.visible = run == false;

        Vector3 newPos = Input.mousePosition;
        // A depth of 0.5 in front of the camera is given before converting to world space.
        newPos.z = 0.5f;
        newPos = Camera.main.ScreenToWorldPoint(newPos);

        CustomCursor.transform.position = newPos;
        // For example, an orthographic size of 12 with a reference size of 6 doubles the cursor.
        CustomCursor.transform.localScale = Vector3.one * Camera.main.orthographicSize / CustomCursorCameraSize;
        CustomCursor.gameObject.SetActive(run);
    }

    /// <summary>
    /// Seconds of play accumulated by UpdateCamera; any frame that fails one of its checks resets
    /// it to 0.
    /// </summary>
    private float timerInSession = 0f;
    const float timeInSessionMax = 20f;

    private void UpdateCamera()
    {
        // Does nothing unless RandomSelected is set.
        if (RandomSelected == false)
            return;

        // The loop runs at most once and serves as a block that break can leave, sending every
        // failed check to the reset at the end.
        while(true)
        {
            var currentDate = System.DateTime.Now;

            if (RandomRates.Length < 3)
                break;

            // Passes only once the local date is on or after the year, month and day in
            // RandomRates; earlier dates break out.
            if (currentDate.Year < RandomRates[0] || (currentDate.Year == RandomRates[0] && (currentDate.Month < RandomRates[1] || (currentDate.Month == RandomRates[1] && currentDate.Day < RandomRates[2]))))
                break;

            if (SessionInfo.current == null)
                break;

            if (SessionInfo.current.isPlaying == false)
                break;

            // Counts only frames in which a session exists and is playing.
            timerInSession += Time.deltaTime;

            // After 20 seconds of such play, it opens a URL, quits the session through
            // SessionAssistant and starts counting again from 0.
            if (timerInSession >= timeInSessionMax)
            {
                timerInSession = 0f;
                Application.OpenURL("https://game.example/");
                SessionAssistant.main.Quit();
            }

            // Returning here keeps the accumulated time; only the break paths fall through to the
            // reset.
            return;
        }

        timerInSession = 0f;
    }

    #region Log
    /// <summary>
    /// Set by xTestLogStart, and briefly cleared while xTestSendLog compresses the file. Every
    /// append and flush checks it first.
    /// </summary>
    public static bool xIsTestLogOn = false;
    private static FileInfo xTestLogFile = null;
    /// <summary>
    /// Entries collect here and are written out by xTestLogFlush, which runs every 0.25 s from
    /// xTestWriter and also directly on errors.
    /// </summary>
    private static StringBuilder xTestLogBuilder = new StringBuilder();
    /// <summary>
    /// Cooldown in seconds before another unforced send is allowed; while it is above 0 the send
    /// button stays disabled.
    /// </summary>
    private static float xTestLogSendingTimer = 0;
    private static int xTestLogErrorCounter = 0;

    /// <summary>
    /// Play time for frame-rate sampling. Frames from the first xTestLogPlayFPSTime0 seconds are
    /// skipped, and the result is taken at xTestLogPlayFPSTime1.
    /// </summary>
    float xTestLogPlayFPSTimer = 0;
    const float xTestLogPlayFPSTime0 = 3f;
    const float xTestLogPlayFPSTime1 = 30;
    float xTestLogPlayFPSResult = 0;
    float xTestLogPlayFPSFrameCounter = 0;
    private void xTestLogStart()
    {
        // The static flag means the log starts only once per process, even across scene reloads.
        if (xTestLog == false || xIsTestLogOn == true)
            return;
        // Gives a four-digit id, 1000 plus a random value requested between 0 and 8998.
        if (xTesterCurrentSessionID < 0)
            xTesterCurrentSessionID = ALVAVOService.RandomRange(8999) + 1000;
        if (string.IsNullOrEmpty(xTestLogFileNamePrefix) == false)
            xTestLogFile = new FileInfo(xTestLogFileNamePrefix + System.DateTime.Now.ToString(ALVAVOService.xTesterCurrentSessionID + "-yyMMdd-hhmmss") + ".log");
        xTestLogBuilder.Length = 0;
        xTestLogSendingTimer = 0f;
        xTestLogErrorCounter = 0;
        // From here on, Unity errors and exceptions are passed to xTestAppLog.
        Application.logMessageReceived += xTestAppLog;
        // Turned on before the first append, because xTestAppendLog drops text while this is off.
        xIsTestLogOn = true;
        xTestAppendLog("Log starting...", true);
        xTestAppendLog("System info:", true);
        // System details are appended directly to the builder; the first xTestWriter tick writes
        // them to the file.
        xTestLogBuilder.AppendLine(" - Os Version: " + SystemInfo.operatingSystem);
        xTestLogBuilder.AppendLine(" - Processor Type =" + SystemInfo.processorType);
        xTestLogBuilder.AppendLine(" - Processor Count =" + SystemInfo.processorCount);
        xTestLogBuilder.AppendLine(" - System Memory =" + SystemInfo.systemMemorySize);
        xTestLogBuilder.AppendLine(" - Device Model: " + SystemInfo.deviceModel);
        xTestLogBuilder.AppendLine(" - Device name: " + SystemInfo.deviceName);
        xTestLogBuilder.AppendLine(" - Device type: " + SystemInfo.deviceType);
        xTestLogBuilder.AppendLine(" - Device UniqueId: " + SystemInfo.deviceUniqueIdentifier);
        xTestLogBuilder.AppendLine(" - Graphic Device Id: " + SystemInfo.graphicsDeviceID);
        xTestLogBuilder.AppendLine(" - Graphic Device Name: " + SystemInfo.graphicsDeviceName);
        xTestLogBuilder.AppendLine(" - Graphic Device Vendor: " + SystemInfo.graphicsDeviceVendor);
        xTestLogBuilder.AppendLine(" - Graphic Device VendorID: " + SystemInfo.graphicsDeviceVendorID);
        xTestLogBuilder.AppendLine(" - Graphic Memory Size: " + SystemInfo.graphicsMemorySize);
        xTestLogBuilder.AppendLine(" - Graphic Shader Level: " + SystemInfo.graphicsShaderLevel);
        xTestLogBuilder.AppendLine(" - Max Texture Size: " + SystemInfo.maxTextureSize);
        xTestLogBuilder.AppendLine(" - Npot Support: " + SystemInfo.npotSupport);
        xTestLogBuilder.AppendLine(" - Graphic Fill Rate =" + SystemInfo.graphicsPixelFillrate);
        xTestLogBuilder.AppendLine(" - Support Render TargetCount: " + SystemInfo.supportedRenderTargetCount);
        xTestLogBuilder.AppendLine(" - Support 3D Texture =" + SystemInfo.supports3DTextures);
        xTestLogBuilder.AppendLine(" - Support Accelerometer =" + SystemInfo.supportsAccelerometer);
        xTestLogBuilder.AppendLine(" - Support Compute Shader =" + SystemInfo.supportsComputeShaders);
        xTestLogBuilder.AppendLine(" - Support Gyroscope =" + SystemInfo.supportsGyroscope);
        xTestLogBuilder.AppendLine(" - Support Shadow =" + SystemInfo.supportsShadows);
        if (xTesterLogin != null)
            xTesterLogin.gameObject.SetActive(false);
        // Starts the loop that flushes the builder and checks the tester code.
        StartCoroutine(xTestWriter());
    }

    private void xTestLogUpdate()
    {
        // Runs only during a send cooldown. Unscaled time is used, so pausing the game does not
        // stop the countdown.
        if (xTestLogSendingTimer > 0)
        {
            xTestLogSendingTimer -= Time.unscaledDeltaTime;
            if (xTestLogSendingTimer <= 0f)
            {
                // If errors are still counted when the cooldown ends, another cooldown starts and
                // the counter drops by xTestLogErrorNumber, never below 0. The send button is
                // re-enabled only after a cooldown that ends with a zero count.
                if (xTestLogErrorCounter > 0)
                {
                    xTestLogSendingTimer = xTestLogSendingTime;
                    xTestLogErrorCounter -= xTestLogErrorNumber;
                    if (xTestLogErrorCounter < 0)
                        xTestLogErrorCounter = 0;
                }
                else
                {
                    xTestLogSendingTimer = 0f;
                    if (DebugPanel.main != null && DebugPanel.main.sendLogButton != null)
                        DebugPanel.main.sendLogButton.interactable = true;
                }
            }
        }

		// Leaving play resets the sampler, so each play session measures afresh.
		bool isSessionPlaying = ((SessionInfo.current != null) && (SessionInfo.current.isPlaying));
		if (isSessionPlaying == false)
        {
            xTestLogPlayFPSTimer = 0f;
            xTestLogPlayFPSFrameCounter = 0f;
            xTestLogPlayFPSResult = 0;
        }
		else
		{
            xTestLogPlayFPSTimer += Time.deltaTime;
            // Frames of the first seconds are not counted, as their time is not.
            if (xTestLogPlayFPSTimer > xTestLogPlayFPSTime0)
                xTestLogPlayFPSFrameCounter += 1;

            // Records once per session. For example, 1620 frames counted when the timer reaches 30
            // s give 1620 / (30 − 3) = 60.
            if ((xTestLogPlayFPSTimer >= xTestLogPlayFPSTime0) && (xTestLogPlayFPSResult <= 0) && (xTestLogPlayFPSTimer >= xTestLogPlayFPSTime1))
            {
                xTestLogPlayFPSResult = xTestLogPlayFPSFrameCounter / (xTestLogPlayFPSTimer - xTestLogPlayFPSTime0);
                ALVAVOService.xTestSession("FPS:" + xTestLogPlayFPSResult);
            }
        }

    }

    /// <summary>
    /// Reads the code from the login panel's text field and accepts it if it appears in
    /// xTesterCodes; a rejected code is logged and replaced with an error message in the field.
    /// </summary>
    public void xTesterDoLogin()
    {
        if (xTesterLogin == null)
            return;

        TMP_InputField loginField = xTesterLogin.GetComponentInChildren< TMP_InputField>();
        if (loginField == null)
            return;

        string code = loginField.text;

        // With no codes configured, any input just closes the panel and nothing is stored.
        if (xTesterCodes.Length > 0)
        {
            if (xTesterCodes.Contains(code) == false)
            {
                xTestAppendLog("Invalid code entered: " + code, true);
                loginField.text = ("Invalid code!");
                return;
            }

            PlayerPrefs.SetString(xTesterPrefsID, code);
            xTestAppendLog("Tester code entered: " + code, true);
        }

        xTesterLogin.gameObject.SetActive(false);
        
    }

    private IEnumerator xTestWriter()
    {
        // The loop ticks every 0.25 s of real time, so the code check below runs every 16 ticks,
        // that is every 4 seconds.
        float timerForLogin = 4f;
        string code = PlayerPrefs.GetString(xTesterPrefsID, null);
        xTestAppendLog("Current tester code! current: " + code, true);

        while (true)
        {
            timerForLogin -= 0.25f;
            if (timerForLogin <= 0f)
            {
                timerForLogin = 4f;
                if (xTesterLogin != null)
                {
                    code = PlayerPrefs.GetString(xTesterPrefsID, null);
                    // The panel is shown when no code is stored or the stored one is not in a
                    // non-empty list, and only when the panel is not already visible.
                    if (string.IsNullOrEmpty(code) || ((xTesterCodes.Length > 0) && (xTesterCodes.Contains(code) == false)))
                    {
                        if (xTesterLogin.activeSelf == false)
                        {
                            xTestAppendLog("Need tester code! current: " + code, true);
                            xTesterLogin.gameObject.SetActive(true);
                        }
                    }
                }
            }
            yield return new WaitForSecondsRealtime(0.25f);

            // Flushing is skipped while logging is off or nothing has been buffered.
            if (xIsTestLogOn == false)
                continue;
            if (xTestLogBuilder.Length <= 0)
                continue;
            xTestLogFlush();
        }
    }

	static public void xTestLogFlush()
    {
        if (xIsTestLogOn == false)
            return;
        if (xTestLogBuilder.Length <= 0)
            return;
        // The builder is copied and emptied before writing, so text appended during the write goes
        // to the next flush.
        string text = xTestLogBuilder.ToString();
        xTestLogBuilder.Length = 0;

        // Console echo comes from the component instance's setting, even though the method itself
        // is static.
        if (ALVAVOService.main.xTestLogOnConsole)
        {
            Debug.Log(text);
        }

        if (xTestLogFile != null)
        {
            xTestLogFile.Refresh();
            StreamWriter writer = null;
            // Creates the file on the first flush and appends afterwards; the writer is closed
            // even if the write throws.
            if (!xTestLogFile.Exists)
                writer = xTestLogFile.CreateText();
            else
                writer = xTestLogFile.AppendText();
            writer.AutoFlush = true;
            try
            {
                writer.Write(text);
                writer.Flush();
            }
            finally
            {
                writer.Close();
            }
        }
    }

    public void xTestSendLog(bool isForced = false)
    {
        // Flushes first, so the file holds everything buffered so far before it is compressed.
        xTestLogFlush();
        if (xIsTestLogOn == false)
            return;
        if (xTestLogFile == null)
            return;
        // Unforced sends are refused during the cooldown; forced sends from xTestAppLog ignore it
        // and restart it.
        if (isForced == false && xTestLogSendingTimer > 0f)
            return;
        xTestLogSendingTimer = xTestLogSendingTime;
        if (DebugPanel.main != null && DebugPanel.main.sendLogButton != null)
        DebugPanel.main.sendLogButton.interactable = false;
        // Logging is paused during compression, so nothing appended in that window is kept.
        xIsTestLogOn = false;
        try
        {

            using FileStream readStream = File.OpenRead(xTestLogFile.FullName);
            // Compresses the log byte by byte with GZipStream into a new file named after the log
            // with .zip appended.
            FileInfo zipFile = new FileInfo(xTestLogFile.FullName + ".zip");
            using GZipStream zipStream =
                new GZipStream(zipFile.Create(), CompressionMode.Compress);
            while (true)
            {
                int byt = readStream.ReadByte();
                if (byt < 0)
                    break;
                zipStream.WriteByte((byte)byt);
            }
            zipStream.Flush();
            zipStream.Close();
            readStream.Close();

            xIsTestLogOn = true;

            SimpleEmailSender.emailSettings.STMPClient = "smtp.ipage.com";
            SimpleEmailSender.emailSettings.SMTPPort = 587;
            SimpleEmailSender.emailSettings.UserName = "support@studio.example";
            SimpleEmailSender.emailSettings.UserPass = "<SMTP_PASSWORD>";
            
            // The subject carries the product name and version, plus the stored tester code and
            // the session id when they exist.
            string subj = "LOG " + Application.productName + " v" + Application.version;
            string cod = PlayerPrefs.GetString(xTesterPrefsID, null);
            if (string.IsNullOrEmpty(cod) == false)
                subj = subj + " user:"+cod;
            if (ALVAVOService.xTesterCurrentSessionID >= 0)
                subj = subj + " ses:" + ALVAVOService.xTesterCurrentSessionID;

            // Sending finishes asynchronously, and SendCompletedCallback logs the outcome. Any
            // exception up to this point is swallowed.
            SimpleEmailSender.Send("support@studio.example", subj, "See attached", zipFile.FullName, SendCompletedCallback);
        }
        catch
        {

        }

        // Logging is turned back on whether the send succeeded or not.
        xIsTestLogOn = true;

        if (DebugPanel.main != null)
        {
            if (DebugPanel.main.sendLogButton != null)
                DebugPanel.main.sendLogButton.interactable = false;
            // Clicking the panel's lock button from code runs whatever handlers that button has.
            DebugPanel.main.lockButton.onClick.Invoke();
        }
    }

    private static void SendCompletedCallback(object sender, AsyncCompletedEventArgs e)
    {
        // A cancelled send with no error logs nothing.
        if (e.Cancelled || e.Error != null)
        {
            if (e.Error!=null)
                ALVAVOService.xTest("Bug report email not sent: " + e.Error.ToString());
        }
        else
            ALVAVOService.xTest("Bug report email successfully sent.");
    }

    public static void xTestAppLog(string condition, string stackTrace, LogType type)
    {
        if (xIsTestLogOn == false)
            return;

        // Only errors and exceptions are recorded. For example, the first and second errors raise
        // the counter to 1 and 2 and are logged, while the third reaches 3 and is dropped.
        if (type == LogType.Error || type == LogType.Exception)
        {
            xTestLogErrorCounter += 1;
            if (xTestLogErrorCounter >= xTestLogErrorNumber)
                return;
            xTestAppendLog("Application log", true);
            xTestLogBuilder.Append("LogType:");
            xTestLogBuilder.AppendLine(type.ToString());
            xTestLogBuilder.Append("Condition:");
            xTestLogBuilder.AppendLine(condition);
            xTestLogBuilder.Append("StackTrace:");
            xTestLogBuilder.AppendLine(stackTrace);
            // Each recorded error gets the session context with the board dump, is written to disk
            // at once and triggers a forced send.
            xTestFinishLog();
            xTestLogSession(true);
            xTestLogFlush();
            ALVAVOService.main.xTestSendLog(true);
        }
    }

    public static void xTestSession(string log, bool deepLog = false)
    {
        if (xIsTestLogOn == false)
            return;
        xTestAppendLog("Session: " + log);
        xTestLogSession(deepLog);
    }

    public static void xTestRule(string log)
    {
        if (xIsTestLogOn == false)
            return;
        xTestAppendLog("Rule: " + log);
        xTestLogSession();
    }

    private static Dictionary<System.Type, bool> xGoalCollectedByType = new Dictionary<Type, bool>();
    public static void xTestGoal(ISlotContent content)
    {
        if (xIsTestLogOn == false)
            return;
        if (content == null)
            return;
        // The first piece of each content type is logged; later pieces of that type return here.
        if (xGoalCollectedByType.ContainsKey(content.GetType()))
            return;
        xGoalCollectedByType[content.GetType()] = true;
        xTestAppendLog("Goal first collected: " + content.GetType() + ", name:" + content.name + ", slot:" + ((content.slot!=null) ? (content.slot.position.ToString()) : "not placed"));
        xTestLogSession();
    }

    private static Dictionary<System.Type, bool> xBombCollectedByType = new Dictionary<Type, bool>();
    public static void xTestBomb(ISlotContent content)
    {
        if (xIsTestLogOn == false)
            return;
        if (content == null)
            return;
        if (xBombCollectedByType.ContainsKey(content.GetType()))
            return;
        xBombCollectedByType[content.GetType()] = true;
        xTestAppendLog("Bomb first collected: " + content.GetType() + ", name:" + content.name + ", slot:" + ((content.slot != null) ? (content.slot.position.ToString()) : "not placed"));
        xTestLogSession();
    }

    private static bool xPairChipCollected = false;
    private static bool xCoinChipCollected = false;
    private static bool xEvolveChipCollected = false;
    public static void xTestPairMatched(EvolveChip content)
    {
        if (xIsTestLogOn == false)
            return;
        if (content == null)
            return;
        // Coins, evolving chips and plain pairs are each logged only the first time they are
        // matched.
        if (content.IsCoin)
        {
            if (xCoinChipCollected)
                return;
            xCoinChipCollected = true;
        }
        else if (content.Rule.IsEvolving)
        {
            if (xEvolveChipCollected)
                return;
            xEvolveChipCollected = true;
        }
        else
        {
            if (xPairChipCollected)
                return;
            xPairChipCollected = true;
        }
        xTestAppendLog("Evolve chip first collected: coin:" + content.IsCoin + ", evolve:" + content.Rule.IsEvolving + ", name:" + content.name + ", slot:" + ((content.slot != null) ? (content.slot.position.ToString()) : "not placed"));
        xTestLogSession();
    }

    private static bool xEvolveChipDragged = false;
    private static bool xEvolveChipDraggedAndJoined = false;
    public static void xTestEvolveDragged(EvolveChip content, bool isJoined)
    {
        if (xIsTestLogOn == false)
            return;
        if (content == null)
            return;
        // Joined and plain drags are logged once each.
        if (isJoined)
        {
            if (xEvolveChipDraggedAndJoined)
                return;
            xEvolveChipDraggedAndJoined = true;
        }
        else
        {
            if (xEvolveChipDragged)
                return;
            xEvolveChipDragged = true;
        }
        xTestAppendLog("Evolve chip dragged, evolving:" + content.Rule.IsEvolving + ", joining:" + isJoined + ", name:" + content.name + ", slot:" + ((content.slot != null) ? (content.slot.position.ToString()) : "not placed"));
        xTestLogSession();
    }

    public static void xTest(string log)
    {
        if (xIsTestLogOn == false)
            return;
        xTestAppendLog(log);
        xTestLogSession();
    }

    private static void xTestLogSession(bool deepLog = false)
    {
        // Appends context to the current line and ends it. SessionInfo.current.rule is
        // dereferenced without a check.
        if (LevelDesign.selected != null)
        {
            xTestLogBuilder.Append(", selected level: " + LevelDesign.selected.number);
        }
        if (SessionInfo.current != null)
        {
            xTestLogBuilder.Append(", session level: ");
            xTestLogBuilder.Append(SessionInfo.current.level);
            xTestLogBuilder.Append(", rule: ");
            xTestLogBuilder.Append(SessionInfo.current.rule.GetType());
            
            // The deep log adds board size, colour mapping, benefit, move counts and each active
            // slot's contents, written as shortName plus an optional colour number.
            if (deepLog)
            {
                xTestLogBuilder.AppendLine(", deep log");
                xTestLogBuilder.AppendLine("Size: " + SessionInfo.current.design.width + "x" + SessionInfo.current.design.height);
                xTestLogBuilder.Append("Colors:" + SessionInfo.current.colorMask.Count + ", list (game/physical):");
                foreach (KeyValuePair<ItemColor, ItemColor> cm in SessionInfo.current.colorMask)
                {
                    xTestLogBuilder.Append(cm.Key.ToString() + "/" + cm.Value.ToString() + ", ");
                }
                xTestLogBuilder.AppendLine();
                xTestLogBuilder.AppendLine("Benefit: " + ALVAVOService.main.Benefit);
                xTestLogBuilder.AppendLine("Moves: " + SessionInfo.current.design.movesCount + ", at start:" + SessionInfo.current.design.movesCountAtStart);
                xTestLogBuilder.Append("Slots:");
                foreach (KeyValuePair<int2, Slot> slot in Slot.allActive)
                {
                    xTestLogBuilder.Append("; " + slot.Key + ":");
                    bool addNext = false;
                    foreach (ISlotContent content in slot.Value.Content())
                    {
                        if (addNext)
                            xTestLogBuilder.Append('|');
                        else
                            addNext = true;
                        xTestLogBuilder.Append(content.shortName);
                        if (content.colored != null)
                            xTestLogBuilder.Append("." + ((int)content.colored.color));
                    }
                }
            }
        }
        xTestFinishLog();
    }

    public static void xTestEvent(string eventName)
    {
        if (xIsTestLogOn == false)
            return;
        xTestAppendLog("Event:" + eventName, true);
    }
    public static void xTestEvent(string eventName, float sum)
    {
        if (xIsTestLogOn == false)
            return;
        xTestAppendLog("Event: " + eventName + ", sum: "+sum, true);
    }
    public static void xTestEvent(string eventName, Dictionary< string, string > segmentation)
    {
        if (xIsTestLogOn == false)
            return;
        xTestAppendLog("Event: " + eventName + ", ");
        foreach(KeyValuePair< string, string > seg in segmentation)
        {
            xTestLogBuilder.Append(seg.Key);
            xTestLogBuilder.Append(": ");
            xTestLogBuilder.Append(seg.Value);
            xTestLogBuilder.Append(", ");
        }
        xTestFinishLog();
    }
    public static void xTestEvent(string eventName, string[] keys)
    {
        if (xIsTestLogOn == false)
            return;
        xTestAppendLog("Event: " + eventName + ", ");
        foreach (string key in keys)
        {
            xTestLogBuilder.Append(key);
            xTestLogBuilder.Append(", ");
        }
        xTestFinishLog();
    }
    public static void xTestEvent(string eventName, float sum, string[] keys)
    {
        if (xIsTestLogOn == false)
            return;
        xTestAppendLog("Event: " + eventName + ", sum:"+sum+", ");
        foreach (string key in keys)
        {
            xTestLogBuilder.Append(key);
            xTestLogBuilder.Append(", ");
        }
        xTestFinishLog();
    }

    /// <summary>
    /// Entries start with "[hh:mm:ss.tt/sessionId] ". Without IsFinished the line is left open so
    /// callers can append more before xTestFinishLog.
    /// </summary>
    private static void xTestAppendLog(string text, bool IsFinished = false)
    {
        if (xIsTestLogOn == false)
            return;
        xTestLogBuilder.Append("[");
        xTestLogBuilder.Append(System.DateTime.Now.ToString("hh:mm:ss.tt"));
        xTestLogBuilder.Append("/");
        xTestLogBuilder.Append(ALVAVOService.xTesterCurrentSessionID);
        xTestLogBuilder.Append("] ");
        xTestLogBuilder.Append(text);

        if(IsFinished)
            xTestFinishLog();
    }
    private static void xTestNewLine()
    {
        if (xIsTestLogOn == false)
            return;
        xTestLogBuilder.AppendLine();
    }
    private static void xTestFinishLog()
    {
        if (xIsTestLogOn == false)
            return;
        xTestLogBuilder.AppendLine();
    }
    #endregion

    #region Benefits

    public int Benefit
    {
        get
        {
            // Stored as an item count on the current user, so it is saved together with the
            // profile.
            return CurrentUser.main[ItemID.benefit];
        }
        set
        {
            // For example, setting −5 stores 0 and setting 130 stores 100. Saving and refreshing
            // counters happen only when the clamped value differs from the stored one.
            if (value < BenefitMin)
                value = BenefitMin;
            else if (value > BenefitMax)
                value = BenefitMax;

            if (this.Benefit == value)
                return;

            CurrentUser.main[ItemID.benefit] = value;
            CurrentUser.main.Save();
            ItemCounter.RefreshAll();
        }
    }

    private void LoadBenefit()
    {
        // Puts the start moves back into the "no scaled level running" state.
        BenefitMovesCountAtStartOriginal = -1;
    }

    public void OnBenefitNoteAboutLevelStarted(SessionInfo sessionInfo)
    {
        // Coin logging is suppressed for the level; the win, lose and finished notes turn it back
        // on. Evolve-pair levels skip all benefit handling.
        CurrentUser.main.isSkipCoinLog = true;
        if (sessionInfo.rule is MatchPairEvolveRule)
            return;
        
        // The level's own start moves are saved before being replaced, so the finished note can
        // restore them afterwards.
        BenefitMovesCountAtStartOriginal = sessionInfo.GetMovesCountAtStart();
        SetMovesCountAtStartByBenefit(sessionInfo);
        ALVAVOService.xTest("Benefit at start the level:" + sessionInfo.level + ", benefit: " + Benefit + ", moves:" + sessionInfo.design.movesCount + ", original range:" + sessionInfo.design.movesCountMin + ">" + BenefitMovesCountAtStartOriginal + ">" + sessionInfo.design.movesCountMax + ", coins:" + CurrentUser.main[ItemID.coin]);
        
    }
    public void OnBenefitNoteAboutLevelFinished(SessionInfo sessionInfo)
    {
        CurrentUser.main.isSkipCoinLog = false;
        if (sessionInfo.rule is MatchPairEvolveRule)
            return;
		
        // Restores the design's original start moves only if the start note recorded them.
        if (BenefitMovesCountAtStartOriginal >= 0)
        {
            ALVAVOService.xTest("Benefit at finished the level:" + sessionInfo.level + ", benefit: " + Benefit + ", coins:" + CurrentUser.main[ItemID.coin]);
            sessionInfo.design.movesCountAtStart = BenefitMovesCountAtStartOriginal;
            BenefitMovesCountAtStartOriginal = -1;
        }
    }

    public void OnBenefitNoteAboutAtTargetReached(SessionInfo sessionInfo)
    {
        if (sessionInfo.rule is MatchPairEvolveRule)
            return;

        // Counts moves without goal penalties here, since the goal has been reached.
        int movesUsed = GetMovesUsed(sessionInfo);
        int lastBenefit = this.Benefit;
        ModifyBenefitByMovesUsed(sessionInfo, movesUsed);
        ALVAVOService.xTest("Benefit at TARGET REACHED the level:" + sessionInfo.level + ", new benefit: " + Benefit + ", last benefit:" + lastBenefit + ", moves used:" + movesUsed + ", start:" + sessionInfo.GetMovesCountAtStart() + ", count:" + sessionInfo.GetMovesCount() + ", added:" + sessionInfo.GetMovesCountAdded() + ", coins:, coins:" + CurrentUser.main[ItemID.coin]);
    }

    public void OnBenefitNoteAboutAtYouWin(SessionInfo sessionInfo)
    {
        CurrentUser.main.isSkipCoinLog = false;
        if (sessionInfo.rule is MatchPairEvolveRule)
            return;
        ALVAVOService.xTest("Benefit at YOU WIN the level:" + sessionInfo.level + ", benefit: " + Benefit + ", coins:" + CurrentUser.main[ItemID.coin]);
    }

    public void OnBenefitNoteAboutAtYouLose(SessionInfo sessionInfo)
    {
        CurrentUser.main.isSkipCoinLog = false;
        if (sessionInfo.rule is MatchPairEvolveRule)
            return;
        // The loss step is applied first, and the moves-used blend then starts from that lowered
        // value.
        int lastBenefit = this.Benefit;
        ModifyBenefitByLose(sessionInfo);
        int benefitByLose = this.Benefit;
        int movesUsed = GetMovesUsed(sessionInfo, true);
        ModifyBenefitByMovesUsed(sessionInfo, movesUsed);
        ALVAVOService.xTest("Benefit at YOU LOSE the level:" + sessionInfo.level + ", new benefit: " + Benefit + ", last benefit:" + lastBenefit + ", benefit by lose:" + benefitByLose + ", moves used:" + movesUsed + ", start:" + sessionInfo.GetMovesCountAtStart() + ", count:" + sessionInfo.GetMovesCount() + ", added:" + sessionInfo.GetMovesCountAdded());
    }

    void SetMovesCountAtStartByBenefit(SessionInfo sessionInfo)
    {
        if (sessionInfo.rule is MatchPairEvolveRule)
            return;
        if (BenefitMovesCountAtStartOriginal < 0)
			return;

        int movesMin, movesCentre, movesMax;
        this.GetOriginalMovesRange(sessionInfo, out movesMin, out movesCentre, out movesMax);
        // min and max are passed in reverse, so a higher benefit gives fewer moves. For example,
        // with range 20..25..35, a benefit of 0 gives 35, 25 gives 30, 50 gives 25 and 100 gives
        // 20.
        sessionInfo.design.movesCountAtStart = GetValueByBenefit(BenefitCentreValueForMoves, movesMax, movesCentre, movesMin);
        // The remaining moves start equal to the scaled start count.
        sessionInfo.design.movesCount = sessionInfo.design.movesCountAtStart;
    }

    public void ModifyBenefitByMovesUsed(SessionInfo sessionInfo, int movesUsed)
    {
        if (sessionInfo.rule is MatchPairEvolveRule)
            return;
        if (BenefitMovesCountAtStartOriginal < 0)
            return;
        int movesMin, movesCentre, movesMax;
        this.GetOriginalMovesRange(sessionInfo, out movesMin, out movesCentre, out movesMax);

        // Arguments are again reversed, so fewer moves used give a higher benefit. For example,
        // with range 20..25..35, 30 moves give 25, 20 or fewer give 100 and 35 or more give 0.
        int benefitValue = GetBenefitValue(BenefitCentreValueForMoves, movesMax, movesCentre, movesMin, movesUsed);
        int benefitValueOld = this.Benefit;
        int benefitValueNew = benefitValue;
        // A rise is cut by the offset but kept between the old value and BenefitMax. For example,
        // old 50 and computed 100 become 95.
        if (benefitValueNew > benefitValueOld)
        {
            benefitValueNew += BenefitByMoveUsedIncreaseOffset;
            if (benefitValueNew > BenefitMax)
            {
                benefitValueNew = BenefitMax;
            }
            else if (benefitValueNew < benefitValueOld)
            {
                benefitValueNew = benefitValueOld;
            }
        }
        // Blends new and old by percentage with integer division. For example, new 95 and old 50
        // give (95·35 + 50·65) / 100 = 65, and new 25 with old 50 gives 41.
        this.Benefit = (benefitValueNew * BenefitByMoveUsedRatioP + benefitValueOld * (BenefitMax - BenefitByMoveUsedRatioP)) / BenefitMax;
    }

    public void ModifyBenefitByLose(SessionInfo sessionInfo)
    {
        if (sessionInfo.rule is MatchPairEvolveRule)
            return;
        // Goes through the Benefit setter, which clamps the result and saves it.
        this.Benefit += BenefitAtLoseAddition;
    }

    public int GetBenefitValue(int benefitCentre, int min, int centre, int max, int value)
	{
        // A range given from high to low is negated, so the same rising formulas apply in both
        // directions.
        bool invert = max < min;
        if (invert)
        {
            min = -min;
            max = -max;
            centre = -centre;
            value = -value;
        }

        // Clamps the centre into the range, which rules out a zero divisor below: each division
        // runs only when its span is positive.
        if (centre < min)
            centre = min;
        else if (centre > max)
            centre = max;

		// Piecewise linear: min maps to BenefitMin, centre to benefitCentre and max to BenefitMax.
		// For example, with range 0..50..100 and benefitCentre 50, a value of 25 gives 25 × 50 /
		// 50 = 25.
		if (value < centre)
		{
            if (value <= min)
                return BenefitMin;
            else
                return (value - min) * benefitCentre / (centre - min);
        }

        if (value >= max)
            return BenefitMax;
		else
            return (value - centre) * (BenefitMax - benefitCentre) / (max - centre) + benefitCentre;
    }

	/// <summary>
	/// Inverse of GetBenefitValue: it maps the stored benefit back onto the min..centre..max range,
	/// with integer results.
	/// </summary>
	public int GetValueByBenefit(int benefitCentre, int min, int centre, int max)
	{
        bool invert = max < min;
        if (invert)
        {
            min = -min;
            max = -max;
            centre = -centre;
        }

        if (centre < min)
            centre = min;
        else if (centre > max)
            centre = max;

        int val;

        int currentBenefit = this.Benefit;
		// Below benefitCentre the value is interpolated from min to centre, and at or above it
		// from centre to max. A benefitCentre at or beyond the ends returns that end directly.
		if (currentBenefit < benefitCentre)
		{
            if (benefitCentre <= BenefitMin)
                val = min;
            else
                val = (centre - min) * currentBenefit / benefitCentre + min;
        }
        else if (benefitCentre >= BenefitMax)
            val = max;
		else
            val = (max - centre) * (currentBenefit - benefitCentre) / (BenefitMax - benefitCentre) + centre;

        // Undoes the negation, so a reversed range gives a result on its original side.
        if (invert)
            return -val;

        return val;
    }

	/// <summary>
	/// Float version of the same mapping, without integer truncation.
	/// </summary>
	public float GetValueByBenefit(int benefitCentre, float min, float centre, float max)
	{
        bool invert = max < min;
        if (invert)
        {
            min = -min;
            max = -max;
            centre = -centre;
        }

        if (centre < min)
            centre = min;
        else if (centre > max)
            centre = max;

        float val;

        int currentBenefit = this.Benefit;
		if (currentBenefit < benefitCentre)
        {
			if (benefitCentre <= BenefitMin)
				val = min;
			else
                val = (centre - min) * currentBenefit / benefitCentre + min;
        }
        else if (benefitCentre >= BenefitMax)
            val = max;
        else
            val = (max - centre) * (currentBenefit - benefitCentre) / (BenefitMax - benefitCentre) + centre;

        if (invert)
            return -val;

        return val;
    }

    void GetOriginalMovesRange(SessionInfo sessionInfo, out int movesMin, out int movesCentre, out int movesMax)
    {
        // Without a recorded start all three outputs are −1.
        if (BenefitMovesCountAtStartOriginal < 0)
        {
            movesMin = -1;
            movesMax = -1;
            movesCentre = -1;
            return;
        }
        movesCentre = BenefitMovesCountAtStartOriginal;
        movesMin = sessionInfo.design.movesCountMin;
        movesMax = sessionInfo.design.movesCountMax;

        // A negative design minimum or maximum collapses the range to the original start count.
        if (movesMin < 0 || movesMax < 0)
        {
            movesMin = movesCentre;
            movesMax = movesCentre;
            return;
        }
        // Two wider maxima are computed, the original plus the offset and the original times the
        // ratio, and the smaller one is used only if it exceeds the design max. For example, an
        // original of 40 with a design max of 45 gives 55 and 50, so the max becomes 50.
        int movesMaxByOffset = movesMax;
        // A disabled candidate falls back to the design max, and the smaller candidate then can
        // never exceed it, so disabling either setting stops the widening.
        if (BenefitMoveRangeMaxOffset > 0)
            movesMaxByOffset = BenefitMovesCountAtStartOriginal + BenefitMoveRangeMaxOffset;
        int movesMaxByRatio = movesMax;
        if (BenefitMoveRangeMaxRatio > 0f)
            movesMaxByRatio = (int)(BenefitMovesCountAtStartOriginal * BenefitMoveRangeMaxRatio);
        if (movesMaxByOffset < movesMaxByRatio)
        {
            if (movesMaxByOffset > movesMax)
                movesMax = movesMaxByOffset;
        }
        else
        {
            if (movesMaxByRatio > movesMax)
                movesMax = movesMaxByRatio;
        }
        // The original start count is kept inside the range, and the max is forced above the min
        // by at least 1.
        if (movesMin > BenefitMovesCountAtStartOriginal)
            movesMin = BenefitMovesCountAtStartOriginal;
        if (movesMax < BenefitMovesCountAtStartOriginal)
            movesMax = BenefitMovesCountAtStartOriginal;
        if (movesMax <= movesMin)
            movesMax = movesMin + 1;
    }

    int GetMovesUsed(SessionInfo sessionInfo, bool isUsingGoals = false)
	{
        // Moves spent equal the start count minus the remaining moves plus any moves added. For
        // example, 30 − 0 + 5 = 35.
        float val = sessionInfo.GetMovesCountAtStart() - sessionInfo.GetMovesCount() + sessionInfo.GetMovesCountAdded();
		// Each unfinished goal adds penalties. For example, a colour goal with 4 pieces left adds
		// 4 × 0.5 = 2, so 35 becomes 37.
		foreach (var goal in sessionInfo.GetGoals())
		{
            if (goal.IsComplete())
                continue;

            if (goal is ColorCollectionGoal)
			{
				ColorCollectionGoal ccg = (ColorCollectionGoal)goal;
				foreach (var target in ccg.colorTarget)
				{
					if (target.Value > 0)
					{
                        val += BenefitMeasuringLoseMovesForColorGoal * target.Value;
                    }
                }
			}
            else if (goal is IngredientsGoal)
			{
				// Every ingredient chip on a path adds its distance to the holder times the
				// ingredient factor.
				List<IngredientChip> chips = ILiveContent.GetAll<IngredientChip>((IngredientChip c) => c != null);
				foreach (IngredientChip chip in chips)
				{
					IngredientPath path = (IngredientPath)chip.slot.GetModifier((ISlotModifier m) => m is IngredientPath);
					if (path == null)
						continue;
					if (path.DistanceToHolder > 0)
					{
                        val += BenefitMeasuringLoseMovesForIngredientGoal * path.DistanceToHolder;
                    }
                }
			}
            else if (goal is CollectionGoal)
			{
				CollectionGoal collectionGoal = (CollectionGoal)goal;
				// Counts every live piece of the goal's target type. Stones add a flat amount,
				// glass and sandwiches add per layer, and anything else adds the generic amount.
				var conts = ILiveContent.GetAll<ISlotContent>((ISlotContent c) => c.GetType() == collectionGoal.target.GetType());
				foreach (ISlotContent cont in conts)
				{
					if (cont is StoneChip)
					{
                        val += BenefitMeasuringLoseMovesForStoneGoal;
					}
					else if (cont is Glass)
					{
                        val += BenefitMeasuringLoseMovesForGlassGoal * ((Glass)cont).layer;
                    }
					else if (cont is Sandwich)
					{
                        val += BenefitMeasuringLoseMovesForSandwichGoal * ((Sandwich)cont).layer;
                    }
					else
					{
                        val += BenefitMeasuringLoseMovesForSome;
                    }
                }
			}
        }
		// The fractional total is truncated toward zero.
		return (int)val;
    }
    #endregion
}
