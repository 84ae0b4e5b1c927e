using UnityEngine;
using Union.Common;
using Union.Menu;

namespace Union.Session
{
    /// <summary>
    /// The menu of a session scene (a child of it): the scene is told when the menu is enabled,
    /// disabled or leaves for another menu.
    /// </summary>
    public class SessionMenu : Union.Menu.Menu
    {
        /// <summary>
        /// The music last asked for this menu.
        /// </summary>
        public string MusicName
        { get; set; }

        public bool IsEnabled
        {
            get { return isEnabled; }
        }
        private bool isEnabled = false;

        /// <summary>
        /// The scene of this menu: the Scene of its nearest parent.
        /// </summary>
        public Scene GameScene
        {
            get { return Toolkit.GetAnyParent<Scene>(gameObject); }
        }

        /// <summary>
        /// Leaves for the menu of this transition, unless the scene keeps the menu.
        /// </summary>
        public void TransitionTo(string transition)
        {
            if (string.IsNullOrEmpty(transition))
            {
                return;
            }
            GameMenuListener listener = GameScene as GameMenuListener;
            if ((listener != null) && !listener.OnGameMenuWillBeTransitioningToOtherMenu())
            {
                return;
            }
            Globals.Current.TransitionMenuControl.TransitionTo(transition);
        }

        /// <summary>
        /// Called when the menu is enabled, before its scene is told.
        /// </summary>
        protected virtual void OnControlIsEnabled()
        {
        }

        protected void OnEnable()
        {
            isEnabled = true;
            OnControlIsEnabled();
            GameMenuListener listener = GameScene as GameMenuListener;
            if (listener != null)
            {
                listener.OnGameMenuIsEnabled();
            }
        }

        protected void OnDisable()
        {
            isEnabled = false;
            GameMenuListener listener = GameScene as GameMenuListener;
            if (listener != null)
            {
                listener.OnGameMenuIsDisabled();
            }
        }
    }
}
