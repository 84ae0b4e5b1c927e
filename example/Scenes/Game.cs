/*
 * Builds the match-three kit, the service and the UI of the game scene at orders 10 to 12, after
 * the framework's part. It also provides the object helpers the other parts build with: Make,
 * Root, UIObject, UIButton, Prefab, Page, Art and NewSprite. Prefabs live under an inactive root,
 * so only copies of them wake. The commands turn slot coordinates into screen points through
 * SlotPoint, play them with Host's mouse input, and then Settle runs frames until the field is
 * still. Board renders the field as letters, and Watch prints the page, question, level state and
 * the session's end through Show whenever a line changes.
 */
using System;
using System.Linq;
using System.Text;
using Union.Common;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The match-three kit's part of the game scene, after the framework's: the kit's assistants, the
    /// game camera on the main camera, the service with this machine's platform, the UI pages, the
    /// question, the debug panel, the UI autoplayer and the prefabs registered in Content under an
    /// inactive root. Commands play the field in slot coordinates (0 0 = bottom left); the watcher
    /// prints what the game did.
    /// </summary>
    public static class KitScene
    {
        /// <summary>Where the field lies, away from the framework's scene objects.</summary>
        public static readonly Vector3 FieldPosition = new Vector3(0f, -20f, 0f);

        /// <summary>The inactive root of the prefabs: they never wake, their copies do.</summary>
        public static Transform Prefabs { get; private set; }

        /// <summary>The UI module: its CPanel children are the pages.</summary>
        public static Transform Pages { get; private set; }

        /// <summary>Blank art for every sprite the scene's objects reference.</summary>
        public static Sprite Blank { get; private set; }

        /// <summary>Tints per ItemColor number, for SetSpriteColor.</summary>
        public static readonly Color[] ChipColors =
        {
            Color.white, Color.gray, Color.white, new Color(0.6f, 0.2f, 0.8f), Color.red, Color.green, Color.blue,
            Color.yellow, new Color(1f, 0.5f, 0f)
        };

        /// <summary>
        /// The last page, level state and question lines printed. BuildKit clears them so a restart
        /// prints afresh.
        /// </summary>
        static string shownPage, shownState, shownQuestion;
        /// <summary>
        /// The session whose end was printed. Comparing by reference prints each session's end
        /// once.
        /// </summary>
        static SessionInfo shownEnd;

        /// <summary>
        /// Order 10, after Framework (0), so the camera tagged MainCamera already exists and is
        /// active.
        /// </summary>
        [ScenePart("game", 10)]
        static void BuildKit()
        {
            shownPage = shownState = shownQuestion = null;
            shownEnd = null;
            Blank = NewSprite("Blank");
            // The root is deactivated before any prefab is parented to it, so no prefab component
            // ever wakes.
            Prefabs = new GameObject("Prefabs").transform;
            Prefabs.gameObject.SetActive(false);

            // The kit sits at FieldPosition (0, -20, 0), below the framework's objects at the
            // origin.
            var kit = Root("Kit", FieldPosition);
            kit.AddComponent<Project>().slot_offset = 1f;
            kit.AddComponent<FieldAssistant>();
            kit.AddComponent<SessionAssistant>();
            kit.AddComponent<ALVAVOLevelAssistant>().FirstPage = "FirstPage";
            // FindGameObjectWithTag finds only active objects; Framework.Build woke the camera at
            // its end.
            GameObject.FindGameObjectWithTag("MainCamera").AddComponent<GameCamera>();

            Prefab<HalloMatchThreeSwapRule>("HalloMatchThreeSwapRule").IconRangeMax = 2;
            Prefab<MatchThreeSwapRule>("MatchThreeSwapRule");
            // Six chip prefabs, one per colour, each tinted by ChipColors at its ItemColor number.
            foreach (ItemColor color in new[] { ItemColor.Red, ItemColor.Green, ItemColor.Blue, ItemColor.Yellow, ItemColor.Purple, ItemColor.Orange })
            {
                var chip = Prefab<SimpleChip>("SimpleChip" + color);
                chip.color = color;
                var sprite = chip.gameObject.AddComponent<SpriteRenderer>();
                sprite.sprite = Blank;
                sprite.color = ChipColors[(int) color];
                chip.gameObject.AddComponent<SetSpriteColor>().colors = ChipColors;
            }
            var counter = Prefab<TargetCounterColor>("TargetCounterColor");
            counter.label = Make("Label", counter.transform).AddComponent<Text>();
            counter.nodeTarget = Make("Icon", counter.transform).AddComponent<Image>().transform; // after the Image: its RectTransform
            counter.nodeTarget.GetComponent<Image>().sprite = Blank;
            counter.nodeTarget.gameObject.AddComponent<SetSpriteColor>().colors = ChipColors;
            // The kit root is woken only after its components and prefabs are in place.
            kit.SetActive(true);
        }

        /// <summary>
        /// Order 11, after BuildKit, because the rule helper goes under the Prefabs root.
        /// </summary>
        [ScenePart("game", 11)]
        static void BuildService()
        {
            var serviceObject = Root("Service", Vector3.zero);
            var service = serviceObject.AddComponent<HalloService>();
            // The platform object is named after Globals.Platform and lists only that platform.
            var platform = Make(Globals.Platform.ToString(), serviceObject.transform).AddComponent<ALVAVOServicePlatform>();
            platform.Platforms = new[] { Globals.Platform };
            service.DefaultLevelRuleHelper = Make("LevelRuleHelper", Prefabs).AddComponent<LevelRuleHelper>();
            // Indices 0, 1 and 2, as many as ClickScene's three icon sets.
            service.DefaultLevelRuleHelper.IconSetIndices = new[] { 0, 1, 2 };
            service.CreatedLevelRuleHelpers = Make("LevelRuleHelpers", serviceObject.transform).transform;
            ServiceScene.Configure(service);
            serviceObject.SetActive(true);
        }

        [ScenePart("game", 12)]
        static void BuildUI()
        {
            var ui = Root("UI", Vector3.zero);
            // The module is the parent of every page and the UI assistant's only module here.
            var module = Make("Pages", ui.transform).AddComponent<CPanel>();
            Pages = module.transform;
            ui.AddComponent<UIAssistant>().UImodules.Add(module);
            ui.AddComponent<UIAutoplayer>().Pages = Pages;

            var first = Page("FirstPage");
            // Selects the user's level, capped at the last design's number: a user at level 20
            // with 15 designs gets design 15.
            var play = UIButton("Play", first.transform, () => LevelAssistant.SelectDesign(Mathf.Min(CurrentUser.main.level, LevelAssistant.main.designs.Last().number)));
            first.gameObject.AddComponent<UIAutoplayerPage>().Buttons = new[] { new UIAutoplayerButton { Button = play } };

            var field = Page("Field");
            UIButton("Quit", field.transform, () => SessionAssistant.main.QuitTo("FirstPage"));
            // The goals preview shows the current level's targets.
            UIObject("Goals", field.transform).gameObject.AddComponent<TargetPanelPreview>().type = PreviewType.Current;
            var bar = UIObject("ScoreBar", field.transform);
            bar.sizeDelta = new Vector2(400f, 20f);
            // Three notches: Star1, Star2 and Star3, with StarType values 0, 1 and 2.
            for (int i = 0; i < 3; i++)
                UIObject("Star" + (i + 1), bar).gameObject.AddComponent<ScoreBarNotchRect>().star = (ScoreBarNotch.StarType) i;

            var question = Make("Question", ui.transform).AddComponent<QuestionByExit>();
            question.title = Make("Title", question.transform).AddComponent<Text>();
            question.question = Make("Text", question.transform).AddComponent<Text>();
            question.answerVertical = Make("Vertical", question.transform);
            // Three vertical answers and two horizontal ones, each a button with a Text label
            // child.
            question.answerButtons = Enumerable.Range(0, 3).Select(i => Answer(question.answerVertical.transform, i)).ToArray();
            question.answerHorizontal = Make("Horizontal", question.transform);
            question.answerButtonsHorizontal = Enumerable.Range(0, 2).Select(i => Answer(question.answerHorizontal.transform, i)).ToArray();
            question.exitButton = UIButton("Exit", question.transform, question.OnExit);

            Make("DebugPanel", ui.transform).AddComponent<DebugPanel>();
            ui.SetActive(true);
        }

        /// <summary>A new prefab: an object with a T under the inactive root, registered in Content by its name.</summary>
        public static T Prefab<T>(string name) where T : Component
        {
            // The prefab is made under the inactive root and registered in Content under its name.
            var prefab = Make(name, Prefabs).AddComponent<T>();
            Content.Register(prefab);
            return prefab;
        }

        /// <summary>A new hidden page: a CPanel under the UI module, shown by UIAssistant.ShowPage(name).</summary>
        public static CPanel Page(string name)
        {
            var page = UIObject(name, Pages).gameObject.AddComponent<CPanel>();
            // Pages start hidden.
            page.gameObject.SetActive(false);
            return page;
        }

        /// <summary>The screen point (pixels) of the slot's centre.</summary>
        public static Vector2 SlotPoint(int x, int y)
        {
            var slot = Slot.HasSlot(new int2(x, y));
            // A missing slot throws. Host.Run catches that and prints the message, and the command
            // stops before any input is made.
            if (slot == null)
                throw new ArgumentException("No slot at " + x + " " + y);
            // WorldToScreenPoint returns a Vector3; the conversion to Vector2 drops its depth.
            return GameCamera.camera.WorldToScreenPoint(slot.transform.position);
        }

        /// <summary>A new blank 64x64 sprite (the art) of that name.</summary>
        public static Sprite NewSprite(string name)
        {
            // At 64 pixels per unit, the 64 × 64 texture makes a 1 × 1 world-unit sprite pivoted
            // at its centre.
            var sprite = Sprite.Create(new Texture2D(64, 64), new Rect(0f, 0f, 64f, 64f), new Vector2(0.5f, 0.5f), 64f);
            sprite.name = name;
            return sprite;
        }

        /// <summary>A new object showing blank art (a SpriteRenderer).</summary>
        public static GameObject Art(string name, Transform parent)
        {
            var art = Make(name, parent);
            art.AddComponent<SpriteRenderer>().sprite = Blank;
            return art;
        }

        public static GameObject Make(string name, Transform parent)
        {
            var gameObject = new GameObject(name);
            // With false, the local values are kept, so a new child sits at its parent's origin.
            if (parent != null)
                gameObject.transform.SetParent(parent, false);
            return gameObject;
        }

        /// <summary>A new root object, inactive until the scene part wakes it.</summary>
        public static GameObject Root(string name, Vector3 position)
        {
            var gameObject = Make(name, null);
            gameObject.transform.position = position;
            // Roots start inactive; the part that made them wakes them once they are filled.
            gameObject.SetActive(false);
            return gameObject;
        }

        public static RectTransform UIObject(string name, Transform parent)
        {
            var gameObject = new GameObject(name);
            // The RectTransform is added before parenting, so the object is a UI rect from the
            // start.
            var rect = gameObject.AddComponent<RectTransform>();
            rect.SetParent(parent, false);
            return rect;
        }

        public static Button UIButton(string name, Transform parent, UnityAction onClick)
        {
            var button = Make(name, parent).AddComponent<Button>();
            // A null action leaves the button without a listener.
            if (onClick != null)
                button.onClick.AddListener(onClick);
            return button;
        }

        static Button Answer(Transform parent, int index)
        {
            var button = Make("Answer" + index, parent).AddComponent<Button>();
            Make("Label", button.transform).AddComponent<Text>();
            return button;
        }

        /// <summary>Runs frames until the field is still (by default: the rule waits, no chip moves or is destroyed, or no session plays) for three frames; a minute at most.</summary>
        public static void Settle(Func<bool> isStill = null)
        {
            // At most 1800 frames, which is 60 s at 30 frames per second. It stops after 3 still
            // frames in a row, and any frame that is not still resets the count: still, still,
            // moving starts over at 0.
            for (int i = 0, still = 0; i < 1800 && still < 3; i++)
            {
                Host.Frame();
                // A caller's test, if given, replaces IsStill.
                still = (isStill ?? IsStill)() ? still + 1 : 0;
            }
        }

        static bool IsStill()
        {
            SessionInfo session = SessionInfo.current;
            // With no session, one not playing, or no rule, there is nothing to wait for.
            if (session == null || !session.isPlaying || !session.rule)
                return true;
            // The field is still when the rule waits, every chip sits at its slot's local origin,
            // and no content is being destroyed.
            return session.rule.GetMode() == PlayingMode.Wait
                && Slot.all.Values.All(s => !s.chip || s.chip.transform.localPosition == Vector3.zero)
                && ILiveContent.GetAll<ISlotContent>(c => c.destroying).Count == 0;
        }

        /// <summary>The field as text, top row first: a chip's colour letter, else the first letter of the content's shortName (or name) in lower case; '-' empty slot, '.' no slot.</summary>
        public static string Board()
        {
            SessionInfo session = SessionInfo.current;
            if (session == null)
                return "No level is played." + Environment.NewLine;
            var text = new StringBuilder();
            // Rows go from height-1 down to 0, so the top row prints first.
            for (int y = session.design.height - 1; y >= 0; y--)
            {
                for (int x = 0; x < session.design.width; x++)
                {
                    var slot = Slot.HasSlot(new int2(x, y));
                    var content = slot != null ? slot.GetCurrentContent() : null;
                    if (slot == null)
                        text.Append('.');
                    else if (content == null)
                        text.Append('-');
                    else if (content.colored != null && content.colored.color > ItemColor.Universal)
                        text.Append(content.colored.color.ToString()[0]);
                    else
                        text.Append(char.ToLower((string.IsNullOrEmpty(content.shortName) ? content.name : content.shortName)[0]));
                }
                text.AppendLine();
            }
            return text.ToString();
        }

        [Command("level", "level n: starts level n, picked from the first page")]
        static void LevelCommand(string[] args)
        {
            int number = int.Parse(args[0]);
            // An unknown level number prints a message and leaves the game as it is.
            if (LevelAssistant.main.GetDesign(number) == null)
            {
                Console.WriteLine("No level " + number + ".");
                return;
            }
            // The level is chosen from the first page, as the Play button would.
            UIAssistant.main.ShowPage("FirstPage");
            LevelAssistant.SelectDesign(number);
            Settle();
        }

        [Command("drag", "drag x1 y1 x2 y2: drags from one slot to another (slot coordinates, 0 0 = bottom left)")]
        static void DragCommand(string[] args)
        {
            // Four numbers are expected: the from slot x, y, then the to slot x, y.
            int[] a = args.Select(int.Parse).ToArray();
            Host.Drag(SlotPoint(a[0], a[1]), SlotPoint(a[2], a[3]));
            Settle();
        }

        [Command("tap", "tap x y: taps a slot (slot coordinates)")]
        static void TapCommand(string[] args)
        {
            Host.Click(SlotPoint(int.Parse(args[0]), int.Parse(args[1])));
            Settle();
        }

        [Command("board", "board: prints the field, top row first (R G B Y P O chip colours, - empty, . no slot)")]
        static void BoardCommand(string[] args)
        {
            Console.Write(Board());
        }

        [Command("answer", "answer n: clicks answer n (0 = the first) of the question shown")]
        static void AnswerCommand(string[] args)
        {
            int n = int.Parse(args[0]);
            var question = Question.main;
            // The answer must be in range and active while the question waits; otherwise nothing
            // is clicked.
            if (question == null || !question.Wait() || n < 0 || n >= question.answerButtons.Length || !question.answerButtons[n].gameObject.activeInHierarchy)
            {
                Console.WriteLine("No answer " + n + " is shown.");
                return;
            }
            question.answerButtons[n].onClick.Invoke();
            Host.Frame();
        }

        [Command("ai", "ai: the debug panel starts the AI player that suits the level")]
        static void AICommand(string[] args)
        {
            // A frame runs whether or not an AI player was started.
            if (!DebugPanel.main.StartAI())
                Console.WriteLine("No AI player suits the level.");
            Host.Frame();
        }

        [Command("autoplayer", "autoplayer on|off: switches the UI autoplayer on (and starts it) or off")]
        static void AutoplayerCommand(string[] args)
        {
            var autoplayer = UnityEngine.Object.FindObjectOfType<UIAutoplayer>();
            bool on = args[0] == "on";
            // Switching on from off first sets IsOn and calls Start.
            if (on && !autoplayer.IsOn)
            {
                autoplayer.IsOn = true;
                autoplayer.Start();
            }
            // StartAutoplaying is called only while IsOn is set and IsStarted differs from the
            // request. Turning on from off therefore calls it after Start, and turning off a
            // started autoplayer also calls it before IsOn is cleared.
            if (autoplayer.IsOn && autoplayer.IsStarted != on)
                autoplayer.StartAutoplaying();
            autoplayer.IsOn = on;
            Console.WriteLine("Autoplayer: " + (UIAutoplayer.IsAutoplayingForFullGame ? "on, started" : "off"));
            Host.Frame();
        }

        [Command("restart", "restart: quits and starts the program again (the saved PlayerPrefs stay)")]
        static void RestartCommand(string[] args)
        {
            // The game scene is started again, and every part rebuilds and resets its watcher
            // fields.
            Host.Start("game");
        }

        /// <summary>Prints the page shown, the question asked, the score, moves and goals when they change (the field still), and the session's end.</summary>
        [Watcher]
        static void Watch()
        {
            // Nothing is printed until BuildUI has set Pages.
            if (Pages == null)
                return;
            var page = UIAssistant.main.GetCurrentPage();
            // With no page shown, the stored line becomes null without printing, so the next page
            // prints even if it is the same one.
            Show(ref shownPage, page != null ? "Page: " + page.name : null);
            var question = Question.main;
            Show(ref shownQuestion, question != null && question.Wait()
                ? "Question: " + question.title.text + " - " + question.question.text + " " + string.Join(", ", question.answerButtons
                    .Where(b => b.gameObject.activeSelf).Select((b, i) => i + " = " + b.GetComponentInChildren<Text>().text))
                : null);
            SessionInfo session = SessionInfo.current;
            // The level state prints only when the rule waits or the session has finished, not
            // while chips are moving.
            if (session == null || (!session.IsFinished && (session.rule == null || session.rule.GetMode() != PlayingMode.Wait)))
                return;
            Show(ref shownState, "Level " + session.level + ": score " + session.score + ", moves " + session.GetMovesCount()
                + string.Concat(session.GetGoals().Select(Goal)));
            if (session.IsFinished && shownEnd != session)
            {
                shownEnd = session;
                // A loss is reported as "no moves left" when the moves count is 0 or below; any
                // other end that is not a win is "ended".
                Console.WriteLine("Level " + session.level + (session.isWin ? " won" : session.GetMovesCount() <= 0 ? " lost: no moves left" : " ended")
                    + ", score " + session.score);
            }
        }

        static string Goal(ILevelGoal goal)
        {
            var colors = goal as ColorCollectionGoal;
            if (colors != null)
                return ", goal" + string.Concat(colors.colorTarget.Select(t => " " + t.Key + " " + Math.Max(0, t.Value)));
            // Other goals print their type name, plus "complete" once met.
            return ", " + goal.GetType().Name + (goal.IsComplete() ? " complete" : "");
        }

        /// <summary>Prints the line when it differs from the one shown last (nothing for an empty one).</summary>
        public static void Show(ref string shown, string line)
        {
            // Repeated lines are skipped, and a null or empty line is stored but not printed.
            if (line == shown)
                return;
            shown = line;
            if (!string.IsNullOrEmpty(line))
                Console.WriteLine(line);
        }
    }
}
