/*
 * Runs a game session scene as a small state machine of Awake, Loading, Start and Iddle actions.
 * The scene lifecycle and the game menu's enable, disable and transition callbacks drive it. Scene
 * loading enters Loading, scene start loads the level and the child sessions and enters Start, and
 * each update advances the timer and reruns the current action, while subclasses steer the machine
 * through OnSessionIsProcessingAction. The Start step prepares battery saving, the fader and the
 * music state before settling in Iddle. It also cycles the GameMusics playlist through the shared
 * persistence globals, and saves user data when the menu closes or transitions away.
 */
using UnityEngine;
using Yurowm.GameCore;
using Union.Common;
using TMPro;
using Union.Visuals;
using Union.Menu.Proto;
using Union.Menu;

namespace Union.Session
{
    [AddComponentMenu("Union/Session/Scene")]
    public class SessionScene : Scene, GameMenuListener
    {
        public enum Actions
        {
            Awake,    
            Loading,
            Start,
            Iddle
        }
        public SessionMenu Menu;
        public string[] GameMusics = new string[]{};
        /// <summary>
        /// This indexes GameMusics, and -1 means no track is chosen. GetCurrentGameMusic replaces
        /// any out-of-range value with a random index.
        /// </summary>
        private int mGameMusicIndex = -1;
        private int mCurrentLevelIndex = -1;
        public string BonusMusic;
        public string TransitionToHome;
        public string TransitionToGameOver; 
        public string TransitionToLevelComplete; 
        public string TransitionToRules;    
        public RandomList GeneralRandomList;
        private Actions action;
        public Actions CurrentAction
        {
            get
            {
                return this.action;
            }
        }
        /// <summary>
        /// These count the seconds and update calls since the action last changed, and
        /// ProcessActions resets both.
        /// </summary>
        private float actionTimer = 0;
        private int actionUpdateCounter = 0;
        private bool isClickHappened = false;
        public bool xIsConsolLogOnActions;
        public FaderSprite Fader
        {
          get
          {
              // Reaches the fader through the main camera cast to OrthoCamera.
              return ((OrthoCamera)Globals.Current.MainCamera).FaderSprite;  
          }
        }
        private void LoadActions()
        {
            // Setting the action before ProcessActions makes it the last action as well, so
            // entering Loading does not reset the timer and counter.
            this.action = Actions.Loading;
            ProcessActions();
        }
        private void StartActions()
        {
            if(GameMusics.Length > 0)
            {
                mGameMusicIndex = GeneralRandomList.Range(0, GameMusics.Length);
            }
            else
            {
                mGameMusicIndex = -1;
            }
            this.action = Actions.Start;
            ProcessActions();
        }
        private void UpdateActions()
        {
            // The time and frame counts grow only while the action stays the same.
            actionTimer += UnityEngine.Time.deltaTime;
            actionUpdateCounter += 1;
            ProcessActions();
        }
        public void ProcessActions()
        {
            ProcessActions(this.action);
        }
        public void ProcessActions(Actions newAction)
        {
            // Runs handlers until one leaves the action unchanged: each pass calls the handler of
            // the current action, and a new action resets the timer and counter and loops again.
            // Example: Start with a hook that returns Start becomes Iddle, so a second pass runs
            // the Iddle hook, and if that returns Iddle the loop ends.
            Actions lastAction = this.action;
            this.action = newAction;
            while(true)
            {
                if(this.action != lastAction)
                {
                    if(this.xIsConsolLogOnActions)
                    {
                        UnityEngine.Debug.Log("G&Q: ProcessActions(): New action:"+this.action+", last:"+lastAction);
                    }
                    lastAction = this.action;
                    actionTimer = 0;
                    actionUpdateCounter = 0;
                }            
                switch(this.action)
                {
                    case Actions.Awake:
                    this.action = OnSessionIsProcessingAction(this.action);
                    break;
                    case Actions.Loading:
                    this.action = OnSessionIsProcessingAction(this.action);
                    break;
                    case Actions.Start:
                    // Battery saving is started and then paused. The click flag is cleared, the
                    // playing track is matched against GameMusics, and the fader is set faded-out
                    // before the subclass hook runs.
                    StartBatterySaving();
                    PauseBatterySaving();
                    isClickHappened = false;
                    DetectCurrentGameMusic();
                    Fader.IsFadedOut = true;
                    this.action = OnSessionIsProcessingAction(this.action);
                    // If the hook leaves Start unchanged, the action hands over to Iddle, so Start
                    // runs once per entry.
                    if(this.action == Actions.Start)
                    {
                        this.action = Actions.Iddle;
                    }
                    break;
                    default:
                    this.action = OnSessionIsProcessingAction(this.action);
                    break;
                }
                if(this.action == lastAction)
                {
                    break;
                }
            }
        }
        public void ClickJustHappened()
        {
            if(this.xIsConsolLogOnActions)
            {
                UnityEngine.Debug.Log("G&Q: ClickJustHappened: Is click only happened:"+this.isClickHappened);
            }
            // Stays set until the next Start step clears it.
            isClickHappened = true;
        }
        public void GoToHome()
        {
            if(this.xIsConsolLogOnActions)
            {
                UnityEngine.Debug.Log("G&Q: GoToHome: Just requested");
            }
            if(this.action == Actions.Iddle)
            {
                return;
            }
            if(string.IsNullOrEmpty(this.TransitionToHome))
            {
                return;
            }
        }
        public void GoToRules()
        {
            if(this.xIsConsolLogOnActions)
            {
                UnityEngine.Debug.Log("G&Q: GoToRules: Just requested");
            }
            if(this.action == Actions.Iddle)
            {
                return;
            }
            if(string.IsNullOrEmpty(this.TransitionToRules))
            {
                return;
            }
        }
        public void TransitionTo(string transition)
        {
            // Empty names are ignored. The session menu handles the transition when it is set, and
            // the global transition control handles it otherwise.
            if(string.IsNullOrEmpty(transition))
            {
                return;
            }
            if(Menu != null)
            {
                Menu.TransitionTo(transition);
            }
            else
            {
                Globals.Current.TransitionMenuControl.TransitionTo(transition);
            }
        }


        /// <summary>
        /// Stops the current track and moves the index to the next one without playing it; the name
        /// is only stored on the menu. With three tracks, index 2 wraps to 0, and -1 takes a random
        /// index.
        /// </summary>
        public void StopAndSetNextMusic()
        {
            if(GameMusics == null)
            {
                return;
            }
            if(GameMusics.Length <= 0)
            {
                return;
            }
            this.StopMusic();
            if(mGameMusicIndex < 0)
            {
                mGameMusicIndex = GeneralRandomList.Range(0, GameMusics.Length);
            }
            else if((mGameMusicIndex += 1) >= GameMusics.Length)
            {
                mGameMusicIndex = 0;
            }
            if(Menu != null)
            {
                Menu.MusicName = GameMusics[mGameMusicIndex];
            }
            if(this.xIsConsolLogOnActions)
            {
                UnityEngine.Debug.Log("MUSIC: Stop and set next game music ready:"+GameMusics[mGameMusicIndex]+", current game music index:"+mGameMusicIndex);
            }
        }
        public void PlayMusic(string musicName)
        {
            if(string.IsNullOrEmpty(musicName))
            {
                return;
            }
            // StopMusicName works as a sentinel that stops playback instead of playing a track.
            // Either way the menu records the name, so it reflects what was requested.
            if(musicName == Union.Menu.Menu.StopMusicName)
            {
                if(this.xIsConsolLogOnActions)
                {
                    UnityEngine.Debug.Log("MUSIC: Stop music:"+Globals.PersistenceGlobals.CurrentMusic+", current game music index:"+mGameMusicIndex);
                }
                Globals.PersistenceGlobals.StopMusic();
            }
            else 
            {
                if(this.xIsConsolLogOnActions)
                {
                    UnityEngine.Debug.Log("MUSIC: Play music:"+musicName+", current game music index:"+mGameMusicIndex);
                }
                Globals.PersistenceGlobals.PlayMusic(musicName);
            }
            if(Menu != null)
            {
                Menu.MusicName = musicName;
            }
        }
        public void StopMusic()
        {
            this.PlayMusic(Union.Menu.Menu.StopMusicName);
        }
        /// <summary>
        /// Aligns the index with what is already playing, trying the persisted current music first,
        /// then the menu's music name, and setting -1 when neither matches.
        /// </summary>
        private void DetectCurrentGameMusic()
        {
            if(GameMusics == null)
            {
                return;
            }
            if(GameMusics.Length <= 0)
            {
                return;
            }
            string musicFromCommonPersistence = Globals.PersistenceGlobals.CurrentMusic;
            if(!string.IsNullOrEmpty(musicFromCommonPersistence))
            {
                for(int i = 0; i < GameMusics.Length; i++)
                {
                    if(musicFromCommonPersistence == GameMusics[i])
                    {
                        if(this.xIsConsolLogOnActions)
                        {
                            UnityEngine.Debug.Log("MUSIC: Detected game music:"+musicFromCommonPersistence+", i:"+i);
                        }
                        mGameMusicIndex = i;
                        return;
                    }
                }
            }
            if((Menu != null) && !string.IsNullOrEmpty(Menu.MusicName))
            {
                for(int j = 0; j < GameMusics.Length; j++)
                {
                    if(Menu.MusicName == GameMusics[j])
                    {
                        if(this.xIsConsolLogOnActions)
                        {
                            UnityEngine.Debug.Log("MUSIC: Game music from menu:"+Menu.MusicName+", i:"+j);
                        }
                        mGameMusicIndex = j;
                        return;
                    }
                }
            }
            mGameMusicIndex = -1;
        }

        public string GetCurrentGameMusic()
        {
            if(GameMusics == null)
            {
                return null;
            }
            if(GameMusics.Length <= 0)
            {
                return null;
            }
            // As a side effect, an unset or out-of-range index is replaced by a random one, so an
            // index is always set whenever there are tracks.
            if((mGameMusicIndex < 0) || (mGameMusicIndex >= GameMusics.Length))
            {
                mGameMusicIndex = GeneralRandomList.Range(0, GameMusics.Length);
            }
            return GameMusics[mGameMusicIndex];
        }
        public bool IsMusicFadingOrLoading()
        {
            return Globals.PersistenceGlobals.IsMusicFadingOrLoading();
        }
        /// <summary>
        /// Advances the playlist only when the current game track is no longer the one playing. It
        /// returns early when there are no tracks, when IsMusicPlaying(false) is false, while
        /// paused, or when IsMusicPlaying(true) holds for the current track.
        /// </summary>
        public void PlayNextGameMusicIfCurrentIsFinished()
        {
            string currentGameMusicName = GetCurrentGameMusic();
            if(string.IsNullOrEmpty(currentGameMusicName))
            {
                return;
            }
            if(Globals.PersistenceGlobals.IsMusicPlaying(false) == false)
            {
                return;
            }
            if(this.IsPaused)
            {
                return; //This game session is paused
            }
            // This logs diagnostics only, when logging is on and the audio source has stopped
            // while IsMusicPlaying(true) still holds.
            if(this.xIsConsolLogOnActions && (Globals.PersistenceGlobals.GetCurrentMusicAudio() != null) && Globals.PersistenceGlobals.IsMusicPlaying(true) && !Globals.PersistenceGlobals.GetCurrentMusicAudio().isPlaying)
            {
                string testMessage = "MUSIC: PlayNextGameMusicIfCurrentIsFinished(): Still playing the music:"+Globals.PersistenceGlobals.CurrentMusic;
                testMessage += ", audio playing:"+Globals.PersistenceGlobals.GetCurrentMusicAudio().isPlaying;
                testMessage += ", clip length:"+Globals.PersistenceGlobals.GetCurrentMusicAudio().clip.length;
                testMessage += ", play time:"+Globals.PersistenceGlobals.GetMusicPlayTime();
                testMessage += ", length:"+Globals.PersistenceGlobals.GetMusicPlayLength();
                UnityEngine.Debug.Log(testMessage);
            }
            if(Globals.PersistenceGlobals.IsMusicPlaying(true) && (currentGameMusicName == Globals.PersistenceGlobals.CurrentMusic))
            {
                return; //This game music is playing now
            }
            // With three tracks, index 2 wraps to 0, and GetCurrentGameMusic then plays that
            // track.
            if((mGameMusicIndex += 1) >= GameMusics.Length)
            {
                mGameMusicIndex = 0; //Back to the first music of the list
            }
            if(this.xIsConsolLogOnActions)
            {
                UnityEngine.Debug.Log("MUSIC: Current game music is finished, so play next:"+GameMusics[mGameMusicIndex]+", current game music index:"+mGameMusicIndex);
            }
            this.PlayMusic(this.GetCurrentGameMusic());
        }
        private void LoadAll()
        {
            OnSessionIsLoading();
        }
        private void SaveAll()
        {
            // The hook runs first, so anything it stores is included in the forced save.
            OnSessionIsSaving();
            Globals.Prefs.SaveForced();
        }
        private void LoadLevel()
        {
        }
        private void StartLevel()
        {
            // Remembers the level index so that SaveLevel can write it back as the last played
            // level.
            mCurrentLevelIndex = PersistenceGlobals.CurrentLevelIndex;
            PersistenceGlobals.CurrentLevelSource.LoadComponent();
        }
        private void SaveLevel()
        {
            PersistenceGlobals.CurrentUserPrefs.LastPlayedLevelIndex = mCurrentLevelIndex;
        }
        private void StartBatterySaving()
        {
            Globals.Current.GlobalCamera.StartBatterySaving();
        }
        private void StopBatterySaving()
        {
            Globals.Current.GlobalCamera.StopBatterySaving();
        }
        private void PauseBatterySaving()
        {
            Globals.Current.GlobalCamera.PauseBatterySaving();
        }
        private void UnpauseBatterySaving()
        {
            Globals.Current.GlobalCamera.UnpauseBatterySaving();
        }
        public void SuspendBatterySaving(float time = 0f)
        {
            Globals.Current.GlobalCamera.SuspendBatterySaving(time);
        }
        private void StartMaxPerformance()
        {
            Globals.Current.GlobalCamera.StartMaxPerformance();
        }
        private void StopMaxPerformance()
        {
            Globals.Current.GlobalCamera.StopMaxPerformance();
        }
        private void LoadSessions()
        {
        }
        private void StartSessions()
        {
            // Each loaded child Session is brought live through LoadSession.
            Session[] sessions = LoadableComponent.LoadChildren<Session>(this.gameObject);
            foreach(Session session in sessions)
            {
                LoadSession(session);
            }
        }
        private void UpdateSessions()
        {
            // Only direct Session children are updated, once per scene update.
            Session[] sessions = this.gameObject.GetDirectChildren<Session>(true);
            foreach(Session session in sessions)
            {
                session.UpdateSession();
            }
        }
        private Session LoadSession(Session session)
        {
            if(session == null)
            {
                return null;
            }   
            session.gameObject.SetActive(true);
            // A scene instance is adopted in place. A prefab or source is cloned instead: the
            // clone is marked as not a source, told which session it came from, and returned in
            // place of the argument.
            if(!session.IsPrefabOrSource)
            {
                session.transform.SetParent(this.transform);
                session.SwitchScene();
            }
            else
            {
                Session sessionToLoad = session.InstantiateAndLoad<Session>(transform, true ,false);
                sessionToLoad.IsPrefabOrSource = false;
                sessionToLoad.SwitchScene();
                sessionToLoad.OnSessionIsInstantiatedFrom(session);
                session = sessionToLoad;
            }
            // Every loaded session starts in the Loading state.
            session.SetState(Session.States.Loading);
            return session;
        }
        private void DestroySession(Session session)
        {
            if(session == null)
            {
                return;
            }   
            session.SetState(Session.States.Inactive);
            session.Destroy();
        }
        /// <summary>
        /// This is the subclass hook and returns the next action. Returning the same action ends
        /// the ProcessActions loop, and for Start it hands over to Iddle.
        /// </summary>
        protected virtual Actions OnSessionIsProcessingAction(Actions action)
        {
            return action;
        }
        protected virtual void OnSessionIsSaving()
        {
        }
        protected virtual void OnSessionIsLoading()
        {
        }
        public virtual void OnGameMenuIsEnabled()
        {
            // Fades in and settles the current action, then restarts the Start step from Iddle or
            // Loading. Awake is left alone.
            Fader.IsFadedIn = true;
            ProcessActions();
            if((this.action == Actions.Iddle) || (this.action == Actions.Loading))
            {
                ProcessActions(Actions.Start);
            }
        }
        public virtual void OnGameMenuIsDisabled()
        {
            Fader.IsFadedOut = true;
            ProcessActions();
            // Awake, Loading and Iddle return without saving. Any other action saves user data and
            // then settles in Iddle.
            if(this.action == Actions.Awake)
            {
                return;
            }
            if((this.action == Actions.Loading) || (this.action == Actions.Iddle))
            {
                return;
            }
            SaveAll(); //Save current user data
            ProcessActions(Actions.Iddle);
        }
        public virtual bool OnGameMenuWillBeTransitioningToOtherMenu()
        {
            // Always reports true. User data is saved only when the action is not Iddle, Awake or
            // Loading.
            ProcessActions();
            if((this.action == Actions.Iddle) || (this.action == Actions.Awake) || (this.action == Actions.Loading))
            {
                return true;
            }
            SaveAll(); //Save current user data
            ProcessActions(Actions.Iddle);
            return true;
        }
        protected override void OnSceneIsBeginingOnStart()
        {
            base.OnSceneIsBeginingOnStart();
        }
        protected override void OnSceneIsLoadingOnStart()
        {
            base.OnSceneIsLoadingOnStart();
            LoadLevel();
            LoadSessions();
            LoadActions();
        }
        protected override void OnSceneIsStarted()
        {
            // Start order: the level index is read and its source loaded, child sessions are
            // loaded, and then the Start step runs.
            base.OnSceneIsStarted();
            StartLevel();
            StartSessions();
            StartActions();
        }
        protected override void OnSceneIsUpdating()
        {
            base.OnSceneIsUpdating();
            // With a menu, nothing advances while the menu is disabled. Without one, actions and
            // sessions update every frame.
            if(Menu != null)
            {
                if(Menu.IsEnabled == false)
                {
                    return;
                }
            }
            UpdateActions();
            UpdateSessions();
        }
    }
}
