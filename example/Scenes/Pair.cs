/*
 * Builds the pair and evolve levels' prefabs and the Field page's dressing into the game scene,
 * then lets console commands and a watcher act on a running pair session. At build time it clears
 * the watcher's remembered lines and creates the rules, the chips with generated blank sprites,
 * the counter, the effect and the bars and backgrounds. During play, Rule() reads the current
 * session's rule. Pieces, Piece and VisiblePoint then turn slot coordinates into a point a touch
 * reaches, which piece and pull turn into a click or a mouse drag. Settle runs frames until
 * IsStill holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Union.Visuals;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The pair and evolve levels' part of the game scene: the three rule prefabs (one per Type), the
    /// evolve chips with their colours and steps (blank sprites of a size), the coin, the goal
    /// counter, the collection effect, and the field dressing of the Field page (grouped field root
    /// with its bars, the field area and its backgrounds). The pieces lie free on the field, so
    /// `piece` and `pull` reach them by the slot of their chip (as `pieces` lists them).
    /// </summary>
    public static class PairScene
    {
        /// <summary>
        /// Each colour gets its own full step list in Chip, so the pair and grow prefabs each carry
        /// 6 × 4 steps.
        /// </summary>
        static readonly ItemColor[] Colors = { ItemColor.Red, ItemColor.Green, ItemColor.Blue, ItemColor.Yellow, ItemColor.Purple, ItemColor.Orange };

        /// <summary>
        /// The text each watcher line last showed, handed by ref to KitScene.Show; null stands for
        /// nothing shown.
        /// </summary>
        static string shownState, shownHint, shownSelection, shownDressing;

        [ScenePart("game", 40)]
        static void BuildPair()
        {
            // Cleared so that a rebuilt scene does not start from the previous build's shown
            // lines.
            shownState = shownHint = shownSelection = shownDressing = null;
            // The three rule prefabs are identical except for their name and Type.
            Rule("HalloMatchPairRule", MatchPairEvolveRule.Types.MatchingPair);
            Rule("HalloEvolveRule", MatchPairEvolveRule.Types.Evolving);
            Rule("HalloMatchHalvesRule", MatchPairEvolveRule.Types.MatchingHalves);
            // Picture variants (with halves) for pairs; growing sizes for evolving.
            Chip("EvolveChipPair", "O", Colors, new[] { V(100, 100), V(120, 80), V(80, 120), V(110, 110) }, true, 1);
            // Grow steps are squares from 60 to 120, so only the 60-wide first step is below 70
            // and gets IsMini; no pair step is below 70.
            Chip("EvolveChipGrow", "E", Colors, new[] { V(60, 60), V(80, 80), V(100, 100), V(120, 120) }, false, 1);
            // One yellow 50 × 50 step worth 10, so the coin's step is mini; IsCoin is set on the
            // prefab that Chip returns.
            Chip("EvolveCoin", "C", new[] { ItemColor.Yellow }, new[] { V(50, 50) }, false, 10).IsCoin = true;

            // The label sits inside CounterObject, while the icon hangs directly under the counter
            // and only its transform is kept as nodeTarget.
            var counter = KitScene.Prefab<EvolveChipsTargetCounter>("EvolveChipsTargetCounter");
            counter.CounterObject = KitScene.Make("Counter", counter.transform);
            counter.label = KitScene.Make("Label", counter.CounterObject.transform).AddComponent<Text>();
            counter.nodeTarget = KitScene.Make("Icon", counter.transform).transform;
            var effect = KitScene.Prefab<EvolveChipCollectionEffect>("EvolveChipCollectionEffect");
            effect.icon = KitScene.Make("Icon", effect.transform).AddComponent<SpriteRenderer>();
            effect.icon.sprite = KitScene.Blank;
            BuildDressing();
        }

        static Vector2 V(int width, int height)
        {
            return new Vector2(width, height);
        }

        /// <summary>
        /// Every rule gets the same hint pose (offset 0.05 up, scale 1.1, rotation 5), two particle
        /// systems for collecting and a sound component.
        /// </summary>
        static void Rule(string name, MatchPairEvolveRule.Types type)
        {
            var rule = KitScene.Prefab<HalloMatchPairEvolveRule>(name);
            rule.Type = type;
            rule.HighlightOffset = new Vector2(0f, 0.05f);
            rule.HighlightScale = 1.1f;
            rule.HighlightRotation = 5f;
            rule.CollectingPx = KitScene.Make("CollectingPx", rule.transform).AddComponent<ParticleSystem>();
            rule.CollectingMiniPx = KitScene.Make("CollectingMiniPx", rule.transform).AddComponent<ParticleSystem>();
            rule.CollectPxScale = 1f;
            rule.gameObject.AddComponent<ContentSound>();
        }

        /// <summary>A blank sprite of that size in pixels (100 pixels a unit, as EvolveChip.Size reads it).</summary>
        static Sprite Blank(float width, float height)
        {
            // Every size passed here is whole (100, 120, 80, 110 and their halves 50, 60, 40, 55),
            // so the int cast loses nothing; with a pivot at the centre and 100 pixels a unit, a
            // 100 × 100 sprite is one unit wide.
            return Sprite.Create(new Texture2D((int) width, (int) height), new Rect(0f, 0f, width, height), new Vector2(0.5f, 0.5f), 100f);
        }

        /// <summary>
        /// Builds the chip hierarchy Icon → Base and Shadow, then one colour entry per colour, each
        /// holding one step per size with fresh blank sprites and the same score.
        /// </summary>
        static EvolveChip Chip(string name, string shortName, ItemColor[] colors, Vector2[] sizes, bool halves, int score)
        {
            var chip = KitScene.Prefab<EvolveChip>(name);
            chip.shortName = shortName;
            chip.gameObject.AddComponent<ContentAnimator>().clips.Add(new ContentAnimator.Clip { name = "Destroying", length = 0.2f });
            chip.gameObject.AddComponent<ContentSound>();
            chip.IconContainer = KitScene.Make("Icon", chip.transform).AddComponent<PureSprite>();
            chip.BaseSprite = KitScene.Make("Base", chip.IconContainer.transform).AddComponent<PureSprite>();
            chip.ShadowSprite = KitScene.Make("Shadow", chip.IconContainer.transform).AddComponent<PureSprite>();
            chip.ShadowOffset = new Vector2(0.05f, -0.05f);
            // Example: for the pair chip's 100 × 100 step, the halves are two 50 × 100 sprites
            // offset by −0.25 and +0.25 units (100 / 400), so each half's centre sits a quarter
            // unit from the chip's centre.
            chip.Colors = colors.Select(color => new EvolveChipColor
            {
                Color = color,
                Steps = sizes.Select(size => new EvolveChipStep
                {
                    BaseSprite = Blank(size.x, size.y),
                    ShadowSprite = Blank(size.x, size.y),
                    Score = score,
                    IsMini = size.x < 70,
                    Halves = halves ? new EvolveChipStepHalves
                    {
                        Base1Sprite = Blank(size.x / 2f, size.y),
                        Base2Sprite = Blank(size.x / 2f, size.y),
                        Base1Offset = new Vector2(-size.x / 400f, 0f),
                        Base2Offset = new Vector2(size.x / 400f, 0f),
                    } : null,
                }).ToArray(),
            }).ToArray();
            return chip;
        }

        /// <summary>The Field page's bars under a grouped field root, the field area and the backgrounds it picks.</summary>
        static void BuildDressing()
        {
            var field = KitScene.Pages.Find("Field");
            var area = KitScene.UIObject("FieldArea", field).gameObject.AddComponent<GroupedFieldArea>();
            // 1920 × 1080, the same as the canvas scaler's reference resolution in
            // ServiceScene.Configure.
            area.ScreenRect = new Rect(0f, 0f, 1920f, 1080f);
            area.FieldBGContainer = KitScene.Make("FieldBG", null);
            // Three plain backgrounds plus one each for pair and evolve levels, all built as
            // prefabs by Background.
            area.NormalBGs = new[] { Background("NormalBG0"), Background("NormalBG1"), Background("NormalBG2") };
            area.MatchPairBG = Background("MatchPairBG");
            area.EvolveBG = Background("EvolveBG");
            var root = KitScene.UIObject("FieldRoot", field).gameObject.AddComponent<GroupedFieldRoot>();
            root.FieldArea = area;
            root.TopBarNormal = KitScene.UIObject("TopBar", root.transform).gameObject;
            root.TopBarEvolve = KitScene.UIObject("TopBarEvolve", root.transform).gameObject;
            // Each mode gets a filter keyed "EvolveMenu." plus the mode, for example
            // "EvolveMenu.PairMatching", with its Title child inactive and Deactivate as the
            // default; Active later names the filters whose Title is active.
            foreach (string mode in new[] { "PairMatching", "EvolvingSweet", "HalvesMaching" })
            {
                var filter = KitScene.UIObject(mode, root.TopBarEvolve.transform).gameObject.AddComponent<FilterByLevelRule>();
                filter.Filter = "EvolveMenu." + mode;
                filter.FilteredObject = KitScene.UIObject("Title", filter.transform).gameObject;
                filter.FilteredObject.SetActive(false);
                filter.DefaultAction = FilterByLevelRule.Actions.Deactivate;
            }
            root.BottomBar = KitScene.UIObject("Boosters", root.transform).gameObject;
            root.BottomBarEvolve = KitScene.UIObject("BottomBarEvolve", root.transform).gameObject;
        }

        /// <summary>A background prefab with a narrow (portrait) and a wide (landscape) variation.</summary>
        static GameObject Background(string name)
        {
            var background = KitScene.Make(name, KitScene.Prefabs);
            // 800 is below 1000 and gives the Narrow child; 2400 gives Wide. Both start inactive.
            foreach (var width in new[] { 800f, 2400f })
            {
                var variation = KitScene.Art(width < 1000f ? "Narrow" : "Wide", background.transform);
                variation.AddComponent<GroupedFieldAreaBGVariation>().FieldBGWidthMax = width;
                variation.SetActive(false);
            }
            return background;
        }

        /// <summary>
        /// Null outside a playing session, or when the session's rule is not a MatchPairEvolveRule.
        /// </summary>
        static MatchPairEvolveRule Rule()
        {
            SessionInfo session = SessionInfo.current;
            return session != null && session.isPlaying ? session.rule as MatchPairEvolveRule : null;
        }

        /// <summary>The dealt pieces, front-most first.</summary>
        public static List<EvolveChipPlace> Pieces()
        {
            var rule = Rule();
            if (rule == null)
                return new List<EvolveChipPlace>();
            // Sorted by Order from high to low. With no rule, the list is empty, so the commands
            // print nothing and Piece throws.
            return rule.GetPlaces(MatchPairEvolveRule.GetPlacesFilters.Chip | MatchPairEvolveRule.GetPlacesFilters.OnPlace)
                .OrderByDescending(p => p.Order).ToList();
        }

        /// <summary>The piece whose chip lies in the slot at x y.</summary>
        static EvolveChipPlace Piece(int x, int y)
        {
            // Chips without a slot are skipped; if two pieces share a slot, the front-most one
            // wins.
            var place = Pieces().FirstOrDefault(p => p.Chip.slot != null && p.Chip.slot.position == new int2(x, y));
            if (place == null)
                throw new ArgumentException("No piece of slot " + x + " " + y);
            return place;
        }

        /// <summary>The world point of the piece nearest its centre where a touch on the screen reaches it (nothing above it there), or null when it is covered.</summary>
        public static Vector2? VisiblePoint(EvolveChipPlace place)
        {
            var collider = place.Chip.Collider;
            if (collider == null)
                return null;
            // The candidates are the centre, then eight rings at 1/9 to 8/9 of the way to each
            // collider point. A four-point collider gives 1 + 8 × 4 = 33 points, tried from the
            // centre outward; the corners themselves are never tried.
            Vector2 center = collider.transform.position;
            var corners = collider.points.Select(p => (Vector2) collider.transform.TransformPoint(p)).ToArray();
            var points = new List<Vector2> { center };
            for (int i = 1; i <= 8; i++)
                points.AddRange(corners.Select(c => Vector2.Lerp(center, c, i / 9f)));
            foreach (var point in points)
            {
                var screen = ScreenPoint(point);
                // Points that fall off the screen could not be tapped, so they are skipped.
                if (screen.x < 0f || screen.y < 0f || screen.x > Screen.width || screen.y > Screen.height)
                    continue;
                // A zero-direction ray tests only that point. The point counts only when the first
                // collider reported there belongs to this same place.
                var hit = Physics2D.Raycast(point, Vector2.zero);
                if (hit.transform != null && EvolveChip.GetChipPlaceFromColliderT(hit.transform) == place)
                    return point;
            }
            return null;
        }

        static Vector2 ScreenPoint(Vector2 world)
        {
            return GameCamera.camera.WorldToScreenPoint(world);
        }

        static string Describe(EvolveChipPlace place)
        {
            var chip = place.Chip;
            // Example: "2 3 Red step 1 half 2 target"; a coin reads "0 0 Yellow coin", with no
            // step, half or target text, because the ternary covers all three.
            return chip.slot.position.x + " " + chip.slot.position.y + " " + chip.color + (chip.IsCoin ? " coin" : " step " + place.StepIndex
                + (chip.HalfSide > 0 ? " half " + chip.HalfSide : "") + (chip.IsTarget ? " target" : ""));
        }

        /// <summary>Runs frames until no piece joins, evolves or is collected and the rule waits (or the session is over); a minute at most.</summary>
        public static void Settle()
        {
            KitScene.Settle(() => IsStill(Rule()));
        }

        static readonly EvolveChip.Actions[] Moving = { EvolveChip.Actions.PrepareJoining, EvolveChip.Actions.Joining, EvolveChip.Actions.Evolving, EvolveChip.Actions.Collecting, EvolveChip.Actions.CoinCollecting };

        static bool IsStill(MatchPairEvolveRule rule)
        {
            // A null rule counts as still, so Settle returns at once off pair levels. Otherwise
            // the rule must wait, no chip may be in a Moving action or destroying, and no active
            // CollectionEffect may be left.
            return rule == null || rule.GetMode() == PlayingMode.Wait
                && !ILiveContent.GetAll<EvolveChip>(c => Moving.Contains(c.Action) || c.destroying).Any()
                && UnityEngine.Object.FindObjectsOfType<CollectionEffect>(false).Length == 0;
        }

        [Command("pieces", "pieces: lists the pieces of a pair level, front-most first, by the slot of their chip (x y), colour and step")]
        static void PiecesCommand(string[] args)
        {
            foreach (var place in Pieces())
                Console.WriteLine("  " + Describe(place) + (VisiblePoint(place) == null ? ", covered" : ""));
        }

        [Command("piece", "piece x y: taps the piece of slot x y where it shows (selects it, joins it with the selected one, or collects a coin)")]
        static void PieceCommand(string[] args)
        {
            // A missing or non-numeric argument throws from int.Parse.
            var place = Piece(int.Parse(args[0]), int.Parse(args[1]));
            var point = VisiblePoint(place);
            if (point == null)
            {
                Console.WriteLine("The piece is covered.");
                return;
            }
            Host.Click(ScreenPoint(point.Value));
            Settle();
        }

        [Command("pull", "pull x1 y1 x2 y2: drags the piece of slot x1 y1 onto the piece of slot x2 y2 and lets it go there")]
        static void PullCommand(string[] args)
        {
            // Four integers are read; any further arguments are ignored.
            int[] a = args.Select(int.Parse).ToArray();
            var place = Piece(a[0], a[1]);
            var from = VisiblePoint(place);
            var onto = VisiblePoint(Piece(a[2], a[3]));
            if (from == null || onto == null)
            {
                Console.WriteLine("A piece is covered.");
                return;
            }
            // The grabbed point keeps its offset from the centre: the piece's centre comes to rest over the other's point.
            Vector2 to = onto.Value + (from.Value - (Vector2) place.Chip.Collider.transform.position);
            Input.mousePosition = ScreenPoint(from.Value);
            // The button goes down at the start point before the first frame, so the press
            // registers on the grabbed piece.
            Input.SetMouseButton(0, true);
            Host.Frame();
            // Thirty frames follow: frames 1–10 move a tenth of the way each (Min caps i / 10 at
            // 1), and frames 11–30 hold at the target before release.
            for (int i = 1; i <= 30; i++)
            {
                Input.mousePosition = ScreenPoint(Vector2.Lerp(from.Value, to, Mathf.Min(1f, i / 10f)));
                Host.Frame();
            }
            Input.SetMouseButton(0, false);
            Host.Frame();
            Settle();
        }

        /// <summary>On a pair level: the pieces, coins and targets left, the hint and the selection as they change; the Field page's dressing.</summary>
        [Watcher]
        static void Watch()
        {
            var rule = Rule();
            if (rule != null && IsStill(rule))
            {
                // A negative target counter shows as 0.
                KitScene.Show(ref shownState, "Pieces " + rule.GetChipCounter() + ", coins " + rule.GetCoinCounter() + ", targets left " + Math.Max(0, rule.GetTargetCounter()));
                // Highlighted places whose object or chip is already destroyed fail Unity's bool
                // check and are left out.
                KitScene.Show(ref shownHint, rule.isHighlighting ? "Hint: " + string.Join(", ", rule.highlightingChipPlaces.Where(p => p && p.Chip).Select(Describe)) : null);
                var selected = Pieces().FirstOrDefault(p => rule.IsSelected(p));
                KitScene.Show(ref shownSelection, selected != null ? "Selected: " + Describe(selected) : null);
            }
            // The dressing line does not depend on a pair rule; it shows whenever a grouped field
            // root is active.
            var root = GroupedFieldRoot.current;
            if (root != null && root.gameObject.activeInHierarchy)
            {
                // Only active variations are found, and the first is printed as its parent's name
                // plus its own, for example "EvolveBG Wide".
                var background = root.FieldArea.FieldBGContainer.GetComponentsInChildren<GroupedFieldAreaBGVariation>().FirstOrDefault();
                KitScene.Show(ref shownDressing, "Field: top bar " + Active(root.TopBarNormal, root.TopBarEvolve) + ", bottom bar " + Active(root.BottomBar, root.BottomBarEvolve)
                    + ", background " + (background != null ? background.transform.parent.name + " " + background.name : "none"));
            }
        }

        static string Active(params GameObject[] bars)
        {
            // Each active bar is named with its active filtered titles appended, for example
            // "TopBarEvolve PairMatching". Two active bars are joined with " + ", and none gives
            // "none".
            var shown = bars.Where(b => b.activeSelf).Select(b => b.name + string.Concat(b.GetComponentsInChildren<FilterByLevelRule>()
                .Where(f => f.FilteredObject.activeSelf).Select(f => " " + f.name))).ToArray();
            return shown.Length > 0 ? string.Join(" + ", shown) : "none";
        }
    }
}
