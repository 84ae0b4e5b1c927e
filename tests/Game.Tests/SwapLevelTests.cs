using System.Collections.Generic;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Swap levels (issue 4) through the example's game scene and its typed commands: the swap
    /// rule, the AI players, resuming a saved session, the icon set helper and the score bar.
    /// </summary>
    public class SwapLevelTests : GameTest
    {
        static string Page()
        {
            return UIAssistant.main.GetCurrentPage().name;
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
            var reds = new[] { At(0, 0).chip, At(1, 0).chip, At(2, 1).chip };
            var falling = At(0, 1).chip;
            Run("drag 2 1 2 0");
            Assert.All(reds, chip => Assert.True(chip == null));
            Assert.Equal(new int2(0, 0), falling.slot.position);
            Assert.All(Enumerable.Range(0, 4), x => Assert.NotNull(At(x, 6).chip));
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

        // Job 3: without the autoplayer the extended AI asks first, then plays as answered; with it
        // on and started it plays level 1 to its end by itself, a move a second at most.
        [Fact]
        public void ExtendedSwapAIAsksWithoutTheAutoplayerAndPlaysAloneWithIt()
        {
            Start("game");
            Run("level 1");
            Run("ai");
            Host.Wait(3.5f);
            Assert.True(Question.main.Wait());
            Run("answer 0");
            Until(() => Session.GetMovesCount() < 20, 5f);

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
            for (int i = 0; i < 40; i++)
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
    }
}
