/*
 * Project-wide globals for the game: scene tags, typed accessors over the shared Globals
 * instances, tuning values for coins and level timing, and a debug-input hook. Update takes the
 * text last entered in DebugInputField and passes it through ProcessDebugInput. It then either
 * clears the shared text or writes the leftover back with the OK print prefix, so other readers
 * can still handle it. OnCheckingDebug widens the base debug check with a flag on the tagged game
 * scene.
 */
using System;
using UnityEngine;

using Union.Common;
using Union.Menu.Proto;

namespace Selrerex
{
    /// <summary>
    /// This is the global script. Put all the globals here.
    /// </summary>
    public class TbGlobals : Globals
    {
        // TAGS

        public static string GameSceneTag = "GameScene";
        /// <summary>
        /// Like GameSceneTag, which OnCheckingDebug passes to GameObject.FindGameObjectWithTag,
        /// these tags must exist in the project's tag list for such lookups; the fields are static
        /// but not readonly, so any code can reassign them.
        /// </summary>
        public static string MenuSceneTag = "MenuScene";
        public static string AutoplayerTag = "Autoplayer";

        // TRIVSUDO 2.0 TAGS

        /// <summary>
        /// Only for loaded scripts: CurrentDialog -> ...
        /// </summary>
        public static string UIDialogRectName = "UIDialog";

        // Overridings

        public new static TbGlobals Current
        {
            get
            {
                // This cast and the two in the accessors below throw InvalidCastException when the
                // shared instance isn't the Tb subtype, and pass null through unchanged.
                return (TbGlobals)Globals.Current;
            }
        }

        public static new TbPlatformGlobals PlatformGlobals
        {
            get
            {
                return (TbPlatformGlobals)Globals.PlatformGlobals;
            }
        }

        public static new TbPersistenceGlobals PersistenceGlobals
        {
            get
            {
                return (TbPersistenceGlobals)Globals.PersistenceGlobals;
            }
        }

        public static TbPersistencePrefs Prefs
        {
            get
            {
                // Goes through the cast in PersistenceGlobals, so it fails the same way if the
                // persistence globals aren't TbPersistenceGlobals.
                return TbGlobals.PersistenceGlobals.TbPrefs;
            }
        }

        /// <summary>
        /// Controlled by: ConsoleLogAllInputInstruction.
        /// </summary>
        /// <returns></returns>
        public override bool OnCheckingDebug()
        {
            // A true from the base check wins without searching the scene.
            if (base.OnCheckingDebug())
            {
                return true;
            }

            GameObject obj = GameObject.FindGameObjectWithTag(TbGlobals.GameSceneTag);

            // With no tagged object the method falls through to false; a tagged object without a
            // TbGameScene is treated as a setup error and throws.
            if (obj != null)
            {
                TbGameScene gameScene = obj.GetComponent<TbGameScene>();

                if (gameScene == null)
                {
                    throw new UnityException("There is no Scene component in the object with scene tag:" + TbGlobals.GameSceneTag);
                }

                // Checks the values.

                if (gameScene.xIsConsolLogOnActions)
                {
                    return true;
                }
            }

            // Nothing to be debugged.

            return false;
        }

        // Input commands

        // Commands: Secure: Must write the key to enable commands like: - inapp unlock
        private static string xCommand_SecurePrefix = "mx";

        // Commands: Not secure: Minigames only

        private static string xCommand_NotSecure_Credits1 = "mg";
        private static string xCommand_NotSecure_Credits2 = "norrono";
        private static string xCommand_NotSecure_Credits3 = "mixogames";
        private static string xCommand_NotSecure_Credits4 = "credits";

        private static string xCommand_NotSecure_NoTime = "0time";
        private static string xCommand_NotSecure_MiniOnly = "mini1";

        private static string xCommand_NotSecure_3aCoins = "g3coins";
        private static string xCommand_NotSecure_3bCoins = "t3coins";
        private static string xCommand_NotSecure_5Coins = "v5coins";
        private static string xCommand_NotSecure_7Coins = "s7coins";
        private static string xCommand_NotSecure_10Coins = "x10coins";
        private static string xCommand_NotSecure_50Coins = "xg50coins";

        private static string xCommand_NotSecure_FastAnimation = "2fast";

        private static string xCommand_NotSecure_ResetTriviaQuestions = "1trivia";

        private static string xCommand_NextQuestion = "qu";
        private static string xCommand_NextMiniQuestion1 = "mi";
        private static string xCommand_NextMiniQuestion2 = "mini";
        private static string xCommand_NextMiniQuestion_WinPrize = "mix";
        private static string xCommand_NextMiniQuestion_Disc1 = "di";
        private static string xCommand_NextMiniQuestion_Disc2 = "disc";
        private static string xCommand_NextMiniQuestion_Hidden1 = "hi";
        private static string xCommand_NextMiniQuestion_Hidden2 = "hidden";
        private static string xCommand_NextMiniQuestion_Number1 = "nu";
        private static string xCommand_NextMiniQuestion_Number2 = "number";
        private static string xCommand_NextMiniQuestion_Sudo1 = "su";
        private static string xCommand_NextMiniQuestion_Sudo2 = "sudo";
        private static string xCommand_NextMiniQuestion_ColorCode1 = "co";
        private static string xCommand_NextMiniQuestion_ColorCode2 = "code";
        private static string xCommand_NextMiniQuestion_Card1 = "me";
        private static string xCommand_NextMiniQuestion_Card2 = "memory";
        private static string xCommand_NextMiniQuestion_Card3 = "card";

        // -

        private static string xCommand_Coins = "xcoin971k";
        private static string xCommand_Pay = "xpay971k";

        private static string xCommand_Debug = "debug";

        // Minigame questions only
        private static string xCommand_MiniQuestionOnly1 = "mion";
        private static string xCommand_MiniQuestionOnly2 = "minionly";

        // Removes the minigame question
        private static string xCommand_MiniQuestionOff1 = "mioff";
        private static string xCommand_MiniQuestionOff2 = "minioff";

        private static string xCommand_Timing1 = "ti";
        private static string xCommand_Timing2 = "time";

        private static string xCommand_Autoplayer = "auto";

        private static string xCommand_Reset = "xreset971k";

        private static string xCommand_Score = "xscore971k";

        private static string xCommand_Rating = "rate";

        private static string xCommand_GameOver1 = "gameover";
        private static string xCommand_GameOver2 = "go";

        private static char[] xInputSplits = new char[] { ',', ' ' };

        // VARIABLES

        public int FreeCoinsMax = 5;

        public int FreeCoinsForFBLogin = 5;
        public double[] TimesToNextFreeCoin = new double[0];
        public double xTimeTonNextFreeCoinDivider = 1d;

        public float AchivementSuperfastly_3_Time = 5f; // tick counter

        /// <summary>
        /// This HP counter of the Scenes. The HP decreases until HP is 0.
        /// </summary>
        public float LevelPauseCounterMax = 4;

        public float LevelPauseCounterForRealTimed = 3.1f; // Temporary values. LevelPauseCounterMax will be corrected later for RealTimed.

        public float LevelPauseCounterDecreasedByQuestion = 0.25f;

        public float QuestionRealTimeLeftMin = 5;

        // Methodes

        #region debug input stuff: Update

        private void Update()
        {
            String input = DebugInputField.LastText;

            if (String.IsNullOrEmpty(input))
            {
                return;
            }

            // Processes the debug commands
            input = this.ProcessDebugInput(input);

            if (String.IsNullOrEmpty(input))
            {
                // Fully done with processing the shared input, cleans it.
                DebugInputField.LastText = null;
            }
            else
            {
                // Should be processed somewhere else too. Resets.
                DebugInputField.LastText = DebugInputField.LastText_PrintPrefix_OK + input;
            }
        }

        /// <summary>
        /// Lower characters only
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public String ProcessDebugInput(String input)
        {
            if (String.IsNullOrEmpty(input))
            {
                // Null or empty input also yields null, which Update treats as consumed.
                return null;
            }

            // Lowercasing lets comparisons against the lowercase command strings above ignore
            // case; returning null tells Update the input is fully consumed, so the shared text is
            // cleared.
            input = input.ToLower();

            return null;
        }

        #endregion
    }
}
