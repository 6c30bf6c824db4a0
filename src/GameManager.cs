/*
 * Central singleton that starts the other systems, holds the session configuration (player count,
 * local player ID, current level) and routes game state changes between registered controllers.
 * Awake sets Main before initializing settings, level, event tracker and save systems, since those
 * read GameManager.Main, and then hooks its own Save and Load into the same save and load events.
 * Controllers register under the GameState they handle, and RequestGameStateChange hands control
 * to one only when that controller accepts the transition. The configuration setters raise
 * OnGameConfigurationChanged so listeners can refresh.
 */
using System;
using System.Collections.Generic;
using InControl;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

namespace polymorphic
{
    public class GameManager : SerializedMonoBehaviour
    {
        [SerializeField] GameSettings settings;
        [SerializeField] LevelSystem levelSystem;
        [SerializeField] SaveSystem saveSystem;
        [SerializeField] GameEventTracker gameEventTracker;
        public Player Player { get; private set; }
        public bool IsEditorDirectLoad { get; set; }

        //player
        [SerializeField] private int playerCount = 4;
        [SerializeField] private int localPlayerID = -1;
        private readonly int defaultPlayerCount = 4;
        private readonly int defaultLocalPlayerID = -1;
        /// <summary>
        /// The key is the player ID; the entry count (4) also caps both the player count and the
        /// local player ID in their setters.
        /// </summary>
        private readonly Dictionary<int, string> playerSymbols = new Dictionary<int, string>
        {
            {0, "hex"},
            {1, "sqr"},
            {2, "cir"},
            {3, "tri"},
        };

        //levels
        [SerializeField] int currentLevelID = 0;
        private readonly int defaultCurrentLevelID = 0;
        /// <summary>
        /// Read as the level name only when the scene was opened directly; its entry count (6)
        /// bounds SetCurrentLevel.
        /// </summary>
        private readonly Dictionary<int, string> levelNames = new Dictionary<int, string>
        {
            {0, "prologue"},
            {1, "island"},
            {2, "villa"},
            {3, "library"},
            {4, "labs"},
            {5, "temple"},
        };
        [SerializeField] GameEvent playerCountSetEvent;
        [SerializeField] GameEvent playerIDSetEvent;

        //controllers and game state
        [SerializeField] Dictionary<GameState, GameControllerBase> controllers = new Dictionary<GameState, GameControllerBase>();
        [SerializeField] GameStateEvent gameStateChangeEvent;
        [SerializeField] GameState gameState;
        [SerializeField] GameState previousGameState;

        /// <summary>
        /// Set by the first instance's Awake; the systems initialized there read it back from their
        /// own Initialize.
        /// </summary>
        public static GameManager Main;

        public enum MainMenuCommand { NewGame, Continue, LoadGame }

        //audio
        [SerializeField] float audioMixTransitionTime = 1f;
        [SerializeField] AudioMixerSnapshot menuAudioMix;
        [SerializeField] AudioMixerSnapshot gameAudioMix;

        //dev
        [SerializeField] private bool isDevBuild;
        [SerializeField] private bool devMode;

        //action callbacks
        [NonSerialized]
        public Action OnGameStateChanged;
        [NonSerialized]
        public Action OnGameConfigurationChanged;
        [NonSerialized]
        public Action OnDevModeChanged;
        [NonSerialized]
        public Action OnStartGame;
        [NonSerialized]
        public Action OnQuitGame;

        //exceptions
        [SerializeField] bool perPlayerSpawnsActive;

        //dev stuff
        [SerializeField] InfoText infoText;

        /// <summary>
        /// Singleton setup. A second instance destroys only this component and skips the
        /// initialisation and subscriptions below.
        /// </summary>
        private void Awake()
        {
            if(Main != null && Main != this)
            {
                Destroy(this);
                return;
            }
            else
            {
                Main = this;
            }

            // Settings.Initialize has to precede Settings.Load, since Load matches stored values
            // against the resolution and quality lists that Initialize fills.
            Settings.Initialize();
            Settings.Load();
            Level.Initialize();
            EventTracker.Initialize();
            Saver.Initialize();

            Saver.OnSaveGame += Save;
            Level.OnLoadGame += Load;

            perPlayerSpawnsActive = true;

            //editor direct load
            if (GameObject.FindGameObjectWithTag("StartupManager"))
            {
                // A StartupManager-tagged object marks a normal start: the game begins in the menu
                // with the default configuration and the menu audio snapshot.
                gameState = GameState.Menu;
                previousGameState = GameState.Console;
                IsEditorDirectLoad = false;
                playerCount = defaultPlayerCount;
                localPlayerID = defaultLocalPlayerID;
                currentLevelID = defaultCurrentLevelID;
                SetAudioMix(0);
            }
            else
            {
                // Without that object the scene was opened directly, so control starts with the
                // player and CurrentLevelName reads from levelNames.
                gameState = GameState.Player;
                previousGameState = GameState.Menu;
                IsEditorDirectLoad = true;
            }
            // Hooked only by the surviving instance; resets the configuration whenever a load
            // finishes in the level named Core.
            Level.OnLoadComplete += ResetPlayerConfigurationOnCoreLoad;

            if (!isDevBuild)
            {
                infoText.gameObject.SetActive(false);
            }
        }

            

        private void OnDisable()
        {
            // Unhooks what Awake hooked, then raises OnQuitGame, so listeners hear it on every
            // disable of this component, application quit included.
            Saver.OnSaveGame -= Save;
            Level.OnLoadGame -= Load;
            Level.OnLoadComplete -= ResetPlayerConfigurationOnCoreLoad;

            OnQuitGame?.Invoke();
        }

        public GameSettings Settings
        {
            get
            {
                return settings;
            }
        }

        public LevelSystem Level
        {
            get
            {
                return levelSystem;
            }
        }

        public SaveSystem Saver
        {
            get
            {
                return saveSystem;
            }
        }

        public GameEventTracker EventTracker
        {
            get
            {
                return gameEventTracker;
            }
        }

        protected virtual void Save()
        {
            // Written under the same keys that Load reads back.
            PlayerPrefs.SetInt("PlayerCount", playerCount);
            PlayerPrefs.SetInt("LocalPlayerID", localPlayerID);
            PlayerPrefs.SetInt("CurrentLevelID", currentLevelID);
        }

        protected virtual void Load()
        {
            // Missing keys fall back to the defaults, so a first load gives 4 players, no local
            // player (-1) and level 0.
            playerCount = PlayerPrefs.GetInt("PlayerCount", defaultPlayerCount);
            localPlayerID = PlayerPrefs.GetInt("LocalPlayerID", defaultLocalPlayerID);
            currentLevelID = PlayerPrefs.GetInt("CurrentLevelID", defaultCurrentLevelID);
            OnGameConfigurationChanged?.Invoke();
        }

        #region Player info
        public int PlayerCount
        {
            get
            {
                return playerCount;
            }
        }

        public void SetPlayerCount(int i)
        {
            // Counts below 4 are kept and anything larger falls back to 4: 6 becomes 4, 2 stays 2.
            playerCount = i < playerSymbols.Count ? i : defaultPlayerCount;
            OnGameConfigurationChanged?.Invoke();
            if(playerCountSetEvent != null)
            {
                playerCountSetEvent.Raise(this);
            }
            Log.Info(this, $"Player count set to {playerCount}", Log.Source.System);
            // A local ID that no longer fits is cleared to -1 after the change has been announced,
            // so listeners get a second OnGameConfigurationChanged from SetLocalPlayerID; with
            // count 2 and local ID 3 the ID becomes -1.
            if (localPlayerID >= playerCount)
            {
                SetLocalPlayerID(-1);
            }
        }

        public int LocalPlayerID
        {
            get
            {
                return localPlayerID;
            }
        }

        public string LocalPlayerSymbol
        {
            get
            {
                // Any negative ID, not only -1, reads as None.
                if (localPlayerID < 0)
                {
                    return "None";
                }
                return playerSymbols[localPlayerID];
            }
        }

        public void SetLocalPlayerID(int i)
        {
            // Values below the number of player symbols (4) are kept and larger ones become 0.
            // Negative values pass through and read as "None" in LocalPlayerSymbol.
            localPlayerID = i < playerSymbols.Count ? i : 0;
            OnGameConfigurationChanged?.Invoke();
            if(playerIDSetEvent != null)
            {
                playerIDSetEvent.Raise(this);
            }
            Log.Info(this, $"Local player ID set to {localPlayerID}", Log.Source.System);
        }
        #endregion

        #region Level info
        public int CurrentLevelID
        {
            get
            {
                return currentLevelID;
            }
        }

        public string CurrentLevelName
        {
            get
            {
                // A normal start asks the level system for the active level name; the levelNames
                // table is used only for a scene opened directly.
                if (IsEditorDirectLoad)
                {
                    return levelNames[currentLevelID];
                }
                else
                {
                    return Level.ActiveLevelName;
                }
            }
        }

        public void SetCurrentLevel(int i)
        {
            // IDs at or past the table size leave the level unchanged, so IncrementCurrentLevel
            // from 5 (temple) stays at 5.
            currentLevelID = i < levelNames.Count ? i : currentLevelID;
            OnGameConfigurationChanged?.Invoke();
            Log.Info(this, "Current level set to " + levelNames[currentLevelID], Log.Source.System);
        }

        public void IncrementCurrentLevel()
        {
            SetCurrentLevel(currentLevelID + 1);
        }

        public void ResetGameConfigurationToDefaults()
        {
            playerCount = defaultPlayerCount;
            localPlayerID = defaultLocalPlayerID;
            currentLevelID = defaultCurrentLevelID;
            OnGameConfigurationChanged?.Invoke();
        }

        private void ResetPlayerConfigurationOnCoreLoad()
        {
            // Entering the level named Core puts player count, local ID and level back to their
            // defaults.
            if (Level.ActiveLevelName == "Core")
            {
                ResetGameConfigurationToDefaults();
            }
        }

        public bool PerPlayerSpawnsActive
        {
            get
            {
                return perPlayerSpawnsActive;
            }
        }

        #endregion

        #region Game state, controllers
        public GameState GameState
        {
            get
            {
                return gameState;
            }
        }

        public GameState PreviousGameState
        {
            get
            {
                return previousGameState;
            }
        }

        public void RequestGameStateChange(GameState state, UnityEngine.Object source)
        {
            // Each target state needs a registered controller; an unknown target is logged and
            // ignored.
            if (controllers.ContainsKey(state) == false)
            {
                Log.Warning(this, $"{source.name} requested a game state change to {state}, but a controller with that key could not be found");
                return;
            }

            // The target controller decides whether the transition is allowed; only then is the
            // requester deactivated and the state changed.
            if(controllers[state].TransitionIsValid())
            {
                // IsSubclassOf is false for GameControllerBase itself, so only a source of a
                // derived controller type is set inactive; any other source is logged, but the
                // state still changes.
                if (source.GetType().IsSubclassOf(typeof(GameControllerBase)))
                {
                    (source as GameControllerBase).SetControllerInactive();
                }
                else
                {
                    Debug.Log(source.GetType());
                    Log.Warning(this, "Could not set " + source.name + " inactive");
                }

                UpdateGameState(state, source);
            }
            else
            {
                Log.Info(this, $"{source.name} requested a game state change to {state}, but the target transition was not valid", Log.Source.System);
            }
        }


        private void UpdateGameState(GameState state, UnityEngine.Object source)
        {
            // The old state is kept first, so PreviousGameState already holds the state just left
            // when the event and callback fire.
            previousGameState = gameState;
            gameState = state;

            gameStateChangeEvent.Raise(gameObject, gameState);
            OnGameStateChanged?.Invoke();
            Log.Info(this, $"GAME STATE UPDATE - {source.name} changed the control state to {gameState}", Log.Source.System);
        }

        //Register CONTROLLERS
        public void RegisterController(GameControllerBase controller)
        {
            // One controller per state: the first registration wins and later ones for the same
            // state are rejected with an error.
            if(controllers.ContainsKey(controller.ControllerState) == false)
            {
                controllers.Add(controller.ControllerState, controller);
                if(controller.ControllerState == GameState.Player)
                {
                    // Player is filled from the controller registered for the Player state; it
                    // stays null if that controller is not a Player.
                    Player = controller as Player;
                }
            }
            else
            {
                Log.Error(this, $"Cannot add {controller.name} to controllers list, entry with key {controller.ControllerState} already exists");
            }
        }
        #endregion

        #region Audio
        private void SetAudioMix()
        {
        }

        public void SetAudioMix(int option)
        {
            // 0 selects the menu snapshot and 1 the game snapshot, each blended over
            // audioMixTransitionTime seconds; other values do nothing.
            switch (option)
            {
                case 0:
                    menuAudioMix.TransitionTo(audioMixTransitionTime);
                    break;
                case 1:
                    gameAudioMix.TransitionTo(audioMixTransitionTime);
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region Dev & Debug
        public bool IsDevBuild
        {
            get
            {
                return isDevBuild;
            }
        }

        public bool DevMode
        {
            get
            {
                return devMode;
            }
        }

        public void SetDevMode(int i)
        {
            // Any nonzero argument turns dev mode on, and 0 turns it off.
            devMode = i != 0;
        }
        #endregion
    }
}
