using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Example;
using TMPro;
using Union.Common;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The service and UI helpers (issue 10) through the example's game scene and its typed commands:
    /// platforms and their filters, the cursor, the expiry check, the tester log and its e-mail,
    /// benefit measuring, the helpers, the store, profiles, the question with exit, the UI autoplayer
    /// and the scene helpers.
    /// </summary>
    public class ServiceTests : GameTest
    {
        static ALVAVOService Service
        {
            get { return ALVAVOService.Instance; }
        }

        /// <summary>The scene object (active or not) of that name.</summary>
        static GameObject Named(string name)
        {
            return UnityEngine.Object.FindObjectsOfType<Transform>(true).First(t => t.name == name).gameObject;
        }

        /// <summary>What the console shows while the action runs.</summary>
        static string Printed(Action action)
        {
            var old = Console.Out;
            var text = new StringWriter();
            Console.SetOut(text);
            try { action(); } finally { Console.SetOut(old); }
            return text.ToString();
        }

        /// <summary>Level 1 with its goal (reds, blues) and moves; the board painted for `drag 2 1 2 0`, which removes six reds.</summary>
        static void PlayLevel1(int reds, int blues)
        {
            var goal = LevelAssistant.main.GetDesign(1).Load().goals[0];
            goal["Red"].Int = reds;
            goal["Blue"].Int = blues;
            Run("level 1");
            Paint(TwoLines);
            Run("drag 2 1 2 0");
            Assert.True(Session.IsFinished);
        }

        public override void Dispose()
        {
            ServiceScene.Partner = ALVAVOService.Partners.CalreRen;
            ServiceScene.Tester = false;
            ServiceScene.LevelStart = -1;
            ServiceScene.Expiry = null;
            Environment.SetEnvironmentVariable("SIMPLE_EMAIL_SMTP", null);
            base.Dispose();
        }

        // Job 1: the first platform whose partners or platforms match is chosen (none: the
        // service's exception); the canvas scaler takes its UI height; every flag is answered.
        [Fact]
        public void PlatformIsTheFirstMatchByPartnerOrPlatformElseTheServiceThrows()
        {
            Start("game");
            AssertPlatform(Globals.Platform.ToString(), 1200);
            Run("partner WildTangent"); // the portal's second partner
            AssertPlatform("iWin", 720);
            Run("partner AppStore_IAP"); // its partner matches, its platform (Mac) need not
            AssertPlatform("AppStore", 1080);

            UnityEngine.Object.Destroy(Service.gameObject);
            Host.Frame();
            var log = Logged();
            var other = new GameObject("Console").AddComponent<ALVAVOServicePlatform>();
            other.Partners = new[] { ALVAVOService.Partners.BFG };
            other.Platforms = Enum.GetValues(typeof(Globals.Platforms)).Cast<Globals.Platforms>().Where(p => p != Globals.Platform).ToArray();
            other.gameObject.AddComponent<HalloService>();
            Assert.Contains("UnityException: No platform selected! ", log);
        }

        static void AssertPlatform(string name, int height)
        {
            var platform = ALVAVOService.CurrentPlatform;
            Assert.Equal(name, platform.Name);
            Assert.Equal(new Vector2(1920f / 1080f * height, height), Service.UICanvasScaler.referenceResolution);
            foreach (ALVAVOService.PlatformFilters flag in Enum.GetValues(typeof(ALVAVOService.PlatformFilters)))
            {
                object value = typeof(ALVAVOServicePlatform).GetField(flag.ToString()).GetValue(platform);
                Assert.Equal(value is bool on ? (on ? 1 : 0) : (int) value, Service.GetPlatformFilter(flag));
            }
        }

        // Job 2: filtered objects are shown or hidden, buttons locked or unlocked, by a flag or its range.
        [Fact]
        public void PlatformFiltersShowHideLockAndUnlockByTheirFlagOrItsRange()
        {
            string[] names = { "StoreButton", "ProfilesButton", "ExitButton", "NoAdsBadge", "HDBadge" };
            Start("game"); // all on, no adverts, 1200 high
            Assert.All(names, name => Assert.True(Named(name).activeSelf));
            Assert.True(Named("RateButton").GetComponent<Button>().interactable);
            Run("partner iWin"); // coin store, profiles, exit and rating off; adverts on; 720 high
            Assert.All(names, name => Assert.False(Named(name).activeSelf));
            Assert.False(Named("RateButton").GetComponent<Button>().interactable);
            Run("partner AppStore_IAP"); // coin store and rating on; 1080 high (HDBadge from 1000)
            Assert.Equal(new[] { true, false, false, true, true }, names.Select(name => Named(name).activeSelf));
            Assert.True(Named("RateButton").GetComponent<Button>().interactable);
        }

        // Job 3: on a desktop the cursor sprite follows the mouse in world space, the system cursor hidden.
        [Fact]
        public void CustomCursorFollowsTheMouseInWorldSpaceWhileTheSystemCursorIsHidden()
        {
            Start("game");
            var cursor = Service.CustomCursor;
            Assert.False(cursor.activeSelf); // its first half second
            Assert.True(Cursor.visible);
            Run("click 480 270");
            Host.Wait(0.5f);
            Assert.True(cursor.activeSelf);
            Assert.False(Cursor.visible);
            Assert.True(Camera.main.ScreenToWorldPoint(new Vector3(480f, 270f, 0.5f)) == cursor.transform.position);
            Assert.Equal(Camera.main.orthographicSize / Service.CustomCursorCameraSize, cursor.transform.localScale.x, 4);
        }

        // Job 4: with the expiry date passed (kept over a restart), a playing session is quit after
        // 20 s of play and the address is opened; with a date to come nothing happens.
        [Fact]
        public void PastExpiryDateQuitsThePlayingSessionAfter20SecondsAndOpensTheAddress()
        {
            Start("game");
            Service.RandomSelected = true;
            Service.RandomRates = new[] { DateTime.Now.Year + 1, 1, 1 };
            Run("level 1");
            Assert.DoesNotContain("OpenURL", Printed(() => Host.Wait(21f)));
            Assert.True(Session.isPlaying);

            Run("expire");
            Run("restart"); // the date stays with the build
            Run("level 1");
            Assert.DoesNotContain("OpenURL", Printed(() => Host.Wait(18f)));
            Assert.True(Session.isPlaying);
            Assert.Contains("OpenURL: https://game.example/", Printed(() => Host.Wait(3f)));
            Assert.False(Session.isPlaying);
            Assert.True(Session.IsFinished);
        }

        // Job 5: the tester log file gets the system info, errors and session lines; the login
        // panel shows while no listed code is stored (the scene lists none) and answers a wrong code "Invalid code!".
        [Fact]
        public void TesterLogHoldsSystemInfoErrorsAndSessionLinesAndTheLoginRefusesAWrongCode()
        {
            Environment.SetEnvironmentVariable("SIMPLE_EMAIL_SMTP", null);
            Start("game");
            Run("tester on");
            var login = Service.xTesterLogin;
            Assert.False(login.activeSelf);
            Host.Wait(4.5f);
            Assert.True(login.activeSelf);
            Run("login 1234"); // the scene holds no code: nothing is stored, and the panel comes back
            Assert.False(login.activeSelf);
            Host.Wait(4.5f);
            Assert.True(login.activeSelf);
            Service.xTesterCodes = new[] { "4321" };
            Run("login 1234");
            Assert.Equal("Invalid code!", login.GetComponentInChildren<TMP_InputField>().text);
            Assert.True(login.activeSelf);
            Assert.False(PlayerPrefs.HasKey(Service.xTesterPrefsID));
            Run("level 1");
            Debug.LogError("Boom");
            Host.Wait(0.5f);

            string log = File.ReadAllText(Directory.GetFiles(prefsDir).Single(f => f.EndsWith(".log")));
            Assert.Contains("System info:" + Environment.NewLine + " - Os Version: " + SystemInfo.operatingSystem, log);
            Assert.Contains("Invalid code entered: 1234", log);
            Assert.Contains("Benefit at start the level:1, benefit: 0, moves:20", log);
            Assert.Contains(", session level: 1, rule: HalloMatchThreeSwapRule", log);
            Assert.Contains("LogType:Error" + Environment.NewLine + "Condition:Boom", log);
            Assert.Contains("Bug report email not sent", log); // an error sends the log, and no server is set
        }

        // Job 6: the log goes gzipped (.log.zip) through SimpleEmailSender to a local server, with the
        // subject the code builds; with no server there, the callback logs the failure.
        [Fact]
        public void SendLogMailsTheGzippedLogToTheLocalServerElseTheFailureIsLogged()
        {
            var server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            string mail = null;
            var thread = new Thread(() => mail = ReceiveMail(server));
            thread.Start();
            Environment.SetEnvironmentVariable("SIMPLE_EMAIL_SMTP", "127.0.0.1:" + ((IPEndPoint) server.LocalEndpoint).Port);
            Start("game");
            Run("tester on");
            Run("press SendLog");
            Assert.True(thread.Join(10000));
            server.Stop();

            Assert.Equal("LOG " + Application.productName + " v" + Application.version + " ses:" + ALVAVOService.xTesterCurrentSessionID,
                Regex.Match(mail, "Subject: (.*)\r\n").Groups[1].Value);
            var attachment = Regex.Match(mail, "name=(testlog\\S*\\.log\\.zip)\r\n(?:.+\r\n)*\r\n([^-]*)");
            string file = Path.Combine(prefsDir, attachment.Groups[1].Value);
            Assert.True(File.Exists(file));
            string sent = new StreamReader(new GZipStream(new MemoryStream(Convert.FromBase64String(attachment.Groups[2].Value)), CompressionMode.Decompress)).ReadToEnd();
            Assert.Contains("System info:", sent);
            Assert.StartsWith(sent, File.ReadAllText(file.Substring(0, file.Length - 4)));
            Assert.False(DebugPanel.main.sendLogButton.interactable);
            Assert.True(DebugPanel.main.locked); // the lock button was pressed
            Host.Wait(0.5f);
            Assert.Contains("Bug report email successfully sent.", File.ReadAllText(file.Substring(0, file.Length - 4)));

            Run("tester on"); // a new program: a new session and log; the server is gone
            Run("press SendLog");
            Host.Wait(0.5f);
            Assert.Contains(Directory.GetFiles(prefsDir, "*.log").Select(File.ReadAllText), log => log.Contains("Bug report email not sent: System.Net.Mail.SmtpException"));
        }

        /// <summary>A minimal SMTP server for one message: its DATA (headers and body).</summary>
        static string ReceiveMail(TcpListener server)
        {
            using (var client = server.AcceptTcpClient())
            using (var stream = client.GetStream())
            {
                var reader = new StreamReader(stream, Encoding.ASCII);
                var writer = new StreamWriter(stream, Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" };
                var data = new StringBuilder();
                writer.WriteLine("220 localhost");
                for (string line; (line = reader.ReadLine()) != null;)
                {
                    if (line.StartsWith("QUIT"))
                    {
                        writer.WriteLine("221 bye");
                        break;
                    }
                    if (line.StartsWith("DATA"))
                    {
                        writer.WriteLine("354 go on");
                        for (string text; (text = reader.ReadLine()) != ".";)
                            data.Append(text).Append("\r\n");
                    }
                    writer.WriteLine("250 ok");
                }
                return data.ToString();
            }
        }

        // Job 7: the start moves follow Benefit; Benefit moves on reaching the target and winning,
        // and on losing, as the code computes; xLevelStart marks the levels up to it played, and the next one is current.
        [Fact]
        public void BenefitSetsTheStartMovesAndMovesOnWinAndLossAndXLevelStartMarksLevelsPlayed()
        {
            Start("game");
            Run("benefit 75");
            Run("level 2"); // moves 15, range 10..20
            Assert.Equal(13, Session.GetMovesCount());
            Run("benefit 0");
            Run("level 2");
            Assert.Equal(20, Session.GetMovesCount());

            var design = LevelAssistant.main.GetDesign(1);
            design.movesCount = design.movesCountAtStart = design.movesCountMin = 1;
            design.movesCountMax = 2;
            Run("benefit 50");
            PlayLevel1(6, 0); // won with its one move: 100, less 5, is 35% of the new benefit
            Assert.True(Session.isWin);
            Assert.Equal((95 * 35 + 50 * 65) / 100, Service.Benefit);
            Assert.Equal(1, design.movesCountAtStart);
            Run("benefit 50");
            PlayLevel1(12, 12); // lost: 50 - 5; its move and 0.5 per chip left (6 reds, 12 blues) are past the range: 0
            Assert.False(Session.isWin);
            Assert.Equal(45 * 65 / 100, Service.Benefit);

            Run("tester on 5");
            Assert.True(CurrentUser.main.GetLevelStatistic(5).bestScore >= 1);
            Assert.True(CurrentUser.main.GetLevelStatistic(5).levelDialogIsPlayed && CurrentUser.main.GetLevelStatistic(5).mapDialogIsPlayed);
            Assert.Equal(0, CurrentUser.main.GetLevelStatistic(6).bestScore);
            Assert.False(CurrentUser.main.GetLevelStatistic(6).mapDialogIsPlayed);
            Assert.Equal(6, CurrentUser.main.level); // Play starts it
            Assert.Equal(6, LevelDesign.selected.number); // the map opens on it
            Assert.Contains("mapDialogIsPlayed=\"true\"", PlayerPrefs.GetString(UserUtils.userSaveKey));
        }

        // Job 8: random picks cover every element; counted texts pick the singular or plural part;
        // language tags resolve in the language chosen; the tip follows the level.
        [Fact]
        public void RandomPicksCoverEveryElementCountedTextsAndLanguageTagsResolveAndTheTipFollowsTheLevel()
        {
            Start("game");
            var picks = new HashSet<string>();
            for (int i = 0; i < 300; i++)
            {
                picks.Add(ALVAVOService.RandomRange(new[] { "a", "b", "c" }));
                picks.Add(ALVAVOService.RandomRange(new List<string> { "d", "e" }));
            }
            Assert.Equal(5, picks.Count);
            Assert.Equal("no apples", ALVAVOService.FormatTextByCounter("{N:0}no{/}{n>0}{n}{/} {n:1}apple{/}{n>1}apples{/}{n:0}apples{/}", "n", 0));
            Assert.Equal("1 apple", ALVAVOService.FormatTextByCounter("{N:0}no{/}{n>0}{n}{/} {n:1}apple{/}{n>1}apples{/}{n:0}apples{/}", "n", 1));
            Assert.Equal("3 apples", ALVAVOService.FormatTextByCounter("{N:0}no{/}{n>0}{n}{/} {n:1}apple{/}{n>1}apples{/}{n:0}apples{/}", "n", 3));
            Run("press StoreButton");
            Assert.Equal(new[] { "Coins", "Daily gift" }, Texts<FilteredStoreGroup>(g => g.title));
            Assert.Equal(new[] { "10 coins", "50 coins", "120 coins", "1 coin" }, Texts<FilteredStoreItem>(i => i.title));

            Run("press LanguageNext"); // fr
            Assert.Equal("Pièces", ALVAVOService.GetFormatedLanguage("Coins"));
            Assert.Equal("", ALVAVOService.GetFormatedLanguage(null));
            Run("press Back");
            Run("press StoreButton");
            Assert.Equal(new[] { "Pièces", "Daily gift" }, Texts<FilteredStoreGroup>(g => g.title));
            Assert.Equal("1 pièce", Texts<FilteredStoreItem>(i => i.title).Last());
            Run("level 1");
            Assert.Equal("Glissez une pièce sur sa voisine pour les échanger.", Named("Tip").GetComponent<TextMeshProUGUI>().text);
            Run("level 2"); // no tip of its own: a random one
            Assert.Contains(Named("Tip").GetComponent<TextMeshProUGUI>().text, new[] { "Alignez trois pièces d'une couleur.", "Les coups sont comptés : anticipez." });
        }

        static string[] Texts<T>(Func<T, Text> text) where T : Component
        {
            return UnityEngine.Object.FindObjectsOfType<T>(false).Select(c => text(c).text).ToArray();
        }

        /// <summary>The views a store shows, in order.</summary>
        static string[] Shown(string store)
        {
            return Named(store).transform.Cast<Transform>().Select(t => t.name).ToArray();
        }

        // Job 9: groups and items by their filters and the platform flags; in a session only the
        // items of the boosters its level offers; a purchase is never paid.
        [Fact]
        public void StoreShowsItemsByFiltersAndFlagsInASessionTheBoostersOnesAndNeverPays()
        {
            Start("game");
            Run("press StoreButton");
            Assert.Equal(new[] { "Group coins", "Item coins_10", "Item coins_50", "Item coins_120", "Group freegift", "Item freegift_1" }, Shown("Shelf"));
            Assert.Equal(new[] { "", "+25%", "+50%", "" }, Texts<FilteredStoreItem>(i => i.bonus)); // per cost against the cheapest
            Run("buy coins_50");
            Assert.False(BerryStore.main.available);
            Assert.Equal(0, CurrentUser.main[ItemID.coin]);

            Run("level 1");
            Assert.Equal(new[] { "Group coins", "Item coins_10", "Item coins_50" }, Shown("BoosterShelf"));
            Run("level 2"); // offers the coin booster
            Assert.Equal(new[] { "Group coins", "Item coins_10", "Group freegift", "Item freegift_1" }, Shown("BoosterShelf"));

            Run("press Quit");
            Run("partner AppStore_IAP"); // coin store, no free coins
            Run("press StoreButton");
            Assert.Equal(new[] { "Group coins", "Item coins_10", "Item coins_50", "Item coins_120" }, Shown("Shelf"));
        }

        static string[] Listed()
        {
            return UnityEngine.Object.FindObjectOfType<ProfilePage>().Buttons.Where(b => b.Checkbox.gameObject.activeSelf)
                .Select(b => (b.Checkbox.isOn ? "*" : "") + b.NameText.text).ToArray();
        }

        // Job 10: profiles are written, listed by name, selected and removed under their
        // PlayerPrefs keys, each keeping its own progress.
        [Fact]
        public void ProfilesAreWrittenListedSelectedAndRemovedEachWithItsOwnProgress()
        {
            Start("game");
            PlayLevel1(6, 0);
            Run("press Quit");
            Run("press ProfilesButton");
            Assert.Equal(new[] { "*Player 1" }, Listed());
            Run("profile add Anna");
            Assert.Equal(new[] { "Player 1", "*Anna" }, Listed());
            Assert.Equal(1, PlayerPrefs.GetInt(UserUtils.lastUserIndexKey, -1));
            Assert.Equal("Anna", PlayerPrefs.GetString("currentUserName2"));
            Assert.Equal(1, CurrentUser.main.level);
            Assert.Null(CurrentUser.main.GetLevelStatistic(1));

            Run("profile select 1");
            Assert.Equal(new[] { "*Player 1", "Anna" }, Listed());
            Assert.Equal(2, CurrentUser.main.level);
            Assert.Equal(6, CurrentUser.main.GetLevelStatistic(1).bestScore);
            Run("profile select 2");
            Run("profile remove");
            Assert.False(PlayerPrefs.HasKey("currentUser2") || PlayerPrefs.HasKey("currentUserName2"));
            Assert.Equal(new[] { "*Player 1" }, Listed());
            Assert.Equal(2, CurrentUser.main.level);

            Run("restart");
            Assert.Equal(0, UserUtils.GetUserIndex());
            Assert.Equal(2, CurrentUser.main.level);
        }

        // Job 11: two answers on the horizontal buttons, more on the vertical ones; the exit button
        // answers with the exit result.
        [Fact]
        public void QuestionUsesHorizontalButtonsForTwoAnswersVerticalForMoreAndExitGivesTheExitResult()
        {
            Start("game");
            var question = QuestionByExit.mainByExit;
            Run("ask 5 Yes No");
            Assert.True(question.answerHorizontal.activeSelf && !question.answerVertical.activeSelf);
            Assert.Same(question.answerButtonsHorizontal, question.answerButtons);
            Run("press Exit");
            Assert.False(question.Wait());
            Assert.Equal(5, question.GetResult());

            Run("ask -1 A B C");
            Assert.True(question.answerVertical.activeSelf && !question.answerHorizontal.activeSelf);
            Assert.False(question.exitButton.gameObject.activeSelf);
            Assert.Equal(new[] { "A", "B", "C" }, question.answerButtons.Select(b => b.GetComponentInChildren<Text>().text));
            question.OnExit();
            Assert.True(question.Wait());
            Run("answer 2");
            Assert.Equal(2, question.GetResult());
        }

        // Job 12: started, the autoplayer presses the last active page's controls by their ratios,
        // moves sliders, and clicks or skips through dialogues.
        [Fact]
        public void AutoplayerPressesTheFrontPagesControlsByRatioMovesSlidersAndGetsThroughDialogues()
        {
            Start("game");
            var buttons = Named("FirstPage").GetComponent<UIAutoplayerPage>().Buttons;
            foreach (var button in buttons)
                button.Ratio = button.Slider != null ? 100 : 0;
            Run("autoplayer on");
            Host.Wait(3.5f); // a press each 0.5 to 3 s
            Assert.NotEqual(0f, Named("Volume").GetComponent<Slider>().value);
            Assert.Equal("FirstPage", UIAssistant.main.GetCurrentPage().name);

            foreach (var button in buttons)
                button.Ratio = button.Button != null && button.Button.name == "StoreButton" ? 100 : 0;
            var pages = new List<string>();
            for (int i = 0; i < 300; i++, Host.Frame())
                if (pages.LastOrDefault() != UIAssistant.main.GetCurrentPage().name)
                    pages.Add(UIAssistant.main.GetCurrentPage().name);
            Assert.Equal(new[] { "FirstPage", "Store", "FirstPage" }, pages.Take(3)); // the store page's front button: Back

            Run("autoplayer off");
            Content.GetPrefab<SpeechBubble>("SpeechBubble").teletypeShowTimeMin = 1000f; // no bubble closes by itself
            Run("level 14"); // a story of two lines
            Host.Wait(10f);
            Assert.True(Dialogue.IsShowing);
            Run("autoplayer on");
            Until(() => !Dialogue.IsShowing, 60f);
        }

        // Job 13: the spin wheel's light program, one background variant (the same one when shown
        // again after the others are destroyed), the desktop placement, the hidden guide; the exit
        // button quits.
        [Fact]
        public void WheelRunsItsLightProgramHelpersPlaceShowAndHideTheirObjectsAndExitQuits()
        {
            Start("game");
            var dots = Named("Wheel").GetComponentsInChildren<SpinWheelDotDefined>();
            Host.Wait(0.5f); // 0..2 s: all blink together
            Assert.Single(dots.Select(d => d.LitSprite.activeSelf).Distinct());
            Assert.All(dots, d => Assert.NotEqual(d.LitSprite.activeSelf, d.UnlitSprite.activeSelf));
            Host.Wait(2.5f); // 2..4 s: the dots within 40 degrees of an arc sweeping a turn a second
            Assert.Equal(dots.Select(d => Mathf.Abs(Mathf.DeltaAngle(Time.unscaledTime * 360f, d.Angle * 360f)) < 40f), dots.Select(d => d.LitSprite.activeSelf));
            Assert.Contains(false, dots.Select(d => d.LitSprite.activeSelf));
            Assert.Contains(true, dots.Select(d => d.LitSprite.activeSelf));

            var backdrop = Named("Backdrop");
            Assert.Single(backdrop.transform.Cast<Transform>(), t => t.gameObject.activeSelf);
            backdrop.GetComponent<RandomObject>().IsDestroyingOthers = true;
            for (int i = 0; i < 10; i++)
            {
                backdrop.SetActive(false);
                backdrop.SetActive(true);
            }
            Assert.Single(backdrop.transform.Cast<Transform>(), t => t.gameObject.activeSelf);
            Assert.True(Named("Logo").transform.localPosition == Named("LogoDesktop").transform.localPosition);
            Assert.True(Named("Logo").transform.localScale == Named("LogoDesktop").transform.localScale);
            Assert.False(Named("Guide").activeSelf);

            Run("press ExitButton");
            Assert.True(Application.quitRequested);
        }
    }
}
