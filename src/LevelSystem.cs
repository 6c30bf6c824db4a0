/*
 * Loads and unloads groups of scenes described by level assets, and reports each stage to
 * listeners. Each public start method stores and runs a LoadScenes coroutine. That coroutine marks
 * loading, makes the given set active and loads its missing scenes additively one at a time. Then,
 * except at startup, it unloads every scene that belongs to neither the core set nor the active
 * set. Saved-game loads then run each OnLoadGame handler, one per frame, before LoadComplete
 * clears the loading flag and raises completion callbacks and events. When the save system raises
 * its save event, the active level's alias is written to player prefs, and StartLoadFromSave reads
 * it back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace polymorphic
{
    public class LevelSystem : MonoBehaviour
    {
        [SerializeField] GameEvent loadFromMenuStartEvent;
        [SerializeField] GameEvent loadFromMenuCompleteEvent;
        [SerializeField] LevelDataObject coreLevel;
        [SerializeField] LevelDataObject newGameLevel;
        [SerializeField] List<LevelDataObject> levels;
        [SerializeField] LevelDataObject activeLevel;
        [SerializeField] bool isCoreLoaded;
        /// <summary>
        /// Seconds to wait after a saved-game load before asking the game manager to switch to the
        /// player state.
        /// </summary>
        [SerializeField] float playerControlDelayAfterLoadFromSave = 1.5f;
        [HideInInspector] public Action OnLoadFromMenuStart;
        [HideInInspector] public Action OnLoadComplete;
        [HideInInspector] public Action OnLoadFromMenuComplete;
        public delegate void LoadGame();
        public event LoadGame OnLoadGame;

        /// <summary>
        /// Holds the most recently started load coroutine; each start method overwrites it.
        /// </summary>
        IEnumerator LoadSceneSetCoroutine;

        #region INITIALIZE
        /// <summary>
        /// Call before saving or loading: it subscribes Save to the saver's event (OnDestroy
        /// removes it) and starts with the core level as the active level.
        /// </summary>
        public void Initialize()
        {
            IsLoading = false;
            GameManager.Main.Saver.OnSaveGame += Save;
            activeLevel = coreLevel;
            InitializeLevels();
        }

        private void OnDestroy()
        {
            GameManager.Main.Saver.OnSaveGame -= Save;
        }

        void Save()
        {
            // The stored alias is the key that StartLoadFromSave matches against the aliases in
            // levels.
            PlayerPrefs.SetString("SavedLevel", ActiveLevel.Alias);
        }
        #endregion

        void InitializeLevels()
        {
            foreach (LevelDataObject level in levels)
                level.Initialize();
        }

        #region PROPERTIES
        public LevelDataObject ActiveLevel
        {
            get
            {
                if (activeLevel != null)
                    return activeLevel;

                return coreLevel;
            }
            set
            {
                activeLevel = value;
            }
        }

        public string ActiveLevelName
        {
            get
            {
                if (activeLevel != null)
                    return activeLevel.Alias;

                return coreLevel.Alias;
            }
        }

        public bool IsLoading { get; private set; } = false;

        /// <summary>
        /// True only when every scene in the core set reports loaded; it logs and stops at the
        /// first one that is not, and an empty core set counts as loaded.
        /// </summary>
        public bool CoreIsLoaded
        {
            get
            {
                foreach (string scene in coreLevel.Scenes)
                {
                    if (!SceneManager.GetSceneByName(scene).isLoaded)
                    {
                        Log.Info(this, scene + " is not loaded");
                        return false;
                    }
                }
                return true;

            }
        }

        /// <summary>
        /// Same check as CoreIsLoaded but against the currently active set, without logging.
        /// </summary>
        public bool ScenesAreLoaded
        {
            get
            {
                foreach (string scene in activeLevel.Scenes)
                {
                    if (!SceneManager.GetSceneByName(scene).isLoaded)
                        return false;
                }

                return true;

            }
        }

        /// <summary>
        /// Ready only once the active set's scenes are all loaded and no load is between its start
        /// and LoadComplete.
        /// </summary>
        public bool IsGameReadyToPlay => ScenesAreLoaded && !IsLoading;

        bool CanLoadScenes()
        {
            return true;
        }

        /// <summary>
        /// A scene is kept when it belongs to the core set or the active set; LoadScenes uses this
        /// to drop every other open scene, such as those of the previous level.
        /// </summary>
        bool CanUnloadScene(string target)
        {
            bool result = true;

            if (coreLevel.Scenes.Contains(target))
                result = false;

            if (activeLevel.Scenes.Contains(target))
                result = false;

            if (result)
                Log.Info(this, "Unloading " + target);

            return result;
        }
        #endregion

        #region TRANSITIONS
        public void StartLoadStartup()
        {
            Log.Info(this, "Starting core load");
            // Startup loads skip the unload pass in LoadScenes, so scenes already open at launch
            // stay loaded.
            LoadSceneSetCoroutine = LoadScenes(coreLevel, LoadType.Startup);
            StartCoroutine(LoadSceneSetCoroutine);
        }

        public void StartLoadMainMenu()
        {
            LoadSceneSetCoroutine = LoadScenes(coreLevel, LoadType.Live);
            StartCoroutine(LoadSceneSetCoroutine);
        }

        public void StartLoadNewGame()
        {
            LoadSceneSetCoroutine = LoadScenes(newGameLevel, LoadType.NewGame);
            StartCoroutine(LoadSceneSetCoroutine);
        }

        /// <summary>
        /// Loads the saved level from levels; with no save, LoadScenes logs that there is no set.
        /// </summary>
        public void StartLoadFromSave()
        {
            LevelDataObject savedLevel = levels.Find(level => level.Alias == PlayerPrefs.GetString("SavedLevel"));
            LoadSceneSetCoroutine = LoadScenes(savedLevel, LoadType.SavedGame);
            StartCoroutine(LoadSceneSetCoroutine);
        }

        public void StartLoadSceneSet(LevelDataObject sceneSet)
        {
            LoadSceneSetCoroutine = LoadScenes(sceneSet, LoadType.Live);
            StartCoroutine(LoadSceneSetCoroutine);
        }
        #endregion

        #region LOAD
        public void StartLoadFromEvent(GameEvent g, ObjectDataSO source, EventOptions options)
        {
            // Only the exact LevelLoadOptions type is accepted; a subclass fails this comparison
            // and is logged as an error.
            if (options.GetType() == typeof(LevelLoadOptions))
            {
                LevelLoadOptions levelArgs = options as LevelLoadOptions;
                StartLoadSceneSet(levelArgs.sceneSet);
                return;
            }

            Log.Error(this, "Tried to execute " + options + " but the arguments were of the incorrect type: " + options.GetType());
        }

        IEnumerator LoadScenes(LevelDataObject sceneSet, LoadType loadType)
        {
            // A null set stops here before IsLoading is set, so the loading flag and the active
            // level stay as they were.
            if (sceneSet == null)
            {
                Log.Error(this, "Cannot load scene set");
                yield break;
            }

            IsLoading = true;

            // Set before any loading so that CanUnloadScene, below, keeps the new set's scenes.
            activeLevel = sceneSet;

            // Only new and saved games announce a load started from the menu.
            if (loadType == LoadType.NewGame || loadType == LoadType.SavedGame)
            {
                OnLoadFromMenuStart?.Invoke();
                loadFromMenuStartEvent.Raise(this);
            }

            AsyncOperation asyncLoadScene;

            foreach (string scene in activeLevel.Scenes)
            {
                // A scene that is already open has a matching name and is skipped; each other
                // scene is loaded and awaited frame by frame before the next one starts.
                if (SceneManager.GetSceneByName(scene).name != scene)
                {
                    asyncLoadScene = SceneManager.LoadSceneAsync(scene, LoadSceneMode.Additive);
                    while (!asyncLoadScene.isDone)
                        yield return null;
                }
            }

            if (loadType != LoadType.Startup)
            {
                // Walks the scene list backwards because unloading a scene shifts the indices of
                // the scenes after it. For example, with three scenes, unloading index 2 leaves
                // indices 0 and 1 still pointing at the same scenes.
                int sceneCount = SceneManager.sceneCount;

                for (int i = sceneCount - 1; i > -1; i--)
                {
                    Scene scene = SceneManager.GetSceneAt(i);

                    if (CanUnloadScene(scene.name))
                    {
                        asyncLoadScene = SceneManager.UnloadSceneAsync(scene);
                        while (!asyncLoadScene.isDone)
                            yield return null;
                    }
                }
            }

            if (activeLevel.ActiveScene.Length > 0)
            {
                SceneManager.SetActiveScene(SceneManager.GetSceneByName(activeLevel.ActiveScene));
            }

            // Saved games first let each OnLoadGame subscriber restore its state; all other load
            // types complete at once.
            if (loadType == LoadType.SavedGame)
            {
                StartCoroutine(LoadObjects(loadType));
            }
            else
            {
                LoadComplete(loadType);
            }
        }

        IEnumerator LoadObjects(LoadType loadType)
        {
            // Calls each subscriber separately and yields a frame after each one, so restoring
            // spreads over as many frames as there are handlers.
            foreach (LoadGame @event in OnLoadGame.GetInvocationList())
            {
                @event();
                yield return null;
            }

            LoadComplete(loadType);
        }

        /// <summary>
        /// Clears IsLoading first, so listeners reached from here see IsGameReadyToPlay as true
        /// once the active scenes are loaded.
        /// </summary>
        void LoadComplete(LoadType loadType)
        {
            IsLoading = false;
            OnLoadComplete?.Invoke();

            // The Unity object check skips levels that have no completion event assigned.
            if (activeLevel.LoadCompleteEvent)
                activeLevel.LoadCompleteEvent.Raise(gameObject);

            if (loadType == LoadType.NewGame)
            {
                OnLoadFromMenuComplete?.Invoke();

                if (loadFromMenuCompleteEvent)
                    loadFromMenuCompleteEvent.Raise(this);
            }

            // Saved games also hand control to the player after the configured delay; new games
            // make no state-change request here.
            if (loadType == LoadType.SavedGame)
            {
                OnLoadFromMenuComplete?.Invoke();

                if (loadFromMenuCompleteEvent)
                    loadFromMenuCompleteEvent.Raise(this);

                StartCoroutine(EnablePlayerInput());
            }
        }

        IEnumerator EnablePlayerInput()
        {
            yield return new WaitForSeconds(playerControlDelayAfterLoadFromSave);
            GameManager.Main.RequestGameStateChange(GameState.Player, this);
        }
        #endregion
    }
}
