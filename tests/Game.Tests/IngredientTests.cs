using System;
using System.Linq;
using Example;
using Xunit;
using Yurowm.GameCore;

namespace Game.Tests
{
    /// <summary>
    /// Ingredient levels (issue 6) through the example's game scene and its typed commands: level 7,
    /// two multi-icon ingredients at (1, 6) and (1, 5) on a path down column 1, right along row 3 and
    /// down column 3 to the holder at (3, 0), IngredientStraightChipPhysic.
    /// </summary>
    public class IngredientTests : GameTest
    {
        static MultiIconIngredientsGoal Goal
        {
            get { return Session.GetGoal<MultiIconIngredientsGoal>(); }
        }

        /// <summary>Puts a new ingredient (the level's prefab) into each slot given.</summary>
        static IChip[] AddIngredients(params int[] xy)
        {
            for (int i = 0; i < xy.Length; i += 2)
                FieldAssistant.main.Add(Content.GetPrefab<IChip>("Ingredient"), new int2(xy[i], xy[i + 1]));
            return Enumerable.Range(0, xy.Length / 2).Select(i => At(xy[2 * i], xy[2 * i + 1]).chip).ToArray();
        }

        /// <summary>Repaints the simple chips with colour (x + 2y) % 5 of RGBYP (no line, no move) but for the changes ("x y C, ..."); checks the board after.</summary>
        static void Paint(string changes)
        {
            var colors = changes.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(c => c.Split(' ', StringSplitOptions.RemoveEmptyEntries))
                .ToDictionary(c => new int2(int.Parse(c[0]), int.Parse(c[1])), c => c[2][0]);
            foreach (var slot in Slot.all.Values.Where(s => s.chip is SimpleChip))
            {
                char letter = colors.TryGetValue(slot.position, out char c) ? c : "RGBYP"[(slot.position.x + 2 * slot.position.y) % 5];
                ((SimpleChip) slot.chip).Repaint(ColorOf(letter));
            }
            Assert.DoesNotContain(Slot.all.Values, s => ((MatchThreeSwapRule) Session.rule).MatchAnaliz(s) != null);
        }

        static int Steps(IChip ingredient)
        {
            var path = (IngredientPath) ingredient.slot.GetModifier(m => m is IngredientPath);
            return path != null ? path.DistanceToHolder : 0;
        }

        /// <summary>The collecting board: ingredients added at (3, 2) and (3, 3) (or only (3, 2)); `drag 4 0 4 1` lines up R R R at (2..4, 1) below them.</summary>
        static IChip[] CollectingBoard(bool both = true)
        {
            var added = both ? AddIngredients(3, 2, 3, 3) : AddIngredients(3, 2);
            Paint("2 1 R, 4 0 R, 1 2 P");
            return added;
        }

        /// <summary>Runs frames until the condition holds (a minute at most), checking after each that no ingredient got farther from the holder.</summary>
        static void FramesUntil(Func<bool> condition, params IChip[] ingredients)
        {
            var steps = ingredients.Select(Steps).ToArray();
            for (int i = 0; i < 1800 && !condition(); i++)
            {
                Host.Frame();
                for (int n = 0; n < ingredients.Length; n++)
                    if (ingredients[n] != null && ingredients[n].slot != null)
                    {
                        Assert.True(Steps(ingredients[n]) <= steps[n], "an ingredient stepped away from the holder");
                        steps[n] = Steps(ingredients[n]);
                    }
            }
            Assert.True(condition());
        }

        // Job 1: the goal's icon (5 % 3 = 2: Nut) is the chip's, the counter's and the collection
        // effect's; each ingredient that reaches the holder is collected and counted; 0 wins.
        [Fact]
        public void IngredientsReachingTheHolderAreCollectedWithTheGoalsIconAndWinTheLevel()
        {
            Start("game");
            LevelAssistant.main.GetDesign(7).Load().goals[0]["icon"].Int = 5;
            Run("level 7");
            var ingredients = CollectingBoard();
            Assert.All(ingredients.Select(c => ((MultiIconIngredientChip) c).GetIcon()), icon => Assert.Equal("Nut", IngredientScene.Icon(icon)));
            var counter = UnityEngine.Object.FindObjectOfType<TargetCounterMultiIconIngredient>();
            Assert.Equal("Nut", IngredientScene.Icon(counter));
            Assert.Equal("2", counter.label.text);

            Host.Drag(KitScene.SlotPoint(4, 0), KitScene.SlotPoint(4, 1));
            FramesUntil(() => Goal.count == 1, ingredients);
            Assert.Equal("Nut", IngredientScene.Icon(UnityEngine.Object.FindObjectOfType<MultiIconIngredientCollectionEffect>()));
            Assert.False(Session.IsFinished);
            KitScene.Settle();
            Assert.Equal(0, Goal.count);
            Assert.True(Session.isWin);
            Assert.Equal(29, Session.GetMovesCount());
            Assert.True(CurrentUser.main.GetLevelStatistic(7).bestScore > 0);
        }

        // Job 2: the holder's distances along the path; at the bend the ingredient steps right,
        // never back, while the chip above its next slot falls around it.
        [Fact]
        public void IngredientsStepAlongThePathTowardTheHolderWhileOtherChipsFallAroundIt()
        {
            Start("game");
            Run("level 7");
            var path = new[] { new int2(3, 1), new int2(3, 2), new int2(3, 3), new int2(2, 3), new int2(1, 3), new int2(1, 4), new int2(1, 5), new int2(1, 6) };
            Assert.Equal(Enumerable.Range(1, 8), path.Select(p => ((IngredientPath) Slot.HasSlot(p).GetModifier(m => m is IngredientPath)).DistanceToHolder));
            Assert.Equal(100 - 5 * 3, Goal.GetAssess(At(1, 0))); // up from (1, 0), (1, 3) scores first, 3 rows up: its neighbour (1, 4) leads to the ingredient at (1, 5)

            var ingredient = AddIngredients(1, 3)[0];
            Paint("3 3 Y, 4 4 Y"); // `drag 4 4 4 3` lines up Y Y Y at (2..4, 3)
            var above = At(3, 4).chip;
            Host.Drag(KitScene.SlotPoint(4, 4), KitScene.SlotPoint(4, 3));
            FramesUntil(() => ingredient.slot.position == new int2(3, 3), ingredient);
            Assert.Equal(new int2(4, 3), above.slot.position);

            Run("level 7");
            ingredient = AddIngredients(3, 3)[0];
            Paint("2 3 R"); // `drag 1 2 2 2` lines up R R R at (2, 2..4): (2, 3) behind it empties
            Host.Drag(KitScene.SlotPoint(1, 2), KitScene.SlotPoint(2, 2));
            FramesUntil(() => Session.GetMovesCount() == 29 && Session.rule.GetMode() == PlayingMode.Wait, ingredient);
        }

        // Job 3: a swap that would line up three, but puts an ingredient off its path, is refused
        // either way round; onto the path it is played.
        [Fact]
        public void SwapOfAnIngredientOffItsPathIsRefusedAndSpendsNothing()
        {
            Start("game");
            Run("level 7");
            var ingredient = At(1, 5).chip;
            Paint("1 4 B, 0 5 B"); // B at (1, 5) would line up with (0, 5), (2, 5) and with (1, 3), (1, 4)
            string board = KitScene.Board();
            Run("drag 1 5 2 5");
            Run("drag 2 5 1 5");
            Assert.Equal(board, KitScene.Board());
            Assert.Equal(30, Session.GetMovesCount());
            Assert.Same(ingredient, At(1, 5).chip);

            Run("drag 1 5 1 4");
            Assert.Equal(29, Session.GetMovesCount());
            Assert.True(Steps(ingredient) <= 6);
        }

        // Job 4: lost with an ingredient left, its counter shows Failed (and its number); lost with
        // the ingredients brought but another goal not met, it does not.
        [Fact]
        public void WhenTheLevelIsLostTheIngredientCounterShowsFailedUnlessItsGoalIsComplete()
        {
            Start("game");
            var design = LevelAssistant.main.GetDesign(7).Load();
            design.movesCount = design.movesCountAtStart = 1;
            Run("level 7");
            CollectingBoard(false);
            Run("drag 4 0 4 1");
            Assert.True(Session.IsFinished && !Session.isWin);
            Assert.Equal("YouLose", UIAssistant.main.GetCurrentPage().name);
            var counter = UnityEngine.Object.FindObjectOfType<TargetCounterMultiIconIngredient>();
            Assert.True(counter.GetComponent<ContentAnimator>().IsPlaying("Failed"));
            Assert.Equal("1", counter.label.text);
            Assert.True(counter.CounterObject.activeSelf);
            Assert.Equal("Cherry", IngredientScene.Icon(counter));

            design.goals[0]["count"].Int = 1;
            var colors = new LevelGoalInfo("ColorCollectionGoal");
            colors["Red"].Int = 99;
            design.goals.Add(colors);
            Run("level 7");
            CollectingBoard(false);
            Run("drag 4 0 4 1");
            Assert.True(Goal.IsComplete() && Session.IsFinished && !Session.isWin);
            Assert.Equal("YouLose", UIAssistant.main.GetCurrentPage().name);
            counter = UnityEngine.Object.FindObjectOfType<TargetCounterMultiIconIngredient>();
            Assert.False(counter.GetComponent<ContentAnimator>().IsPlaying("Failed"));
            Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<TargetCounter>().Length);
        }
    }
}
