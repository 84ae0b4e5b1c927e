/*
 * Builds the framework objects of the game scene at order 0, the first of its parts: the camera,
 * the globals, a rules menu, the game scene with its menu and interactors, and the options. Each
 * root is made inactive through KitScene.Root and filled, and all roots are woken at the end,
 * camera first, so their components find their siblings already in place. The debug, menu and
 * press commands act on these objects and then run a frame. Watch prints the menu, fader, level
 * text, language and screen mode through KitScene.Show, which prints a line only when it differs
 * from the last one kept in these fields.
 */
using System;
using System.Linq;
using Selrerex;
using Union.Common;
using Union.Menu.Proto;
using Union.Session;
using Union.Visuals;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The studio framework's part of the game scene: the main camera, the Globals object, the game
    /// scene with its menu and buttons, a rules menu and the options (language, screen mode), as
    /// Unity's scene holds them. Commands reach them; the watcher prints what they show.
    /// </summary>
    public static class Framework
    {
        /// <summary>
        /// The last line printed for each topic. Build clears them so a restart prints the state
        /// again.
        /// </summary>
        static string shownMenu, shownFader, shownLevel, shownLanguage, shownScreen;

        [ScenePart("game", 0)]
        static void Build()
        {
            shownMenu = shownFader = shownLevel = shownLanguage = shownScreen = null;
            // Built inactive and woken root by root, camera first, as the scene loads.
            var camera = KitScene.Root("Main Camera", new Vector3(0f, 0f, -10f));
            // KitScene.BuildKit finds the camera by this tag to add its GameCamera.
            camera.tag = "MainCamera";
            // An orthographic size of 5 shows 10 units of height. That matches the 10-unit-high
            // Background interactor, and its 17.8-unit width fits a 16:9 view (10 × 1.78).
            camera.AddComponent<Camera>().orthographicSize = 5f;
            camera.AddComponent<OrthoCamera>();

            var globals = KitScene.Root("Globals", Vector3.zero);
            globals.AddComponent<TbGlobals>().TimesToNextFreeCoin = new double[] { 300, 600, 1200 };
            globals.AddComponent<TbPlatformGlobals>();
            globals.AddComponent<TbPersistenceGlobals>().TbPurchaserProducts = new[]
            {
                new TbPersistencePurchaserProduct { ID = "Coins10", Type = TbPersistencePurchaserProduct.ItemTypes.Coins, Number = 10 },
                new TbPersistencePurchaserProduct { ID = "UnlimitedCoins", Type = TbPersistencePurchaserProduct.ItemTypes.UnlimitedCoins },
            };
            // Two level sources sit as children of the globals.
            KitScene.Make("Level1", globals.transform).AddComponent<TbLevelSource>();
            KitScene.Make("Level2", globals.transform).AddComponent<TbLevelSource>();

            var rules = KitScene.Root("RulesMenu", Vector3.zero);
            rules.AddComponent<Union.Menu.Menu>();

            var sceneObject = KitScene.Root("GameScene", Vector3.zero);
            // The game scene object is tagged with the tag TbGlobals defines for it.
            sceneObject.tag = TbGlobals.GameSceneTag;
            var scene = sceneObject.AddComponent<TbGameScene>();
            scene.GeneralRandomList = new RandomList();
            scene.TransitionToRules = "RulesMenu";
            scene.xIsConsolLogOnActions = true;
            // The scene holds its session as a source and plays a copy of it.
            KitScene.Make("Session", sceneObject.transform).AddComponent<Union.Session.Session>().IsPrefabOrSource = true;

            var menuObject = KitScene.Make("GameMenu", sceneObject.transform);
            var menu = menuObject.AddComponent<TbGameMenu>();
            scene.Menu = menu;
            menu.LevelIndex = 1;
            // The labels start with these texts. Watch prints RestartText, so "Level:1" is the
            // first level line.
            menu.RestartText = Label("RestartText", menuObject.transform, new Vector3(0f, 4.5f, 0f), "Level:1");
            menu.MovesText = Label("MovesText", menuObject.transform, new Vector3(6f, 4.5f, 0f), "Moves:0");
            menu.ScoreText = Label("ScoreText", menuObject.transform, new Vector3(-6f, 4.5f, 0f), "Score:0");
            var noMoreMoves = KitScene.Make("NoMoreMoves", menuObject.transform);
            menu.NoMoreMoves = noMoreMoves.AddComponent<PureSprite>();
            // The no-more-moves sprite starts hidden.
            noMoreMoves.SetActive(false);
            // These buttons change the menu's level. The press command reaches them by name once
            // they are active.
            KitScene.UIButton("LevelUp", menuObject.transform, menu.IncreaseLevel);
            KitScene.UIButton("LevelDown", menuObject.transform, menu.DecreaseLevel);
            // The whole view (behind) and a box in the middle.
            Interactor("Background", menuObject.transform, TbInteractor.Functions.Background, new Vector3(0f, 0f, 1f), new Vector2(17.8f, 10f));
            // A 2 × 2 box at the menu's origin.
            Interactor("Box", menuObject.transform, TbInteractor.Functions.Box, Vector3.zero, new Vector2(2f, 2f));

            var options = KitScene.Root("Options", Vector3.zero);
            var language = options.AddComponent<ALVAVOLanguageSelector>();
            // Passing null adds no listener here, so only what the selector itself attaches
            // responds to these buttons.
            language.next = KitScene.UIButton("LanguageNext", options.transform, null);
            language.previous = KitScene.UIButton("LanguagePrevious", options.transform, null);
            var screenMode = options.AddComponent<ScreenModeButton>();
            // Each button shows the mode the screen is in; a click switches to the other.
            screenMode.FullScreenButton = KitScene.UIButton("FullScreenButton", options.transform, () => screenMode.SetByButton(false));
            screenMode.WindowedButton = KitScene.UIButton("WindowedButton", options.transform, () => screenMode.SetByButton(true));

            // Roots wake in this order, camera first; the rules menu root is not activated here.
            camera.SetActive(true);
            globals.SetActive(true);
            sceneObject.SetActive(true);
            options.SetActive(true);
        }

        /// <summary>
        /// A text label placed at a local position under the parent.
        /// </summary>
        static TextMeshProSprite Label(string name, Transform parent, Vector3 position, string text)
        {
            var label = KitScene.Make(name, parent).AddComponent<TextMeshProSprite>();
            label.transform.localPosition = position;
            label.Text = text;
            return label;
        }

        static void Interactor(string name, Transform parent, TbInteractor.Functions function, Vector3 position, Vector2 size)
        {
            var gameObject = KitScene.Make(name, parent);
            gameObject.transform.localPosition = position;
            // Half the size gives the corners. A size of 2 × 2 yields (-1,-1), (1,-1), (1,1),
            // (-1,1), counter-clockwise around the object's origin.
            float x = size.x / 2f, y = size.y / 2f;
            gameObject.AddComponent<PolygonCollider2D>().points = new[] { new Vector2(-x, -y), new Vector2(x, -y), new Vector2(x, y), new Vector2(-x, y) };
            gameObject.AddComponent<TbInteractor>().Function = function;
        }

        [Command("debug", "debug text: enters a line in the debug input field")]
        static void DebugCommand(string[] args)
        {
            // The words are rejoined with single spaces. After one frame, a null LastText reports
            // the line as taken.
            DebugInputField.LastText = string.Join(" ", args);
            Host.Frame();
            Console.WriteLine(DebugInputField.LastText == null ? "Debug: taken" : "Debug: " + DebugInputField.LastText);
        }

        [Command("menu", "menu name: the game scene goes to that menu (GameMenu, RulesMenu)")]
        static void MenuCommand(string[] args)
        {
            // When a SessionScene is active, it handles the transition; otherwise the global menu
            // control does.
            var scene = UnityEngine.Object.FindObjectOfType<SessionScene>();
            if (scene != null)
                scene.TransitionTo(args[0]);
            else
                Globals.Current.TransitionMenuControl.TransitionTo(args[0]);
            Host.Frame();
        }

        [Command("press", "press name: clicks the UI button of that name (LevelUp, LanguageNext, WindowedButton, ...)")]
        static void PressCommand(string[] args)
        {
            // GameObject.Find sees only active objects, so a hidden button is reported as not
            // shown.
            var found = GameObject.Find(args[0]);
            var button = found != null ? found.GetComponent<Button>() : null;
            if (button == null)
            {
                Console.WriteLine("No button named " + args[0] + " is shown.");
                return;
            }
            // Invoking onClick calls the listeners directly, with no pointer event and no check of
            // the button's interactable state.
            button.onClick.Invoke();
            Host.Frame();
        }

        /// <summary>Prints the menu, fader, level text, language and screen mode when they change.</summary>
        [Watcher]
        static void Watch()
        {
            // Until Globals.Current is set, nothing is printed.
            if (Globals.Current == null)
                return;
            // The names of every active Menu, comma-separated.
            KitScene.Show(ref shownMenu, "Menu: " + string.Join(", ", UnityEngine.Object.FindObjectsOfType<Union.Menu.Menu>().Select(m => m.name)));
            var fader = UnityEngine.Object.FindObjectOfType<FaderSprite>();
            if (fader != null)
                KitScene.Show(ref shownFader, fader.IsFadedIn ? "Fader: in (scene hidden)" : "Fader: out");
            var menu = UnityEngine.Object.FindObjectOfType<TbGameMenu>();
            if (menu != null && menu.RestartText != null)
                KitScene.Show(ref shownLevel, menu.RestartText.Text);
            // The language line appears only once a code is set.
            string code = PersistenceGlobals.CurrentUserPrefs.LanguageCode;
            if (!string.IsNullOrEmpty(code))
                KitScene.Show(ref shownLanguage, "Language: " + code);
            KitScene.Show(ref shownScreen, Screen.fullScreen ? "Screen: fullscreen" : "Screen: windowed");
        }
    }
}
