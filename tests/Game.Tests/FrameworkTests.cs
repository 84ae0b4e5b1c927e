/*
 * Drives the framework through the base's Start, Run and Host: globals loading, saved prefs,
 * coins, purchases, language and screen buttons, the session scene and its menu, clicks, debug
 * input, the entity container and the followers. Scene and User are looked up afresh on each read,
 * so after a second Start they reach the restarted program. A second Start keeps the saved
 * PlayerPrefs, and that is how the persistence checks read their values back. The container and
 * follower checks build their own objects in the empty scene.
 */
using System;
using System.Linq;
using Example;
using Selrerex;
using Union.Common;
using Union.Menu.Proto;
using Union.Session;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The studio framework (src/Union, src/Selrerex) through the example's game scene, and the
    /// entity registry and followers of src/Union/Common.
    /// </summary>
    public class FrameworkTests : GameTest
    {
        /// <summary>
        /// Found by tag on every read, never cached, so a restart yields the new scene's component.
        /// </summary>
        static TbGameScene Scene
        {
            get { return GameObject.FindGameObjectWithTag(TbGlobals.GameSceneTag).GetComponent<TbGameScene>(); }
        }

        /// <summary>
        /// Read through TbGlobals.Prefs each time, so it follows whichever user is current.
        /// </summary>
        static TbPersistenceUserPrefs User
        {
            get { return TbGlobals.Prefs.CurrentUser; }
        }

        static GameObject Child(string name, Transform parent)
        {
            var child = new GameObject(name);
            // Passing false keeps the new object's local transform as it is instead of its world
            // position.
            child.transform.SetParent(parent, false);
            return child;
        }

        // Issue 3, job 1: the service finds and loads Globals before its Awake, once.
        [Fact]
        public void GlobalsAreFoundBeforeTheirAwakeLoadOnceAndAnswerDebugFromTheScene()
        {
            // Both objects start inactive, so their components do not Awake until SetActive(true);
            // the service wakes first while Globals is still inactive.
            Start("empty");
            var globals = new GameObject("Globals");
            globals.SetActive(false);
            globals.AddComponent<TbGlobals>();
            globals.AddComponent<TbPlatformGlobals>();
            globals.AddComponent<TbPersistenceGlobals>();
            var service = new GameObject("Service");
            service.SetActive(false);
            service.AddComponent<ALVAVOService>();
            // One child per Platforms value, each naming its own platform, so a platform object
            // exists on whatever system runs this; the Linux check below relies on that.
            foreach (Globals.Platforms platform in Enum.GetValues(typeof(Globals.Platforms)))
                Child(platform.ToString(), service.transform).AddComponent<ALVAVOServicePlatform>().Platforms = new[] { platform };

            service.SetActive(true); // its Awake initializes the service: Globals.Current.LoadComponent()
            Assert.True(User.IsUnlimitedCoins); // the prefs are loaded (OnRefreshingAsCurrentUser)
            Assert.NotNull(TbGlobals.PlatformGlobals);
            Assert.Equal(OperatingSystem.IsLinux(), ALVAVOService.CurrentPlatform.Name == "Linux");
            // Clearing the flag and loading again: if the prefs were reloaded the flag would come
            // back true, so staying false shows the second load did nothing.
            User.IsUnlimitedCoins = false;
            globals.SetActive(true);
            Globals.Current.LoadComponent();
            Assert.False(User.IsUnlimitedCoins); // not loaded again

            Start("game");
            Scene.xIsConsolLogOnActions = false;
            Assert.False(TbGlobals.Current.OnCheckingDebug());
            // OnCheckingDebug follows the scene's flag in both directions.
            Scene.xIsConsolLogOnActions = true;
            Assert.True(TbGlobals.Current.OnCheckingDebug());
        }

        // Issue 3, job 2.
        [Fact]
        public void PrefsAreSavedUnderTheirKeysAndLoadAfterARestart()
        {
            Start("game");
            User.PaidCoinsNumber = 7;
            User.LastPlayedLevelIndex = 1;
            TbPersistenceGlobals.CurrentUserLevelPrefs.HighestScore = 900;
            // Marking the prefs dirty and running one frame writes them; the key is then read
            // straight from PlayerPrefs.
            TbGlobals.Prefs.SetDirty();
            Host.Frame();
            Assert.Equal(7, PlayerPrefs.GetInt("Prefs.User0.PaidCoinsNumber", 0));

            // The restart reloads from PlayerPrefs; last played index 1 selects the source named
            // Level2.
            Start("game");
            Assert.Equal(7, TbPersistenceGlobals.CurrentUserPrefs.PaidCoinsNumber);
            Assert.Equal("Level2", TbPersistenceGlobals.CurrentLevelSource.name);
            Assert.Equal(900, TbPersistenceGlobals.CurrentUserLevelPrefs.HighestScore);
        }

        // Issue 3, job 3.
        [Fact]
        public void CoinsAreSpentFreeFirstAndEarnedByTimeAndNewAchievements()
        {
            Start("game");
            var user = User;
            user.IsUnlimitedCoins = false;
            user.FreeCoinsNumber = 2;
            user.PaidCoinsNumber = 5;
            // With 2 free and 5 paid, spending 4 takes the 2 free first and then 2 paid, leaving
            // (0, 3).
            Assert.True(user.UseCoins(4, true));
            Assert.Equal((0, 3), (user.FreeCoinsNumber, user.PaidCoinsNumber));
            // Only 3 coins remain, so asking for 4 fails and both counts stay unchanged.
            Assert.False(user.UseCoins(4, false));
            Assert.Equal((0, 3), (user.FreeCoinsNumber, user.PaidCoinsNumber));

            TbGlobals.Current.TimesToNextFreeCoin = new double[] { 300, 600 };
            // The last coin is set 100 s ago against the first wait of 300, leaving about 200 s;
            // Ceiling turns the current time into the whole seconds the field holds, and the
            // ranges allow a second either way.
            user.LastFreeCoinDateTime = (int)Math.Ceiling(Toolkit.CurrentDateTime) - 100;
            user.LastFreeCoinIndexInList = 0;
            Assert.InRange(user.TimeToNextFreeCoin, 199, 201);
            // Granting the coin adds one free coin and moves to the list's next wait, so the full
            // 600 s is left.
            user.IsFreeCoin = true;
            Assert.Equal(1, user.FreeCoinsNumber);
            Assert.InRange(user.TimeToNextFreeCoin, 599, 601);

            user.AchivementsMask = (int)(TbPersistenceUserPrefs.Achivements.PlayedConsecutivelyDays_3 | TbPersistenceUserPrefs.Achivements.GotLives_9);
            // Two new achievement flags earn 2 coins; asking again earns none, since they are
            // already counted, and 1 + 2 gives 3 free coins.
            Assert.Equal(2, user.EarnFreeCoinsForNewAchievements());
            Assert.Equal(0, user.EarnFreeCoinsForNewAchievements());
            Assert.Equal(3, user.FreeCoinsNumber);
        }

        // Issue 3, job 4: only the test completes a purchase.
        [Fact]
        public void PurchasedProductsAreFulfilledAndSaved()
        {
            Start("game");
            // Cleared first so that the unlimited purchase visibly turns the flag on.
            User.IsUnlimitedCoins = false;
            Assert.True(TbGlobals.PersistenceGlobals.CompletePurchase("Coins10"));
            Assert.Equal(10, User.PaidCoinsNumber);
            Assert.True(TbGlobals.PersistenceGlobals.CompletePurchase("UnlimitedCoins"));
            Assert.True(User.IsUnlimitedCoins);
            Assert.False(TbGlobals.PersistenceGlobals.CompletePurchase("Unknown"));

            // After a restart the 10 bought coins are still there, so the purchase was saved.
            Start("game");
            Assert.Equal(10, User.PaidCoinsNumber);
        }

        // Issue 3, job 5.
        [Fact]
        public void LanguageButtonsCycleTheCodesAndScreenButtonsSwitchTheMode()
        {
            Start("game");
            Assert.Equal("en", TbGlobals.PersistenceGlobals.LanguageCode);
            Host.Run("press LanguageNext");
            Assert.Equal("fr", TbGlobals.PersistenceGlobals.LanguageCode);
            // From fr, two steps back pass en and reach de, the code before en in the cycle.
            Host.Run("press LanguagePrevious");
            Host.Run("press LanguagePrevious");
            Assert.Equal("de", User.LanguageCode);

            Assert.True(PersistenceGlobals.IsFullscreen);
            // Leaving full screen stores 0, turns the window mode off and swaps this button for
            // WindowedButton.
            Host.Run("press FullScreenButton");
            Assert.Equal(0, TbGlobals.PersistenceGlobals.IsFullscreenSet);
            Assert.False(Screen.fullScreen);
            Assert.True(GameObject.Find("WindowedButton") != null && GameObject.Find("FullScreenButton") == null);

            Start("game");
            Assert.False(Screen.fullScreen);
            Assert.Equal("de", TbGlobals.PersistenceGlobals.LanguageCode);
        }

        // Issue 3, job 6: the scene plays a copy of its source session.
        [Fact]
        public void TheSceneStartsItsSessionsAndFollowsItsMenu()
        {
            Start("game");
            var scene = Scene;
            Assert.Equal(SessionScene.Actions.Iddle, scene.CurrentAction);
            Assert.True(scene.Fader.IsFadedOut);
            Assert.Equal(60, Application.targetFrameRate); // battery saving started and paused
            // The scene's sessions in child order: the first stays Inactive and the second is
            // Running.
            Assert.Equal(new[] { Union.Session.Session.States.Inactive, Union.Session.Session.States.Running }, scene.GetComponentsInChildren<Session>().Select(s => s.State));

            // Opening another menu disables the game menu; going back enables it and starts play
            // again.
            Host.Run("menu RulesMenu");
            Assert.False(scene.Menu.IsEnabled);
            Assert.True(GameObject.Find("RulesMenu") != null);
            Host.Run("menu GameMenu");
            Assert.True(scene.Menu.IsEnabled);
            Assert.True(scene.Fader.IsFadedOut); // faded in when enabled, then out when started again
            Assert.Equal(SessionScene.Actions.Iddle, scene.CurrentAction);
        }

        // Issue 3, job 7.
        [Fact]
        public void AClickOnTheBoxReachesTheSceneAndLevelButtonsShowTheLevel()
        {
            Start("game");
            // Subscribed before the click, so the scene's log line for it is captured.
            var log = Logged(); // the scene logs its actions: "G&Q: ClickJustHappened"
            Host.Click(new Vector2(960, 540));
            Assert.Contains(log, line => line.StartsWith("G&Q: ClickJustHappened"));

            Host.Run("press LevelUp");
            Host.Run("press LevelUp");
            // Two steps up from level 1 give 3; three steps down then stop at 1 rather than going
            // to 0.
            Assert.Equal("Level:3", Scene.Menu.GetComponent<TbGameMenu>().RestartText.Text);
            for (int i = 0; i < 3; i++)
                Host.Run("press LevelDown");
            Assert.Equal("Level:1", Scene.Menu.GetComponent<TbGameMenu>().RestartText.Text);
        }

        // Keys missing from PlayerPrefs: most loads keep the value, some name a fixed default.
        [Fact]
        public void MissingKeysLoadTheDefaultsTheirLoadsName()
        {
            Start("game");
            User.LastFreeCoinDateTime = 5;
            User.IsFamilyMode = true;
            User.PaidCoinsNumber = 4;
            // Loading under the prefix resets LastFreeCoinDateTime to -1 and IsFamilyMode to
            // false, while PaidCoinsNumber keeps the 4 set in memory.
            TbGlobals.Prefs.OnPrefsIsLoading("Prefs.");
            Assert.Equal((-1, false, 4), (User.LastFreeCoinDateTime, User.IsFamilyMode, User.PaidCoinsNumber));
        }

        // Issue 3, job 8.
        [Fact]
        public void DebugInputIsProcessedAndCleared()
        {
            Start("game");
            Host.Run("debug 2FAST, mini1");
            // The field's text is cleared once the command has been handled.
            Assert.Null(DebugInputField.LastText);
        }

        // Issue 2: entity registry.
        [Fact]
        public void AContainerRegistersNamesRemovesDeletesAndFiltersItsEntities()
        {
            Start("empty");
            var board = new GameObject("Board");
            // Kept inactive while the three gems are added, so the container registers all of them
            // on activation; EveryUpdate makes it process entities each frame.
            board.SetActive(false);
            var container = board.AddComponent<EntityContainer>();
            container.EntityProcessing = EntityContainer.EntityProcessings.EveryUpdate;
            var gems = new EntityCore[3];
            for (int i = 0; i < 3; i++)
            {
                gems[i] = Child("Gem", board.transform).AddComponent<EntityCore>();
                gems[i].Type = EntityCore.Types.ChipSimple;
                gems[i].Kind = i == 1 ? "blue" : "red";
            }
            board.SetActive(true);

            // Container IDs follow child order; unique IDs all differ.
            Assert.Equal(new[] { 0, 1, 2 }, gems.Select(gem => gem.ContainerID));
            Assert.Equal(3, gems.Select(gem => gem.UniqueID).Distinct().Count());
            Assert.Equal("Gem.Game.ChipSimple.red {Board-0} (" + gems[0].UniqueID + ")", gems[0].name);

            // Removing gem 0 frees container slot 0, which gem 2 takes and shows in its name; gem
            // 0's name loses the container part, and only gem 2 still counts as red.
            gems[0].RemoveIt();
            Assert.Equal("Gem.Game.ChipSimple.red {Board-0} (" + gems[2].UniqueID + ")", gems[2].name);
            Assert.Equal("Gem.Game.ChipSimple.red (" + gems[0].UniqueID + ")", gems[0].name);
            Assert.Equal(new EntityCore[] { gems[2] }, container.Filter.By("red").Results);

            gems[1].Action = EntityCore.Actions.Deleting;
            // One frame processes the Deleting action and destroys gem 1, so Unity's null
            // comparison holds.
            Host.Frame();
            Assert.True(gems[1] == null);
            Assert.Equal(new EntityCore[] { gems[2] }, container.Filter.Results);
        }

        // Issue 2: followers.
        [Fact]
        public void FollowersApproachTheirTargetsAndTheOvershootSettles()
        {
            Start("empty");
            var value = new FollowerValue { Friction = 3f };
            value.ResetValue(0f);
            value.SetValue(10f);
            var angle = new FollowerAngle { Friction = 3f };
            angle.ResetAngle(350f);
            angle.SetAngle(10f);
            var overshoot = new FollowerValueByOvershoot { OvershootBase = 2f, OvershootRatio = 0.5f, TimeReference = 2f, TimeMin = 1f };
            // For limits 0 to 10 the half span is 5, so each side widens by 2 + 0.5 × 5 = 4.5.
            overshoot.SetLimitsOvershooted(0f, 10f, 1f);
            Assert.Equal(new[] { -4.5f, 14.5f }, new[] { overshoot.LimitMin, overshoot.LimitMax }); // widened by 2 + 0.5 * half the span
            // With no limits set, NextValue keeps whatever is assigned.
            Assert.Equal(5f, new FollowerValueByOvershoot { NextValue = 5f }.NextValue); // no limits set
            overshoot.ResetValue(0f);
            overshoot.SetValue(10f);

            Host.Frame();
            // After one frame with friction 3, the value covers about 1 of its 10 and the angle
            // turns about 2 degrees of its 20.
            value.UpdateValue();
            angle.UpdateAngle();
            Assert.InRange(value.CurrentValue, 0.5f, 1.5f);
            Assert.InRange(angle.CurrentAngle, 351f, 353f); // up through 0, not down
            float highest = 0f;
            // 300 frames let all three settle: the overshoot follower rises past 11 before coming
            // back to exactly 10 and stopping.
            for (int i = 0; i < 300; i++)
            {
                Host.Frame();
                value.UpdateValue();
                angle.UpdateAngle();
                overshoot.UpdateValue();
                highest = Mathf.Max(highest, overshoot.CurrentValue);
            }
            Assert.Equal(10f, value.CurrentValue);
            Assert.Equal(10f, angle.CurrentAngle);
            Assert.True(highest > 11f);
            Assert.Equal(10f, overshoot.CurrentValue);
            Assert.False(overshoot.IsFollowing);
        }
    }
}
