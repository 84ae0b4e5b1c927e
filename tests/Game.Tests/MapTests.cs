using System.Linq;
using Example;
using Union.Visuals;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The horizontal level map (issue 9) through the example's game scene and its typed commands:
    /// build and scroll, level clicks, the map dialogue, the Hallo lighting and faces, the hint on
    /// the centred level and the autoplayer on the map.
    /// </summary>
    public class MapTests : GameTest
    {
        static HalloLevelMapDisplayer Map
        {
            get { return MapScene.Shown(); }
        }

        static float CameraX
        {
            get { return Map.mapCamera.transform.position.x; }
        }

        static HalloLevelButton Button(int level)
        {
            return (HalloLevelButton) Map.GetLevelButton(level);
        }

        static T Part<T>(Component parent, string name) where T : Component
        {
            return parent.GetComponentsInChildren<T>(true).First(c => c.name == name);
        }

        // Job 1: the map opens on the current level's button; a drag scrolls it, the glide goes on
        // after the release, the hills follow at half speed, and it stops at both ends.
        [Fact]
        public void MapOpensOnTheCurrentLevelAndScrollsWithInertiaBetweenItsEnds()
        {
            Start("game");
            Run("map");
            Assert.Equal("LevelList", UIAssistant.main.GetCurrentPage().name);
            Assert.Equal(Button(1).transform.position.x, CameraX, 3);
            Assert.Equal(new[] { 0 }, Map.locationsList.Keys);
            var hills = Map.locationsList[0].GetComponentsInChildren<Transform>().First(t => t.name == "Hills");
            float hillsX = hills.position.x, cameraX = CameraX;

            var centre = new Vector2(960f, 540f);
            Host.Drag(centre, centre + new Vector2(-540f, 0f));
            float released = CameraX;
            Assert.True(released - cameraX >= 5f); // 540 pixels are 5 units
            Host.Wait(3f);
            Assert.True(CameraX > released + 1f);
            Assert.Equal(Vector2.zero, Map.inertion);
            Assert.Equal(0.5f * (CameraX - cameraX), hills.position.x - hillsX, 3);
            Assert.Contains(1, Map.locationsList.Keys);

            for (int i = 0; i < 8; i++)
                Run("mapdrag -3000");
            int last = LevelMapAssistant.main.GetLocationCount() - 1;
            Assert.DoesNotContain(0, Map.locationsList.Keys);
            Assert.Equal(Screen.width, MapScene.ScreenPoint(Map.locationsList[last].nextLocationConnector).x, 1);
            Run("mapdrag 30000");
            Assert.Equal(0f, MapScene.ScreenPoint(Map.locationsList[0].previousLocationConnector).x, 1);
        }

        // Job 2 and the whole path: a locked level does not start; a click on a button off
        // the centre scrolls to it; a click on the centred one starts it; once won, the map shows
        // level 2 open.
        [Fact]
        public void LevelOneIsPickedOnTheMapWonAndTheMapOpensLevelTwo()
        {
            Start("game");
            var goal = LevelAssistant.main.GetDesign(1).Load().goals[0];
            goal["Red"].Int = 6;
            goal["Blue"].Int = 0;
            Run("map");
            Assert.False(Button(2).GetComponent<Button>().interactable);
            Run("mapclick 2");
            Assert.Null(Session);
            Run("mapdrag -300");
            Assert.False(Map.IsLevelCentre(1));
            Run("mapclick 1");
            Assert.Null(Session);
            Assert.Equal(Button(1).transform.position.x, CameraX, 2);
            Run("mapclick 1");
            Assert.Equal(1, Session.level);
            Assert.Null(Map);
            Paint(TwoLines);
            Run("drag 2 1 2 0");
            Assert.True(Session.isWin);

            Run("map");
            Assert.Equal(2, CurrentUser.main.level);
            Assert.True(Button(2).GetComponent<Button>().interactable);
            Assert.False(Button(3).GetComponent<Button>().interactable);
            Host.Wait(1f);
            Assert.True(Map.IsLevelCentre(2));
            Assert.True(Dialogue.IsShowing); // level 2's map dialogue (job 3)
            Run("press Back"); // the map closes: no move or dialogue is left counted
        }

        // Job 3: the map dialogue of a newly opened level shows once, then is marked played.
        [Fact]
        public void NewlyOpenedLevelShowsItsMapDialogueOnce()
        {
            Start("game");
            Run("map");
            Assert.True(CurrentUser.main.GetLevelStatistic(1).mapDialogIsPlayed); // level 1 has none
            Run("press Back");
            CurrentUser.main.UpdateLevelStatistic(1, s => s.bestScore = 1);
            Run("map");
            Host.Wait(1f);
            Assert.True(Dialogue.IsShowing);
            Assert.True(HorizontalLevelMapDisplayer.IsPlayingAnimations);
            Assert.False(Map.UIPanel.gameObject.activeSelf);
            Run("mapclick 2"); // ignored while the dialogue shows
            Assert.Null(Session);
            for (int i = 0; i < 20 && Dialogue.IsShowing; i++)
                Run("press Bubble");
            Host.Wait(1f);
            Assert.False(Dialogue.IsShowing);
            Assert.True(CurrentUser.main.GetLevelStatistic(2).mapDialogIsPlayed);
            Assert.True(Map.UIPanel.gameObject.activeSelf);

            Run("press Back");
            Run("map");
            Host.Wait(1f);
            Assert.False(Dialogue.IsShowing);
            Start("game");
            Run("map");
            Host.Wait(1f);
            Assert.False(Dialogue.IsShowing);
        }

        // Job 4: elements and buttons are lit from the light above the camera's centre, by distance
        // and side; sparkles grow toward the light; each button keeps the face its level picks.
        [Fact]
        public void MapIsLitFromAboveTheCameraAndButtonsShowTheirFaces()
        {
            Start("game");
            Run("map");
            var tree = Map.locationsList[0].GetComponentsInChildren<HalloLevelElement>().Single();
            var layer = tree.GetComponentsInChildren<AnySprite>().Single(s => s.transform.parent == tree.transform);
            Assert.Equal(Map.LightingColor, layer.Color);
            Assert.True(layer.transform.localPosition.x < 0f); // the light (camera x - 8) is left of the tree (-6)
            float near = layer.LocalTransparency;

            Run("mapdrag -400");
            Assert.True(layer.transform.localPosition.x > 0f);
            Assert.True(layer.LocalTransparency < near);

            Run("mapdrag 3000");
            var one = Button(1);
            Assert.True(CameraX < one.transform.position.x); // the light is left of the button
            Assert.True(Part<AnySprite>(one, "light-left").LocalTransparency > Part<AnySprite>(one, "light-right").LocalTransparency);
            Assert.InRange(one.SparklingPx.emission.rateOverTime.constant, 11f, 249f); // between the far rate and the near one
            Assert.Equal(10f, Button(3).SparklingPx.emission.rateOverTime.constant);
            for (int level = 1; level <= 5; level++)
            {
                var faces = Part<Transform>(Button(level), "face");
                Assert.Equal(new[] { (level % 3).ToString() }, faces.Cast<Transform>().Select(t => t.name));
            }
        }

        // Job 5: the hint fades in on the centred level after its delay, as the platform says
        // (Click, or Tap), and fades out when no level is centred.
        [Fact]
        public void HintFadesInOnTheCentredLevelAsThePlatformSays()
        {
            Start("game");
            Run("map");
            Host.Wait(2.5f);
            Assert.Equal(0f, Map.ClickOnCenteredLevel.color.a);
            Host.Wait(2f);
            Assert.Equal(1f, Map.ClickOnCenteredLevel.color.a);
            Assert.True(Map.ClickOnCenteredLevel.gameObject.activeSelf);
            Assert.False(Map.TapOnCenteredLevel.gameObject.activeSelf);

            Run("mapdrag -200");
            Host.Wait(0.5f);
            Assert.Equal(0f, Map.ClickOnCenteredLevel.color.a);
            ALVAVOService.CurrentPlatform.IsTapping = true;
            Run("mapclick 1");
            Host.Wait(4f);
            Assert.Equal(1f, Map.TapOnCenteredLevel.color.a);
            Assert.False(Map.ClickOnCenteredLevel.gameObject.activeSelf);
        }

        // Job 6: on the map the autoplayer clicks the current level or an open one near it.
        [Fact]
        public void AutoplayerOnTheMapStartsAnOpenLevel()
        {
            Start("game");
            for (int level = 1; level < 3; level++)
                CurrentUser.main.UpdateLevelStatistic(level, s => s.bestScore = 1);
            Run("map");
            Run("autoplayer on");
            Until(() => Session != null, 60f);
            Assert.InRange(Session.level, 1, 3);
            Run("autoplayer off");
        }
    }
}
