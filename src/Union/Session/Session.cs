using UnityEngine;
using Union.Common;

namespace Union.Session
{
    /// <summary>
    /// A part of a session scene, started and updated by it: a child of the scene, or a source
    /// (prefab) the scene plays a copy of.
    /// </summary>
    public class Session : LoadableComponent
    {
        public enum States
        {
            Inactive,
            Loading,
            Running
        }

        /// <summary>
        /// A source is not played itself: the scene plays a copy of it.
        /// </summary>
        public bool IsPrefabOrSource
        {
            get { return isPrefabOrSource; }
            set { isPrefabOrSource = value; }
        }
        [SerializeField]
        private bool isPrefabOrSource = false;

        public States State
        {
            get { return state; }
        }
        private States state = States.Inactive;

        /// <summary>
        /// Joins the scene it is now a child of: active and loaded.
        /// </summary>
        public void SwitchScene()
        {
            gameObject.SetActive(true);
            LoadComponent();
        }

        /// <summary>
        /// A copy played for its source begins loading.
        /// </summary>
        public void OnSessionIsInstantiatedFrom(Session source)
        {
            state = States.Loading;
        }

        public void SetState(States state)
        {
            this.state = state;
        }

        /// <summary>
        /// Called by the scene every frame it runs: a loading session runs from its first update.
        /// </summary>
        public void UpdateSession()
        {
            if (state == States.Loading)
            {
                state = States.Running;
            }
        }
    }
}
