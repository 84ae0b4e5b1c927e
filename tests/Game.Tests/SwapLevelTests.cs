using System;
using System.Collections.Generic;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;
using Yurowm.GameCore;

namespace Game.Tests
{
    /// <summary>
    /// Swap levels (issue 4) through the example's game scene and its typed commands: the swap
    /// rule, the AI players, resuming a saved session, the icon set helper and the score bar.
    /// </summary>
    public class SwapLevelTests : GameTest
    {
        /// <summary>Level 1's field (top row first) with colour (x + 2y) % 5: no line and no move.</summary>
        static readonly string[] NoMove =
        {
            "BYPRGBY",
            "RGBYPRG",
            "YPRGBYP",
            "GBYPRGB",
            "PRGBYPR",
            "BYPRGBY",
            "RGBYPRG",
        };

        /// <summary>NoMove with four reds: `drag 2 1 2 0` lines up R R R in row 0, and the fall lines up R R R in row 1.</summary>
        static readonly string[] TwoLines =
        {
            "BYPRGBY",
            "RGBYPRG",
            "YPRGBYP",
            "GBYPRGB",
            "PRRBYPR",
            "BYRRGBY",
            "RRBYPRG",
        };

        static SessionInfo Session
        {
            get { return SessionInfo.current; }
        }

        static void Run(string line)
        {
            Host.Run(line);
        }

        static IChip Chip(int x, int y)
        {
            return Slot.HasSlot(new int2(x, y)).chip;
        }

        /// <summary>Repaints the field's chips as the rows say (top row first, as `board` prints).</summary>
        static void Paint(string[] rows)
        {
            for (int y = 0; y < rows.Length; y++)
                for (int x = 0; x < rows[y].Length; x++)
                {
                    var color = Enum.GetValues(typeof(ItemColor)).Cast<ItemColor>().First(c => c > ItemColor.Universal && c.ToString()[0] == rows[y][x]);
                    ((SimpleChip) Chip(x, rows.Length - 1 - y)).Repaint(color);
                }
            Assert.Equal(string.Join(Environment.NewLine, rows) + Environment.NewLine, KitScene.Board());
        }

        static int Left(ItemColor color)
        {
            return Session.GetGoal<ColorCollectionGoal>().colorTarget[color];
        }

        static string Page()
        {
            return UIAssistant.main.GetCurrentPage().name;
        }

        /// <summary>Runs frames (at most the seconds given) until the session is over; the times at which a move was spent.</summary>
        static List<float> PlayOut(float seconds)
        {
            var times = new List<float>();
            for (int moves = Session.GetMovesCount(), i = 0; i < seconds / Host.FrameTime && !Session.IsFinished; i++)
            {
                Host.Frame();
                for (; moves > Session.GetMovesCount(); moves--)
                    times.Add(Time.time);
            }
            Assert.True(Session.IsFinished);
            return times;
        }

        // Job 1: drags swap, lines are removed and scored, chips fall and new ones enter, a swap
        // without a line swaps back, the goal counts, the win and the loss, progress after a restart.
        [Fact]
        public void SwapLevelIsWonAndLostFromTypedCommandsAndItsProgressOutlivesARestart()
        {
            Start("game");
            var goal = LevelAssistant.main.GetDesign(1).Load().goals[0];
            goal["Red"].Int = 6;
            goal["Blue"].Int = 0;
            Run("level 1");
            Paint(TwoLines);
            var reds = new[] { Chip(0, 0), Chip(1, 0), Chip(2, 1) };
            var falling = Chip(0, 1);
            Run("drag 2 1 2 0");
            Assert.All(reds, chip => Assert.True(chip == null));
            Assert.Equal(new int2(0, 0), falling.slot.position);
            Assert.All(Enumerable.Range(0, 4), x => Assert.NotNull(Chip(x, 6)));
            Assert.Equal(6, Session.score); // both lines, one point a chip
            Assert.Equal(19, Session.GetMovesCount()); // the fall's line is no move of its own
            Assert.True(Session.IsFinished && Session.isWin);
            Assert.Equal(2, CurrentUser.main.level);
            Assert.Equal(6, CurrentUser.main.GetLevelStatistic(1).bestScore);

            Run("restart");
            Assert.Equal("FirstPage", Page());
            Assert.Equal(2, CurrentUser.main.level);
            Assert.Equal(6, CurrentUser.main.GetLevelStatistic(1).bestScore);
            var design = LevelAssistant.main.GetDesign(1);
            design.movesCount = design.movesCountAtStart = 1;
            Run("level 1");
            Paint(TwoLines);
            string before = KitScene.Board();
            Run("drag 5 5 6 5"); // (5, 5) and (6, 5): no line
            Assert.Equal(before, KitScene.Board());
            Assert.Equal(1, Session.GetMovesCount());
            Run("drag 2 1 2 0");
            Assert.Equal(0, Session.GetMovesCount());
            Assert.Equal(6, Left(ItemColor.Red));
            Assert.Equal(12, Left(ItemColor.Blue));
            Assert.True(Session.IsFinished);
            Assert.False(Session.isWin);
            Assert.Equal(2, CurrentUser.main.level);
            Assert.Equal(6, CurrentUser.main.GetLevelStatistic(1).bestScore);
        }

        // Job 2: the plain swap AI asks how to choose, then moves until the session ends.
        [Fact]
        public void PlainSwapAIAnsweredBestOfAvailablePlaysLevel2ToItsEnd()
        {
            Start("game");
            Run("level 2");
            Run("ai");
            Assert.True(Question.main.Wait());
            Assert.Equal("Best of avaliale", Question.main.answerButtons[0].GetComponentInChildren<UnityEngine.UI.Text>().text);
            Run("answer 0");
            var moves = PlayOut(120f);
            Assert.True(Session.isWin || Session.GetMovesCount() == 0);
            Assert.True(moves.Count >= 2);
        }

        // Job 3: without the autoplayer the extended AI asks first; with it on and started it
        // plays level 1 to its end by itself, a move a second at most.
        [Fact]
        public void ExtendedSwapAIAsksWithoutTheAutoplayerAndPlaysAloneWithIt()
        {
            Start("game");
            Run("level 1");
            Run("ai");
            Host.Wait(3.5f);
            Assert.True(Question.main.Wait());
            Run("answer 0");

            Run("level 1");
            Run("autoplayer on");
            float start = Time.time;
            Run("ai");
            var moves = PlayOut(120f);
            Assert.False(Question.main.Wait());
            Assert.True(moves.Count >= 2);
            Assert.True(moves[0] - start >= 3f);
            Assert.All(moves.Skip(1).Zip(moves, (next, last) => next - last), gap => Assert.True(gap >= 0.99f));
        }

        // Job 4: a new program shows FirstPage; a session saved after a move resumes after a restart.
        [Fact]
        public void SavedSessionResumesAfterARestartElseFirstPageShows()
        {
            Start("game");
            Assert.Equal("FirstPage", Page());
            Assert.Null(Session);
            Run("level 1");
            Paint(TwoLines);
            Run("drag 2 1 2 0");
            string board = KitScene.Board();

            Run("restart");
            Assert.Equal("Field", Page());
            Assert.True(Session.isPlaying);
            Assert.Equal(1, Session.level);
            Assert.Equal(6, Session.score);
            Assert.Equal(19, Session.GetMovesCount());
            Assert.Equal(6, Left(ItemColor.Red));
            Assert.Equal(board, KitScene.Board());
        }

        // Job 5: the icon set follows the design's iconSet, else differs from the last pick.
        [Fact]
        public void LevelRuleHelperPicksADifferentIconSetEachLevelUnlessTheDesignFixesIt()
        {
            Start("game");
            Run("level 1");
            var service = ALVAVOService.Instance;
            int last = service.GetLevelRuleHelper().GetIconSetIndex();
            var picks = new HashSet<int> { last };
            for (int i = 0; i < 12; i++)
            {
                service.FlushLevelRuleHelper();
                int next = service.GetLevelRuleHelper().GetIconSetIndex();
                Assert.NotEqual(last, next);
                picks.Add(last = next);
            }
            Assert.Equal(new[] { 0, 1, 2 }, picks.OrderBy(p => p));

            LevelDesign.selected.iconSet = 4;
            service.FlushLevelRuleHelper();
            Assert.Equal(1, service.GetLevelRuleHelper().GetIconSetIndex()); // 4 % 3 sets
            service.FlushLevelRuleHelper();
            Assert.Equal(1, service.GetLevelRuleHelper().GetIconSetIndex());
        }

        // Job 6: the notches sit at 95% of the bar times their share of the third star's score.
        [Fact]
        public void ScoreBarNotchesSitAtTheirShareOfTheThirdStarScore()
        {
            Start("game");
            Run("level 1"); // stars 20, 40, 60; the bar is 400 wide
            var notches = UnityEngine.Object.FindObjectsOfType<ScoreBarNotchRect>(false).OrderBy(n => n.star).ToArray();
            Assert.Equal(3, notches.Length);
            for (int i = 0; i < 3; i++)
                Assert.Equal(-200f + 400f * 0.95f * (i + 1) / 3f, ((RectTransform) notches[i].transform).anchoredPosition.x, 3);
        }

        // The kit shuffles a field without a move, keeping its chips, before the player's turn.
        [Fact]
        public void FieldWithoutAMoveIsShuffled()
        {
            Start("game");
            Run("level 1");
            Paint(NoMove);
            var rule = (MatchThreeSwapRule) Session.rule;
            Assert.Empty(rule.FindMoves(false));
            rule.SetMode(PlayingMode.Gravity);
            KitScene.Settle();
            Assert.NotEmpty(rule.FindMoves(false));
            Assert.Equal(string.Concat(NoMove).OrderBy(c => c), KitScene.Board().Where(char.IsLetter).OrderBy(c => c));
            Assert.Equal(0, Session.score);
            Assert.Equal(20, Session.GetMovesCount());
        }
    }
}
