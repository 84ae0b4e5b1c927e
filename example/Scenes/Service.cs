/*
 * Sets up the service object and the service-driven parts of the game scene's pages, then offers
 * console commands and a watcher over them. Partner, Tester, LevelStart and Expiry are public
 * statics that commands set before Host.Start rebuilds the game, and Configure copies them into
 * the service. The other statics hold the service and the objects Build makes, so commands and
 * Watch can reach them later. Configure must run before Build and every command, since they all
 * use the service field it stores.
 */
using System;
using System.IO;
using System.Linq;
using TMPro;
using Union.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The service's part of the game scene. Before the service wakes (Game.cs calls
    /// Configure): its platforms, canvas scaler, custom cursor, the tester build's values and the
    /// tester login panel. At order 70: the debug panel's buttons, the first page's buttons (store,
    /// profiles, exit, rate) with their platform filters, volume slider, spin wheel, backdrop
    /// variants, logo and layout guide, the tip on the field page, the store and the in-game boosters
    /// store with their views, and the profiles page. Commands reach them; the watcher prints what a
    /// player would see.
    /// </summary>
    public static class ServiceScene
    {
        /// <summary>The build the program runs as (kept over restarts, as a build is): its partner, tester log, levels played at start, expiry date.</summary>
        public static ALVAVOService.Partners Partner = ALVAVOService.Partners.CalreRen;
        /// <summary>
        /// Copied into the service's xTestLog by Configure; set by the tester command.
        /// </summary>
        public static bool Tester;
        /// <summary>
        /// −1 unless the tester command turned testing on with a level count.
        /// </summary>
        public static int LevelStart = -1;
        /// <summary>
        /// Year, month and day, or null for no expiry; the expire command sets it, and Configure
        /// reapplies it after a restart.
        /// </summary>
        public static int[] Expiry;

        /// <summary>
        /// Stored by Configure, then read by Build (the exit button), by every command and by
        /// Watch.
        /// </summary>
        static ALVAVOService service;
        static GameObject wheel, background, guide;
        static Transform logo;
        static Slider volume;
        /// <summary>
        /// The text each watcher line last showed, reset by Configure so a restarted game prints
        /// everything again.
        /// </summary>
        static string shownStores, shownProfiles, shownLogin, shownCursor, shownBenefit, shownTip;
        /// <summary>
        /// Whether the question dialog was waiting at the previous Watch, so the answer is printed
        /// once, on the first call after it stops waiting.
        /// </summary>
        static bool asked;

        /// <summary>A new program: the service's process-wide log statics start over, as in a new process.</summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        static void NewProcess()
        {
            ALVAVOService.xIsTestLogOn = false;
            ALVAVOService.xTesterCurrentSessionID = -1;
        }

        /// <summary>The service's inspector values, set before it wakes: partner portals before this machine's platform.</summary>
        public static void Configure(ALVAVOService halloService)
        {
            service = halloService;
            shownStores = shownProfiles = shownLogin = shownCursor = shownBenefit = shownTip = null;
            asked = false;
            service.Partner = Partner;
            var machine = service.GetComponentInChildren<ALVAVOServicePlatform>(true);
            // This machine's platform gets six flags on, so the store, profiles, exit and rate
            // buttons are all enabled on it.
            machine.IsLife = machine.IsCoinStore = machine.IsFreeCoin = machine.IsRating = machine.IsExit = machine.IsMultiProfiles = true;
            // The first partner platform uses a 1080 UI height and the portal platform 720; both
            // are created as children of the service after the machine's platform.
            var appStore = Platform("AppStore", 1080);
            appStore.Partners = new[] { ALVAVOService.Partners.AppStore_IAP };
            appStore.Platforms = new[] { Globals.Platforms.Mac };
            appStore.IsIAP = appStore.IsCoinStore = appStore.IsRating = appStore.IsSocials = true;
            var portal = Platform("iWin", 720);
            portal.Partners = new[] { ALVAVOService.Partners.iWin, ALVAVOService.Partners.WildTangent };
            portal.IsLife = portal.IsAdverts = true;
            // Child order decides: the partners' platforms come before this machine's.
            machine.transform.SetParent(null, false);
            // SetParent appends the child as the last sibling, so re-attaching puts the machine's
            // platform after the two made above.
            machine.transform.SetParent(service.transform, false);

            var canvas = KitScene.Make("Canvas", null);
            service.UICanvasScaler = canvas.AddComponent<CanvasScaler>();
            // The reference resolution is what the platform command prints as the UI size.
            service.UICanvasScaler.referenceResolution = new Vector2(1920f, 1080f);
            service.CustomCursor = KitScene.Make("Cursor", null);
            service.CustomCursor.AddComponent<SpriteRenderer>().sprite = KitScene.Blank;

            service.xTestLog = Tester;
            service.xLevelStart = LevelStart;
            // With the environment variable unset, the prefix is simply "testlog", a path relative
            // to the working directory.
            service.xTestLogFileNamePrefix = Path.Combine(Environment.GetEnvironmentVariable("PLAYERPREFS_DIR") ?? "", "testlog");
            // The studio's tester codes are not in the repository: the list is empty, as an unset list in the scene.
            service.xTesterCodes = new string[0];
            // A restart keeps an earlier expire command's date and applies it to the new service.
            if (Expiry != null)
            {
                service.RandomSelected = true;
                service.RandomRates = Expiry;
            }
            // The login panel starts hidden. It holds one input and one button, the ones
            // LoginCommand and Watch find by type.
            service.xTesterLogin = KitScene.Make("TesterLogin", null);
            service.xTesterLogin.SetActive(false);
            KitScene.Make("Code", service.xTesterLogin.transform).AddComponent<TMP_InputField>();
            KitScene.UIButton("Login", service.xTesterLogin.transform, service.xTesterDoLogin);
        }

        static ALVAVOServicePlatform Platform(string name, int height)
        {
            var platform = KitScene.Make(name, service.transform).AddComponent<ALVAVOServicePlatform>();
            platform.UICanvasHeight = height;
            return platform;
        }

        /// <summary>
        /// Needs Configure to have run first: the exit button binds service.Exit.
        /// </summary>
        [ScenePart("game", 70)]
        static void Build()
        {
            var debug = UnityEngine.Object.FindObjectOfType<DebugPanel>();
            debug.lockButton = KitScene.UIButton("Lock", debug.transform, null);
            debug.sendLogButton = KitScene.UIButton("SendLog", debug.transform, null);

            var first = KitScene.Pages.Find("FirstPage");
            var store = KitScene.UIButton("StoreButton", first, () => UIAssistant.main.ShowPage("Store"));
            // Every Filter call here sets IsTrue, so the store button is activated when the
            // platform's IsCoinStore flag is set.
            Filter(store.gameObject, ALVAVOService.PlatformFilters.IsCoinStore, ALVAVOServicePlatformFilter.FilterActions.Activate);
            var profiles = KitScene.UIButton("ProfilesButton", first, () => UIAssistant.main.ShowPage("Profiles"));
            Filter(profiles.gameObject, ALVAVOService.PlatformFilters.IsMultiProfiles, ALVAVOServicePlatformFilter.FilterActions.Activate);
            Filter(KitScene.UIButton("ExitButton", first, service.Exit).gameObject, ALVAVOService.PlatformFilters.IsExit, ALVAVOServicePlatformFilter.FilterActions.Activate);
            // The rate button uses UnlockButton instead of showing or hiding, so the platform
            // command reports it as locked or unlocked.
            Filter(KitScene.UIButton("RateButton", first, null).gameObject, ALVAVOService.PlatformFilters.IsRating, ALVAVOServicePlatformFilter.FilterActions.UnlockButton);
            Filter(KitScene.Make("NoAdsBadge", first), ALVAVOService.PlatformFilters.IsAdverts, ALVAVOServicePlatformFilter.FilterActions.Deactivate);
            // Built without the Filter helper, so it has no IsTrue or Action set here; its
            // MinValue of 1000 lies between the 720 and 1080 heights given to the partner
            // platforms.
            var hd = KitScene.Make("HDBadge", first).AddComponent<ALVAVOServicePlatformFilter>();
            hd.Filter = ALVAVOService.PlatformFilters.UICanvasHeight;
            hd.MinValue = 1000;
            volume = KitScene.Make("Volume", first).AddComponent<Slider>();
            var page = first.GetComponent<UIAutoplayerPage>();
            // The page's existing autoplayer entries are kept, and three are appended.
            page.Buttons = page.Buttons.Concat(new[]
            {
                new UIAutoplayerButton { Button = store, Ratio = 20 }, new UIAutoplayerButton { Button = profiles, Ratio = 10 },
                new UIAutoplayerButton { Slider = volume, Ratio = 20 }
            }).ToArray();

            wheel = KitScene.Make("Wheel", first);
            // Eight dots, 45° apart from 0 to 315; decor prints them in this child order.
            for (int i = 0; i < 8; i++)
            {
                var dot = KitScene.Make("Dot" + i, wheel.transform).AddComponent<SpinWheelDotDefined>();
                dot.Order = i;
                dot.Angle = i * 45f;
                dot.UnlitSprite = KitScene.Art("Unlit", dot.transform);
                dot.LitSprite = KitScene.Art("Lit", dot.transform);
            }
            background = KitScene.Make("Backdrop", first);
            background.AddComponent<RandomObject>().Objects = new GameObject[0];
            foreach (string variant in new[] { "Sky", "Forest", "Sea" })
                KitScene.Art(variant, background.transform);
            // An inactive holder for the logo's two placements: mobile at (0, 300) and desktop at
            // (−600, 400) at 0.8 scale. Decor prints the logo's position and scale to compare
            // against these.
            var placements = KitScene.Make("Placements", first);
            placements.SetActive(false);
            var alter = KitScene.Make("Logo", first).AddComponent<TransformAlter>();
            logo = alter.transform;
            alter.Mobile = KitScene.Make("LogoMobile", placements.transform).transform;
            alter.Mobile.localPosition = new Vector3(0f, 300f, 0f);
            alter.Desktop = KitScene.Make("LogoDesktop", placements.transform).transform;
            alter.Desktop.localPosition = new Vector3(-600f, 400f, 0f);
            alter.Desktop.localScale = new Vector3(0.8f, 0.8f, 1f);
            guide = KitScene.Make("Guide", first);
            guide.AddComponent<PrefabHiderInEditor>();

            var field = KitScene.Pages.Find("Field");
            var tip = KitScene.Make("Tip", field);
            tip.AddComponent<TextMeshProUGUI>();
            var tips = tip.AddComponent<TipSelectorByLevel>();
            tips.LevelTips = new[] { "", "Tip1" };
            tips.RandomTips = new[] { "Tip", "Tip2" };

            // The Field page is passed so the boosters shelf is built on it.
            BuildStore(field);
            BuildProfiles();
        }

        static void BuildStore(Transform field)
        {
            var root = KitScene.Make("BerryStore", null);
            var berry = root.AddComponent<BerryStore>();
            berry.storeItemContent = "StoreItem";
            berry.storeGroupContent = "StoreGroup";
            // The coins group uses localization keys, and the gift group plain text.
            var coins = new BerryStore.Group { id = "coins", localized = true, localization_Name = "Coins", localization_Description = "CoinsDescription" };
            var gift = new BerryStore.Group { id = "freegift", Name = "Daily gift", Descrition = "A free coin every day" };
            berry.groups.AddRange(new[] { coins, gift });
            // Coin packs cost 1, 4 and 8 for 10, 50 and 120 coins, which is 0.1, 0.08 and about
            // 0.067 per coin; the gift gives one coin for 0.
            berry.items.AddRange(new[]
            {
                new BerryStore.Item { group = coins, id = "coins_10", cost = 1, itemID = ItemID.coin, count = 10 },
                new BerryStore.Item { group = coins, id = "coins_50", cost = 4, itemID = ItemID.coin, count = 50 },
                new BerryStore.Item { group = coins, id = "coins_120", cost = 8, itemID = ItemID.coin, count = 120 },
                new BerryStore.Item { group = gift, id = "freegift_1", cost = 0, itemID = ItemID.coin, count = 1 },
            });
            root.SetActive(true);

            // The names match storeItemContent and storeGroupContent set above.
            var item = KitScene.Prefab<FilteredStoreItem>("StoreItem");
            item.title = Label("Title", item.transform);
            item.price = Label("Price", item.transform);
            item.bonus = Label("Bonus", item.transform);
            item.buyButton = KitScene.UIButton("Buy", item.transform, null);
            var group = KitScene.Prefab<FilteredStoreGroup>("StoreGroup");
            group.title = Label("Title", group.transform);
            group.description = Label("Description", group.transform);

            var page = KitScene.Page("Store");
            var list = KitScene.Make("Shelf", page.transform);
            // The shelf stays inactive while its component is configured, because Unity runs a
            // component's Awake and OnEnable only once its object is active; activating it
            // afterwards lets FilteredStore start with Container and filters already set.
            list.SetActive(false);
            var storeView = list.AddComponent<FilteredStore>();
            storeView.Container = list.AddComponent<VerticalLayoutGroup>();
            storeView.GroupFilters = new[] { "coins", "free" };
            list.SetActive(true);
            var back = KitScene.UIButton("Back", page.transform, () => UIAssistant.main.ShowPage("FirstPage"));
            // The page's only autoplayer entry is the back button.
            page.gameObject.AddComponent<UIAutoplayerPage>().Buttons = new[] { new UIAutoplayerButton { Button = back } };

            // The in-game store of the field page: the session's boosters choose among its items.
            var boosters = KitScene.Make("BoosterShelf", field);
            boosters.SetActive(false);
            var boosterStore = boosters.AddComponent<FilteredStore>();
            boosterStore.Container = boosters.AddComponent<VerticalLayoutGroup>();
            boosterStore.IsFilteringForBoostersInTheGame = true;
            // coins_120 appears in neither list on this shelf.
            boosterStore.ItemFilters = new[] { "coins_10", "coins_50" };
            boosterStore.ItemFiltersAlways = new[] { "freegift_1" };
            boosters.SetActive(true);
        }

        static void BuildProfiles()
        {
            var page = KitScene.Page("Profiles");
            var profiles = page.gameObject.AddComponent<ProfilePage>();
            // Three toggles, Profile1 to Profile3; the profile command's n picks Buttons[n − 1],
            // so valid values are 1 to 3.
            profiles.Buttons = Enumerable.Range(1, 3).Select(i =>
            {
                var toggle = KitScene.Make("Profile" + i, page.transform).AddComponent<Toggle>();
                return new ProfileButton { Checkbox = toggle, NameText = KitScene.Make("Name", toggle.transform).AddComponent<TextMeshProUGUI>() };
            }).ToArray();
            profiles.NameField = KitScene.Make("Name", page.transform).AddComponent<TMP_InputField>();
            profiles.AddButton = KitScene.UIButton("Add", page.transform, null);
            profiles.RemoveButton = KitScene.UIButton("Remove", page.transform, null);
            var back = KitScene.UIButton("Back", page.transform, () => UIAssistant.main.ShowPage("FirstPage"));
            page.gameObject.AddComponent<UIAutoplayerPage>().Buttons = new[] { new UIAutoplayerButton { Button = back } };
        }

        static void Filter(GameObject target, ALVAVOService.PlatformFilters flag, ALVAVOServicePlatformFilter.FilterActions action)
        {
            var filter = target.AddComponent<ALVAVOServicePlatformFilter>();
            filter.Filter = flag;
            // Every filter made through this helper has IsTrue set, so the action applies when the
            // flag is true.
            filter.IsTrue = true;
            filter.Action = action;
        }

        static Text Label(string name, Transform parent)
        {
            return KitScene.Make(name, parent).AddComponent<Text>();
        }

        [Command("platform", "platform: the service's platform, its UI height, every flag, and what the platform filters show")]
        static void PlatformCommand(string[] args)
        {
            var current = ALVAVOService.CurrentPlatform;
            var scaler = service.UICanvasScaler.referenceResolution;
            // The size printed is the canvas scaler's reference resolution rounded, not the
            // platform's UICanvasHeight.
            Console.WriteLine("Platform: " + current.Name + " (partner " + service.Partner + "), UI " + Mathf.RoundToInt(scaler.x) + "x" + Mathf.RoundToInt(scaler.y));
            Console.WriteLine("Flags: " + string.Join(", ", Enum.GetValues(typeof(ALVAVOService.PlatformFilters)).Cast<ALVAVOService.PlatformFilters>()
                .Select(f => f + " " + service.GetPlatformFilter(f))));
            // Inactive filters are included. Activate and Deactivate filters report whether their
            // object is shown; any other action reports whether its Button is interactable.
            Console.WriteLine("Filters: " + string.Join(", ", UnityEngine.Object.FindObjectsOfType<ALVAVOServicePlatformFilter>(true).Select(f =>
                f.name + (f.Action == ALVAVOServicePlatformFilter.FilterActions.Activate || f.Action == ALVAVOServicePlatformFilter.FilterActions.Deactivate
                    ? (f.gameObject.activeSelf ? " shown" : " hidden")
                    : (f.GetComponent<Button>().interactable ? " unlocked" : " locked")))));
        }

        [Command("partner", "partner name: starts the program again as the build for that partner (CalreRen, BFG, iWin, WildTangent, AppStore_IAP, ...)")]
        static void PartnerCommand(string[] args)
        {
            // The name is matched case-insensitively; an unknown name throws before the restart.
            Partner = (ALVAVOService.Partners) Enum.Parse(typeof(ALVAVOService.Partners), args[0], true);
            Host.Start("game");
        }

        [Command("tester", "tester on [n]|off: starts the program again as the tester's build (log file, login; levels up to n played) or the player's")]
        static void TesterCommand(string[] args)
        {
            // Any word other than "on" turns testing off; n is read only when testing is on, and
            // otherwise LevelStart goes back to −1.
            Tester = args[0] == "on";
            LevelStart = Tester && args.Length > 1 ? int.Parse(args[1]) : -1;
            Host.Start("game");
        }

        [Command("login", "login code: types the code into the tester login panel and presses Login")]
        static void LoginCommand(string[] args)
        {
            // The panel must be active in the hierarchy, not just active itself.
            if (!service.xTesterLogin.activeInHierarchy)
            {
                Console.WriteLine("The tester login is not shown.");
                return;
            }
            // The arguments are joined with spaces into the code, then the panel's first button,
            // Login, is pressed through its onClick.
            service.xTesterLogin.GetComponentInChildren<TMP_InputField>().text = string.Join(" ", args);
            service.xTesterLogin.GetComponentInChildren<Button>().onClick.Invoke();
            Host.Frame();
        }

        [Command("expire", "expire: the build gets an expiry date (RandomSelected, RandomRates), kept over restarts: today")]
        static void ExpireCommand(string[] args)
        {
            // Uses the local date; the static keeps it for later restarts, and the two assignments
            // below apply it to the running service now.
            DateTime today = DateTime.Now;
            Expiry = new[] { today.Year, today.Month, today.Day };
            service.RandomSelected = true;
            service.RandomRates = Expiry;
            Console.WriteLine("Expiry: " + today.ToString("yyyy-MM-dd"));
        }

        [Command("benefit", "benefit [n]: sets the player's benefit (0..100), then prints it")]
        static void BenefitCommand(string[] args)
        {
            // With no argument, only a frame runs, and the watcher's Benefit line shows the
            // current value.
            if (args.Length > 0)
                service.Benefit = int.Parse(args[0]);
            Host.Frame();
        }

        [Command("buy", "buy id: clicks the buy button of the store item shown with that id")]
        static void BuyCommand(string[] args)
        {
            // Only active store items are searched, and the first whose item id matches is
            // clicked.
            var item = UnityEngine.Object.FindObjectsOfType<FilteredStoreItem>(false).FirstOrDefault(i => i.item.id == args[0]);
            if (item == null)
            {
                Console.WriteLine("No store item " + args[0] + " is shown.");
                return;
            }
            item.buyButton.onClick.Invoke();
            Host.Frame();
        }

        [Command("profile", "profile add name | select n | remove: on the profiles page, adds a profile, checks profile n (1 = the first) or removes the checked one")]
        static void ProfileCommand(string[] args)
        {
            // FindObjectOfType skips inactive objects, so the page has to be open.
            var page = UnityEngine.Object.FindObjectOfType<ProfilePage>();
            if (page == null)
            {
                Console.WriteLine("The profiles page is not shown.");
                return;
            }
            if (args[0] == "add")
            {
                page.NameField.text = string.Join(" ", args.Skip(1));
                page.AddButton.onClick.Invoke();
            }
            else if (args[0] == "select")
            {
                // Select flips the toggle, so selecting a checked profile unchecks it; n outside 1
                // to 3 throws.
                var toggle = page.Buttons[int.Parse(args[1]) - 1].Checkbox;
                toggle.isOn = !toggle.isOn;
            }
            else if (args[0] == "remove")
                page.RemoveButton.onClick.Invoke();
            // An unknown sub-command only runs this frame.
            Host.Frame();
        }

        [Command("ask", "ask exit answer...: the question dialog asks for one of the answers, with that exit result (-1: no exit button)")]
        static void AskCommand(string[] args)
        {
            // The first argument is the exit result and the rest are the answers; Watch prints the
            // result once the dialog stops waiting.
            QuestionByExit.mainByExit.Ask("Question", "Choose:", int.Parse(args[0]), args.Skip(1).ToArray());
            Host.Frame();
        }

        [Command("decor", "decor: the first page's wheel lights, backdrop, logo, guide and volume slider, and the custom cursor")]
        static void DecorCommand(string[] args)
        {
            // One character per dot: '*' lit, '-' only unlit, and a space when neither child is
            // active.
            Console.WriteLine("Wheel: " + string.Concat(wheel.GetComponentsInChildren<SpinWheelDotDefined>()
                .Select(d => d.LitSprite.activeSelf ? '*' : d.UnlitSprite.activeSelf ? '-' : ' ')));
            Console.WriteLine("Backdrop: " + string.Join(", ", background.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name)));
            Console.WriteLine("Cursor at " + (Vector2) service.CustomCursor.transform.position + "; logo at " + logo.localPosition + ", scale " + logo.localScale + "; guide " + (guide.activeSelf ? "shown" : "hidden")
                + "; volume " + volume.value.ToString("0.00"));
        }

        /// <summary>Prints the stores, the profiles page, the tester login, the cursor, the benefit, the tip and answers when they change.</summary>
        [Watcher]
        static void Watch()
        {
            // Unity's bool check also treats a destroyed service as absent.
            if (!service)
                return;
            // One line per active store, each ending in a newline that the final TrimEnd removes;
            // entries are the Container's children as Entry formats them.
            KitScene.Show(ref shownStores, string.Concat(UnityEngine.Object.FindObjectsOfType<FilteredStore>(false).Select(s => (s.IsFilteringForBoostersInTheGame ? "Boosters" : "Store") + ": " + string.Join(", ",
                s.Container.transform.Cast<Transform>().Select(Entry)) + Environment.NewLine)).TrimEnd());
            var profiles = UnityEngine.Object.FindObjectOfType<ProfilePage>();
            // Only profiles whose checkbox object is active are listed, with checked ones prefixed
            // by '*'.
            KitScene.Show(ref shownProfiles, profiles == null ? null : "Profiles: " + string.Join(", ", profiles.Buttons.Where(b => b.Checkbox.gameObject.activeSelf)
                .Select(b => (b.Checkbox.isOn ? "*" : "") + b.NameText.text)));
            // The input is searched with inactive objects included, so its text can be read while
            // the panel is hidden.
            string code = service.xTesterLogin.GetComponentInChildren<TMP_InputField>(true).text;
            KitScene.Show(ref shownLogin, service.xTesterLogin.activeSelf ? "Tester login: " + (code.Length > 0 ? code : "shown") : null);
            KitScene.Show(ref shownCursor, service.CustomCursor.activeSelf ? "Cursor: custom" + (Cursor.visible ? "" : ", system cursor hidden") : "Cursor: system");
            KitScene.Show(ref shownBenefit, "Benefit: " + service.Benefit);
            var tip = UnityEngine.Object.FindObjectOfType<TipSelectorByLevel>();
            KitScene.Show(ref shownTip, tip == null ? null : "Tip: " + tip.GetComponent<TextMeshProUGUI>().text);
            var question = Question.main;
            // Prints once, on the first Watch after a dialog that was waiting stops waiting.
            if (asked && !question.Wait())
                Console.WriteLine("Answered: " + question.GetResult());
            asked = question != null && question.Wait();
        }

        static string Entry(Transform entry)
        {
            // A group shows as its title in brackets; an item as "title for price", with the bonus
            // text added when it is not empty.
            var group = entry.GetComponent<BerryStoreGroup>();
            if (group != null)
                return "[" + group.title.text + "]";
            var item = entry.GetComponent<FilteredStoreItem>();
            return item.title.text + " for " + item.price.text + (item.bonus.text.Length > 0 ? " " + item.bonus.text : "");
        }

    }
}
