/*
 * Builds the level map into the game scene, then offers console commands and a watcher over it.
 * Build makes a camera and content root, a level-button prefab, one location prefab per five
 * levels added to a LevelMapAssistant, a dialogue prefab, and the LevelList page whose displayer
 * ties camera, content, lighting and hints together, plus Map buttons on two other pages. At run
 * time Shown finds the displayer; ScreenPoint and OnScreen turn map objects into pixel positions
 * through its camera, and the click command and watcher both rely on them. Build and Watch share
 * shownMap and shownHint, so each change of map or hint prints once.
 */
using System;
using System.Linq;
using Union.Common;
using Union.Visuals;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The level map's part of the game scene: the "LevelList" page with the Hallo map displayer, its
    /// camera and content (built inactive, woken with the page), the map's locations (five levels each,
    /// enough for the level files; the first and last with room before and after), their level
    /// buttons and lit scenery, the map dialogue prefab, and "Map" buttons on the first page and the
    /// field page. Commands open, drag and click the map; the watcher prints what it shows.
    /// </summary>
    public static class MapScene
    {
        /// <summary>
        /// Sets both how many locations Build makes and how many level connectors each location
        /// gets.
        /// </summary>
        public const int LevelsPerLocation = 5;

        /// <summary>
        /// The last lines Watch printed; null means nothing is printed yet, so the next state seen
        /// prints.
        /// </summary>
        static string shownMap, shownHint;

        [ScenePart("game", 60)]
        static void Build()
        {
            // Cleared so a rebuilt scene prints its map state afresh.
            shownMap = shownHint = null;
            var camera = KitScene.Root("MapCamera", new Vector3(0f, 0f, -10f)).AddComponent<Camera>();
            var content = KitScene.Root("MapContent", Vector3.zero);

            var button = Art("LevelButton", KitScene.Prefabs);
            button.AddComponent<Button>();
            var face = Art("face", button.transform);
            // Three face children, numbered to match the displayer's FaceIndices 0, 1 and 2.
            for (int i = 0; i < 3; i++)
                Art(i.ToString(), face.transform);
            Art("light-left", button.transform).transform.localPosition = new Vector3(-0.3f, 0f, 0f);
            Art("light-right", button.transform).transform.localPosition = new Vector3(0.3f, 0f, 0f);
            button.AddComponent<HalloLevelButton>().SparklingPx = KitScene.Make("Sparkles", button.transform).AddComponent<ParticleSystem>();

            var assistant = new GameObject("LevelMapAssistant").AddComponent<LevelMapAssistant>();
            assistant.mapSize = 1000f;
            // Ceiling division with at least one location: a last design numbered 12 gives (12 +
            // 4) / 5 = 3 locations, one numbered 10 gives 14 / 5 = 2. It reads only the last
            // design's number.
            int count = Math.Max(1, (LevelAssistant.main.designs.Last().number + LevelsPerLocation - 1) / LevelsPerLocation);
            for (int i = 0; i < count; i++)
                assistant.locations.Add(Location(i, count, button.GetComponent<HalloLevelButton>()));

            var dialogue = KitScene.Prefab<MapDialogue>("MapDialogue");
            dialogue.Shader = KitScene.Make("Shader", dialogue.transform);
            dialogue.SkipButton = KitScene.Make("Skip", dialogue.transform).AddComponent<Button>();

            var page = KitScene.Page("LevelList");
            var map = KitScene.Make("MapDisplayer", page.transform).AddComponent<HalloLevelMapDisplayer>();
            map.mapCamera = camera;
            map.content = content.transform;
            map.StaticLayer = Art("Sky", content.transform);
            map.FaceIndices = new[] { 0, 1, 2 };
            map.LightingCenter = new Vector3(0f, 3f, 0f);
            map.LightingColor = new Color(1f, 0.6f, 0.2f);
            map.LightingModels = new[]
            {
                new HalloLevelMapLightingModel { Name = "Normal", MoveY = 0.5f, DistanceValueRange = new MinMaxRange(0f, 0.3f) },
                new HalloLevelMapLightingModel { Name = "LevelButton" },
            };
            // Watch prints these texts when they are active and opaque.
            map.ClickOnCenteredLevel = Hint("ClickHint", page.transform, "Click");
            map.TapOnCenteredLevel = Hint("TapHint", page.transform, "Tap");
            map.UIPanel = KitScene.Make("MapPanel", page.transform).AddComponent<CPanel>();
            KitScene.UIButton("Back", map.UIPanel.transform, () => UIAssistant.main.ShowPage("FirstPage"));
            // The autoplayer gets the displayer's own object as its one button.
            page.gameObject.AddComponent<UIAutoplayerPage>().Buttons = new[] { new UIAutoplayerButton { IButtonObject = map.gameObject } };

            // From the first page the map page opens directly, while from the field the session is
            // quit to it.
            KitScene.UIButton("Map", KitScene.Pages.Find("FirstPage"), () => UIAssistant.main.ShowPage("LevelList"));
            KitScene.UIButton("Map", KitScene.Pages.Find("Field"), () => SessionAssistant.main.QuitTo("LevelList"));
        }

        /// <summary>
        /// The location prefab holding levels index*5+1 to index*5+5, 4 units apart, 20 units wide;
        /// the first has 8 more units before its first level and the last 8 more after its last, so
        /// that the camera can centre on every level.
        /// </summary>
        static HalloMapLocation Location(int index, int count, HalloLevelButton button)
        {
            var location = KitScene.Make("Location" + (index + 1), KitScene.Prefabs).AddComponent<HalloMapLocation>();
            var t = location.transform;
            location.previousLocationConnector = KitScene.Make("Begin", t).transform;
            // With count 1 the single location gets both wide ends, -18 and 18; with more, only
            // the outer ends are widened.
            location.previousLocationConnector.localPosition = new Vector3(index == 0 ? -18f : -10f, 0f, 0f);
            location.nextLocationConnector = KitScene.Make("End", t).transform;
            location.nextLocationConnector.localPosition = new Vector3(index == count - 1 ? 18f : 10f, 0f, 0f);
            for (int i = 0; i < LevelsPerLocation; i++)
            {
                var connector = Art("Level" + (i + 1), t).transform;
                // Levels sit at x -8, -4, 0, 4 and 8, alternating y -0.8 and 0.8 so neighbouring
                // buttons zigzag.
                connector.localPosition = new Vector3(-8f + 4f * i, i % 2 == 0 ? -0.8f : 0.8f, 0f);
                location.levelConnectors.Add(connector);
            }
            location.buttonPrefab = button;
            location.Parallax1 = Art("Hills", t).transform;
            location.Parallax1.localPosition = new Vector3(0f, -3f, 1f);
            location.ParallaxIsAt0 = false;
            var tree = Art("Tree", t);
            tree.transform.localPosition = new Vector3(-6f, 2.5f, 0f);
            // Lit by the Normal lighting model, which Build gives a MoveY and distance range.
            tree.AddComponent<HalloLevelElement>().ModelName = HalloLevelMapLightingModel.ModelNames.Normal;
            return location;
        }

        /// <summary>Blank art: a sprite and its AnySprite.</summary>
        static GameObject Art(string name, Transform parent)
        {
            var art = KitScene.Art(name, parent);
            art.AddComponent<AnySprite>();
            return art;
        }

        static TextMeshProUGUI Hint(string name, Transform parent, string text)
        {
            var hint = KitScene.Make(name, parent).AddComponent<TextMeshProUGUI>();
            hint.text = text;
            return hint;
        }

        /// <summary>The map shown, or null.</summary>
        public static HalloLevelMapDisplayer Shown()
        {
            return UnityEngine.Object.FindObjectOfType<HalloLevelMapDisplayer>();
        }

        /// <summary>The screen point (pixels) of a map object.</summary>
        public static Vector2 ScreenPoint(Component thing)
        {
            // Projects through the map camera; Shown must not be null, so callers check it first.
            return Shown().mapCamera.WorldToScreenPoint(thing.transform.position);
        }

        static bool OnScreen(Component thing)
        {
            // Only the horizontal position counts, as the map scrolls sideways: a button at x -5
            // px or beyond the screen width is off screen.
            float x = ScreenPoint(thing).x;
            return x >= 0f && x <= Screen.width;
        }

        [Command("map", "map: opens the level map (presses the Map button of the page shown)")]
        static void MapCommand(string[] args)
        {
            // Hands the press to the generic command, so whichever shown page has a Map button
            // opens the map.
            Host.Run("press Map");
        }

        [Command("mapdrag", "mapdrag dx: drags the map dx pixels sideways (negative: toward later levels) and lets it glide")]
        static void DragCommand(string[] args)
        {
            var map = Shown();
            if (map == null)
            {
                Console.WriteLine("The map is not shown.");
                return;
            }
            // Kept to report how far the camera moved.
            float from = map.mapCamera.transform.position.x;
            var centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
            // The drag starts at screen centre; a dx of -200 ends it 200 px to the left.
            Host.Drag(centre, centre + new Vector2(float.Parse(args[0]), 0f));
            // Steps frames until the glide's inertia is zero, stopping after 90 frames at most so
            // the command always returns.
            for (int i = 0; i < 90 && map.inertion != Vector2.zero; i++)
                Host.Frame();
            Console.WriteLine("Map: scrolled from x " + from.ToString("0.0") + " to x " + map.mapCamera.transform.position.x.ToString("0.0"));
        }

        [Command("mapclick", "mapclick n: clicks level n's button on the map (a centred level starts, another one scrolls to the centre)")]
        static void ClickCommand(string[] args)
        {
            int level = int.Parse(args[0]);
            var map = Shown();
            var button = map != null ? map.GetLevelButton(level) : null;
            // A button off screen is reported rather than clicked, as a player could not reach it
            // either.
            if (button == null || !OnScreen(button))
            {
                Console.WriteLine("Level " + level + "'s button is not on the screen.");
                return;
            }
            if (!button.GetComponent<Button>().interactable)
            {
                // Locked levels have a non-interactable button; one frame still passes before
                // returning.
                Console.WriteLine("Level " + level + " is locked: its button does not react.");
                Host.Frame();
                return;
            }
            // Invokes the click directly, then waits a second and settles so the level start or
            // the scroll to centre has finished before the next command.
            button.GetComponent<Button>().onClick.Invoke();
            Host.Wait(1f);
            KitScene.Settle();
        }

        /// <summary>Prints the levels on the still map's screen (* centred), and the hint shown, when they change.</summary>
        [Watcher]
        static void Watch()
        {
            var map = Shown();
            if (map == null)
            {
                shownMap = shownHint = null;
                return;
            }
            // Skips while the mouse is held, the map glides or animations play, so a drag does not
            // print every frame and only still states print.
            if (Input.GetMouseButton(0) || map.inertion != Vector2.zero || HorizontalLevelMapDisplayer.IsPlayingAnimations)
                return;
            // Gives lines such as "Map: 6, 7*, 8 locked"; destroyed buttons drop out through the
            // truth test on b, and the rest sort by level.
            KitScene.Show(ref shownMap, "Map: " + string.Join(", ", map.buttons.Where(b => b && OnScreen(b)).OrderBy(b => b.level)
                .Select(b => b.level + (map.IsLevelCentre((HorizontalLevelButton) b) ? "*" : "") + (LevelButton.IsLocked(b.level) ? " locked" : ""))));
            // A hint counts only when its object is active and fully opaque, so hints still fading
            // in are not printed.
            var hints = new[] { map.ClickOnCenteredLevel, map.TapOnCenteredLevel }.Where(h => h.gameObject.activeSelf && h.color.a >= 1f).ToArray();
            // Passes null when no hint shows, so the stored line is cleared and the next hint
            // prints again.
            KitScene.Show(ref shownHint, hints.Length > 0 ? "Map hint: " + string.Join(", ", hints.Select(h => h.text)) : null);
        }
    }
}
