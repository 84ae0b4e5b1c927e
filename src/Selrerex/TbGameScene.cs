/*
 * Game scene that tracks pointer gestures on interactors and runs the map through the scene
 * lifecycle. A press records the interactor's function and position, and drags on the same
 * Background or Box function update that position. A release on Background or Box fires
 * ClickJustHappened, while on other functions a release on the pressed function becomes the last
 * click. Loading calls LoadMap, starting calls StartMap, and each update calls UpdateMap only
 * while the menu is enabled.
 */
using Union.Common;
using Union.Visuals;
using Union.Session;

using UnityEngine;

namespace Selrerex {
    public class TbGameScene : SessionScene {

        // VARIABLES
        public int Score;
        /// <summary>
        /// Press state shared by the handlers below: OnButtonIsPressedOn sets it, dragging and
        /// releasing read it, and releasing resets lastPressedButtonFunction to None.
        /// </summary>
        private TbInteractor.Functions lastClickedButtonFunction;
        private TbInteractor.Functions lastPressedButtonFunction;
        private Vector3 lastPressedButtonPos = Vector3.zero;

        // Selrerex Functions
        private void LoadMap()
        {

        }

        private void StartMap()
        {

        }

        private void UpdateMap()
        {

        }

        /// <summary>
        /// Overwrite!
        /// </summary>
        /// <param name="interactor"></param>
        /// <param name="isOver"></param>
        private void SetButtonIsOver(TbInteractor interactor, bool isOver)
        {
            switch (interactor.Function)
            {
                case TbInteractor.Functions.Home:
                    break;

                case TbInteractor.Functions.Rules:
                    break;

                case TbInteractor.Functions.Continue:
                    break;

                case TbInteractor.Functions.TooltipReady:
                    break;
            }
        }

        /// <summary>
        /// Overwrite!
        /// </summary>
        /// <param name="interactor"></param>
        /// <param name="keyCode"></param>
        /// <returns></returns>
        public virtual bool OnButtonIsKeyDown(TbInteractor interactor, KeyCode keyCode)
        {
            return false;
        }

        /// <summary>
        /// Overwrite!
        /// </summary>
        /// <param name="interactor"></param>
        /// <param name="pos"></param>
        /// <returns></returns>
        public virtual bool OnButtonIsPressedOn(TbInteractor interactor, Vector3 pos)
        {
            // Both records reset on every press, so a click from an earlier gesture never carries
            // into a new one.
            lastClickedButtonFunction = TbInteractor.Functions.None;
            lastPressedButtonFunction = TbInteractor.Functions.None;

            this.SetButtonIsOver(interactor, true);

            switch (interactor.Function)
            {
                case TbInteractor.Functions.Background:
                    {
                        lastPressedButtonFunction = interactor.Function;
                        lastPressedButtonPos = pos;
                        break;
                    }
                case TbInteractor.Functions.Box:
                    {
                        lastPressedButtonFunction = interactor.Function;
                        lastPressedButtonPos = pos;
                        break;
                    }
                // A TooltipReady press records nothing, so its release finds None and does not
                // count as a click.
                case TbInteractor.Functions.TooltipReady:
                    {
                        break;
                    }
                default:
                    {
                        lastPressedButtonFunction = interactor.Function;
                        lastPressedButtonPos = pos;
                        break;
                    }
            }

            return true;

        }

        /// <summary>
        /// Overwrite!
        /// </summary>
        /// <param name="interactor"></param>
        /// <param name="pos"></param>
        /// <param name="isInside"></param>
        /// <returns></returns>
        public virtual bool OnButtonIsDraggingOn(TbInteractor interactor, Vector3 pos, bool isInside)
        {
            switch (interactor.Function)
            {
                case TbInteractor.Functions.Background:
                    {
                        // Drag updates only follow a press that started on the same function; a
                        // Box press dragged over Background leaves the stored position unchanged.
                        if (lastPressedButtonFunction != TbInteractor.Functions.Background)
                            break;

                        lastPressedButtonPos = pos;
                        break;
                    }

                case TbInteractor.Functions.Box:
                    {
                        if (lastPressedButtonFunction != TbInteractor.Functions.Box)
                            break;

                        lastPressedButtonPos = pos;
                        break;
                    }
            }

            return true;
        }

        /// <summary>
        /// Overwrite!
        /// </summary>
        /// <param name="interactor"></param>
        /// <returns></returns>
        public virtual bool OnButtonIsReleasedOn(TbInteractor interactor, Vector3 pos, bool isInside)
        {
            switch (interactor.Function)
            {
                case TbInteractor.Functions.Background:
                    {
                        // Any recorded press counts here, not only one on Background, so a Box
                        // press released over Background also calls ClickJustHappened with the
                        // release position.
                        if (lastPressedButtonFunction == TbInteractor.Functions.None)
                            break;

                        lastPressedButtonPos = pos;
                        ClickJustHappened();
                        break;
                    }
                case TbInteractor.Functions.Box:
                    {
                        if (lastPressedButtonFunction == TbInteractor.Functions.None)
                            break;

                        lastPressedButtonPos = pos;
                        ClickJustHappened();
                        break;
                    }
                default:
                    {
                        // For other buttons a click needs press and release on the same function;
                        // pressing Home and releasing on Rules gives no click.
                        if (lastPressedButtonFunction == interactor.Function)
                        {
                            lastClickedButtonFunction = interactor.Function;
                        }
                        break;
                    }
            }

            // Clearing after every release means a further release without a new press finds None
            // and does nothing.
            lastPressedButtonFunction = TbInteractor.Functions.None;

            return true;
        }

        /// <summary>
        /// Clean all the references.
        /// </summary>
        /// <param name="interactor"></param>
        public virtual void OnButtonIsBeforeOverChecking(TbInteractor interactor)
        {
            // Clears the hover state before over-checking; OnButtonIsOverOn sets it again for any
            // interactor that is still over.
            this.SetButtonIsOver(interactor, false);
        }

        /// <summary>
        /// Called when no other interactor is over. 
        /// 
        /// Overwrite!
        /// </summary>
        /// <param name="interactor"></param>
        public virtual void OnButtonIsAfterOverChecking(TbInteractor interactor)
        {

        }

        /// <summary>
        /// Basic implementation only cares for background click.
        /// Overwrite!
        /// </summary>
        /// <param name="interactor"></param>
        /// <param name="pos"></param>
        /// <param name="isOver"></param>
        public virtual void OnButtonIsOverOn(TbInteractor interactor, Vector3 pos, bool isOver)
        {
            // Leaving hover does nothing here; hover is cleared in OnButtonIsBeforeOverChecking
            // instead.
            if (!isOver)
                return;

            switch (interactor.Function)
            {
                // Background never gets a hover state.
                case TbInteractor.Functions.Background:
                    {
                        break;
                    }
                default:
                    {
                        this.SetButtonIsOver(interactor, true);
                        break;
                    }
            }
        }

        /// <summary>
        /// Cancelling leaves the press state untouched, so the stored function survives until the
        /// next press or release.
        /// </summary>
        public virtual bool OnButtonIsCancelledOn(TbInteractor interactor)
        {
            switch (interactor.Function)
            {
                case TbInteractor.Functions.Background:
                    {
                        break;
                    }
            }

            return true;
        }

        /// <summary>
        /// This methode is called before everything.
        /// </summary>
        protected override void OnSceneIsBeginingOnStart()
        {
            base.OnSceneIsBeginingOnStart();
        }

        protected override void OnSceneIsLoadingOnStart()
        {
            // LoadMap runs after the base loading step, and StartMap after the base start step
            // below.
            base.OnSceneIsLoadingOnStart();

            this.LoadMap();
        }

        protected override void OnSceneIsStarted()
        {
            base.OnSceneIsStarted();

            this.StartMap();
        }

        protected override void OnSceneIsUpdating()
        {
            base.OnSceneIsUpdating();

            // Stop if the menu isn't enabled
            if (!Menu.IsEnabled)
            {
                return;
            }

            this.UpdateMap();
        }
    }
}
