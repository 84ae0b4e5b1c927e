/*
 * Menu for the game scene that keeps a level number and writes it into RestartText as "Level:"
 * plus the number whenever it changes.
 */
using Union.Visuals;
using Union.Common;
using Union.Session;

using UnityEngine;


namespace Selrerex
{
    public class TbGameMenu : SessionMenu
    {
        // VARIABLES
        public TextMeshProSprite RestartText;
        public TextMeshProSprite MovesText;
        public TextMeshProSprite ScoreText;
        public AnySprite NoMoreMoves;
        public int LevelIndex;

        // FUNCTIONS
        public void IncreaseLevel()
        {
            LevelIndex++;
            if (RestartText != null)
                RestartText.Text = "Level:" + LevelIndex;
        }

        public void DecreaseLevel()
        {

            // The level never goes below 1 here: at 1 it stays 1, while IncreaseLevel has no upper
            // bound.
            if (LevelIndex > 1)
                LevelIndex--;
            if (RestartText != null)
                RestartText.Text = "Level:" + LevelIndex;
        }

        public void RestartLevel()
        {
            // The cast throws InvalidCastException if GameScene is not a TbGameScene.
            TbGameScene gameScene = (TbGameScene)GameScene;
        }

        public void RefreshMenu()
        {
            TbGameScene gameScene = (TbGameScene)GameScene;
        }

        protected override void OnControlIsEnabled()
        {
            base.OnControlIsEnabled();
        }
    }
}
