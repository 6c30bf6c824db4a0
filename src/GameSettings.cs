/*
 * Holds the player-facing settings (display resolution and mode, quality level, master volume,
 * look sensitivity and inversion, southpaw, input devices and bindings) and keeps them in
 * PlayerPrefs. Initialize must run first to build the resolution, quality and device lists; Load
 * then reads the stored values and applies most of them through the public setters with save set
 * to false. Each setter applies its value, optionally calls Save and then raises its change
 * callback. The initializing flag blocks Save until Load has finished, so defaults cannot
 * overwrite stored values before they are read.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using Sirenix.OdinInspector;
using InControl;
using System;

namespace polymorphic
{
    public class GameSettings : MonoBehaviour
    {
        /// <summary>
        /// The alias, in the form width x height such as "1920x1080", is the identity of an option:
        /// Initialize dedupes by it, and Save and Load persist it.
        /// </summary>
        [Serializable]
        struct ResolutionOption
        {
            public string alias;
            public Resolution properties;

            public ResolutionOption(string _alias, Resolution _properties)
            {
                this.alias = _alias;
                this.properties = _properties;
            }
        }
        [Serializable]
        struct ScreenModeOption
        {
            public string alias;
            public FullScreenMode mode;

            public ScreenModeOption(string _alias, FullScreenMode _mode)
            {
                alias = _alias;
                mode = _mode;
            }
        }


        //these need to be serialized for debug
        [Range(0f, 1f)][SerializeField] private float sensitivity = 0.5f;
        [SerializeField] private Vector2 mouseSensRange = new Vector2();
        [SerializeField] private Vector2 gamepadSensRange = new Vector2();
        [SerializeField] private float gamepadDeadZone = 0.02f;
        [SerializeField] private bool invertLook;
        [SerializeField] private bool southpaw;

        [SerializeField] private AudioMixer mixer = null;
        [Range(0f, 1f)][SerializeField] private float currentVolume = 1f;
        /// <summary>
        /// SetVolume maps the 0..1 volume into this range before writing it to the mixer.
        /// </summary>
        [SerializeField] Vector2 volumeRange = new Vector2(0.001f, 1f);

        [SerializeField] private List<ResolutionOption> resolutions = new List<ResolutionOption>();
        [SerializeField] private int currentResolutionIndex;
        [SerializeField] private List<ScreenModeOption> screenModeOptions = new List<ScreenModeOption>
        {
                new ScreenModeOption("Windowed", FullScreenMode.Windowed),
                new ScreenModeOption("Borderless Window", FullScreenMode.FullScreenWindow),
                new ScreenModeOption("Fullscreen", FullScreenMode.ExclusiveFullScreen)
        };
        /// <summary>
        /// Starts at Borderless Window.
        /// </summary>
        [SerializeField] private int currentScreenModeIndex = 1;

        [SerializeField] private string[] qualityLevels = null;
        [SerializeField] private int currentQualityIndex = 0;

        [SerializeField] private int currentInputDeviceIndex = 0;
        [SerializeField] private List<InputDevice> inputDevices = new List<InputDevice>();

        [SerializeField] private bool usingCustomBindings;

        //input access
        [SerializeField] public PlayerInput playerInput = null;
        /// <summary>
        /// True until Load finishes; Save writes nothing while it is set.
        /// </summary>
        private bool initializing = true;

        /// <summary>
        /// The action whose binding listen was started last; SendUpdatedBindings detaches from it.
        /// </summary>
        PlayerAction lastBoundAction;



        #region Action callbacks
        //on settings
        [NonSerialized]
        public Action OnResolutionChanged;
        [NonSerialized]
        public Action OnScreenModeChanged;
        [NonSerialized]
        public Action OnQualityLevelChanged;

        [NonSerialized]
        public Action OnVolumeChanged;
        [NonSerialized]
        public Action OnSensitivityChanged;

        [NonSerialized]
        public Action OnInputBindingsChanged;
        [NonSerialized]
        public Action OnInputDeviceChanged;

        [NonSerialized]
        public Action OnInvertLookChanged;
        [NonSerialized]
        public Action OnSouthpawChanged;

        [NonSerialized]
        public Action OnSettingsLoaded;
        #endregion
        #region Read Access
        public PlayerInput Input
        {
            get
            {
                return playerInput;
            }
        }

        public float LookSens
        {
            get
            {
                float lookSens;
                // Uses the gamepad range when the last input came from a device binding and the
                // mouse range otherwise; with a range of 1 to 10 and sensitivity 0.5 the result is
                // 5.5.
                if (playerInput.LastInputType == BindingSourceType.DeviceBindingSource)
                {
                    lookSens = Mathf.Lerp(gamepadSensRange.x, gamepadSensRange.y, sensitivity);
                }
                else
                {
                    lookSens = Mathf.Lerp(mouseSensRange.x, mouseSensRange.y, sensitivity);
                }
                return lookSens;
            }
        }

        public float JoystickDeadZone
        {
            get
            {
                return gamepadDeadZone;
            }
        }

        public string ResolutionLabel
        {
            get
            {
                return resolutions[currentResolutionIndex].alias;
            }
        }

        public string ScreenModeLabel
        {
            get
            {
                return screenModeOptions[currentScreenModeIndex].alias;
            }
        }

        public string QualityLabel
        {
            get
            {
                return qualityLevels[currentQualityIndex];
            }
        }

        public string InputDeviceClass
        {
            get
            {
                return inputDevices[currentInputDeviceIndex].DeviceClass.ToString();
            }
        }

        public bool InvertLook
        {
            get
            {
                return invertLook;
            }
        }

        public bool Southpaw
        {
            get
            {
                return southpaw;
            }
        }

        public bool IsBindingControl { get; set; }
        public float Volume
        {
            get { return currentVolume; }
        }

        public float Sensitivity
        {
            get { return sensitivity; }
        }
        #endregion
        #region Setup & Save
        public void Initialize()
        {
            playerInput = PlayerInput.DefaultBindings();

            //resolutions
            foreach (Resolution res in Screen.resolutions)
            {
                // Screen.resolutions can list one size at several refresh rates; those share an
                // alias, so only the first entry of each size is kept.
                ResolutionOption newRes = new ResolutionOption($"{res.width}x{res.height}", res);
                bool newResValid = true;
                foreach(ResolutionOption r in resolutions)
                {
                    if(newRes.alias == r.alias)
                    {
                        newResValid = false; 
                        break;
                    }
                }
                if (newResValid)
                {
                    resolutions.Add(newRes);
                }
            }

            // Points the index at the entry matching the current screen size; with no match it
            // keeps its previous value.
            for(int i = resolutions.Count - 1; i >= 0; i--)
            {
                ResolutionOption res = resolutions[i];
                if(res.properties.width == Screen.currentResolution.width)
                {
                    if(res.properties.height == Screen.currentResolution.height)
                    {
                        currentResolutionIndex = i;
                        break;
                    }
                }
            }

            // With no options at all, the current mode and every reported mode are logged for
            // diagnosis.
            if(resolutions.Count == 0)
            {
                Log.Error(this, "No resolutions added to list");
                Resolution r = Screen.currentResolution;
                Log.Warning(this, $"Current resolution: {r.width}x{r.height}@{r.refreshRate}");
                foreach(Resolution res in Screen.resolutions)
                {
                    Log.Info(this, $"{res.width}x{res.height}@{res.refreshRate}", Log.Source.Generic);
                }
            }

            //screen options
            qualityLevels = QualitySettings.names;
            // Starts from the quality level Unity is already using; Load may replace it.
            currentQualityIndex = QualitySettings.GetQualityLevel();

            //get inputs
            inputDevices = GetInputDevices();
            // The device list is rebuilt on every attach with the keyboard entry still first;
            // currentInputDeviceIndex is not moved.
            InputManager.OnDeviceAttached += OnDeviceAttached;
        }

        public void Save()
        {
            if (initializing == false)
            {
                // Both index and label are stored; Load matches on the label, so the choice holds
                // even if the list of available sizes shifts.
                PlayerPrefs.SetInt("ResolutionIndex", currentResolutionIndex);
                PlayerPrefs.SetString("ResolutionLabel", resolutions[currentResolutionIndex].alias);
                PlayerPrefs.SetInt("FullscreenIndex", currentScreenModeIndex);
                PlayerPrefs.SetInt("QualityIndex", currentQualityIndex);

                PlayerPrefs.SetFloat("Sensitivity", sensitivity);
                PlayerPrefs.SetFloat("Volume", currentVolume);

                PlayerPrefs.SetString("Bindings", playerInput.Save());

                // Booleans are stored as the strings True or False and read back with
                // bool.TryParse.
                PlayerPrefs.SetString("InvertLook", invertLook.ToString());
                PlayerPrefs.SetString("Southpaw", southpaw.ToString());

                // Flushes all PlayerPrefs to disk, including keys written by other components.
                PlayerPrefs.Save();
            }
        }

        public void Load()
        {
            // The stored screen mode is read first, so the resolution below is applied with it.
            // Without a stored value, index 1 is used, which is Borderless Window.
            currentScreenModeIndex = PlayerPrefs.HasKey("FullscreenIndex") ? PlayerPrefs.GetInt("FullscreenIndex") : 1;

            // With no stored label the resolution stays as Initialize chose it and is not
            // reapplied.
            string resLabel = PlayerPrefs.HasKey("ResolutionLabel") ? PlayerPrefs.GetString("ResolutionLabel") : "";
            if(resLabel.Length > 0)
            {
                // If the stored label is no longer offered, the index stays at the size Initialize
                // picked; SetResolution with a step of 0 then applies whichever index remains,
                // together with the loaded screen mode.
                for (int i = resolutions.Count - 1; i >= 0; i--)
                {
                    if (resLabel == resolutions[i].alias)
                    {
                        currentResolutionIndex = i;
                        break;
                    }
                }
                SetResolution(0, false);
            }

            // Screen mode is applied only when it differs from the live one; a step of 0 applies
            // the loaded index unchanged.
            if(Screen.fullScreenMode != screenModeOptions[currentScreenModeIndex].mode)
            {
                SetScreenMode(0, false);
            }

            //load quality
            int prefLevel = PlayerPrefs.HasKey("QualityIndex") ? PlayerPrefs.GetInt("QualityIndex") : qualityLevels.Length - 1;
            // Without a stored level the last, highest-index quality is used; it is applied only
            // when Unity's current level differs.
            if(QualitySettings.GetQualityLevel() != prefLevel)
            {
                currentQualityIndex = prefLevel;
                SetQualityToLevel(currentQualityIndex, false);
            }

            // Sensitivity and volume default to 0.5 and 1 and pass through their setters for
            // clamping and, for volume, the mixer write.
            sensitivity = PlayerPrefs.HasKey("Sensitivity") ? PlayerPrefs.GetFloat("Sensitivity") : 0.5f;
            SetSensitivity(sensitivity, false);

            currentVolume = PlayerPrefs.HasKey("Volume") ? PlayerPrefs.GetFloat("Volume") : 1f;
            SetVolume(currentVolume, false);

            // Bindings are restored only if some were saved; otherwise the defaults created in
            // Initialize stay.
            if (PlayerPrefs.HasKey("Bindings"))
            {
                playerInput.Load(PlayerPrefs.GetString("Bindings"));
                OnInputBindingsChanged?.Invoke();
                GameManager.Main.Settings.Save();
            }

            if (PlayerPrefs.HasKey("InvertLook"))
            {
                // A string that does not parse leaves the field as it was and skips the callback.
                bool b = false;
                if(bool.TryParse(PlayerPrefs.GetString("InvertLook"), out b))
                {
                    invertLook = b;
                    OnInvertLookChanged?.Invoke();
                }
            }

            if (PlayerPrefs.HasKey("Southpaw"))
            {
                bool b = false;
                if (bool.TryParse(PlayerPrefs.GetString("Southpaw"), out b))
                {
                    southpaw = b;
                    OnSouthpawChanged?.Invoke();
                }
            }

            // Raised once everything is applied; clearing initializing afterwards lets later
            // changes be saved.
            OnSettingsLoaded?.Invoke();
            initializing = false;
        }
        #endregion
        #region Settings changes
        public void SetResolution(int target, bool save = true)
        {
            // target is a step, not an index: -1 and 1 move through the list, 0 reapplies the
            // current entry, and larger steps are rejected.
            if (Mathf.Abs(target) > 1)
            {
                Log.Error(this, "Invalid resolution argument, must be 1, 0, or -1");
                return;
            }

            // Clamped rather than wrapped: with 5 options, index 4 plus 1 stays 4 and index 0
            // minus 1 stays 0.
            currentResolutionIndex = Mathf.Clamp(currentResolutionIndex + target, 0, resolutions.Count - 1);
            ResolutionOption currentResolution = resolutions[currentResolutionIndex];

            // Applied with the currently selected screen mode, so size and mode take effect
            // together.
            Screen.SetResolution(
                currentResolution.properties.width,
                currentResolution.properties.height,
                screenModeOptions[currentScreenModeIndex].mode
            );

            if (save)
            {
                Save();
            }

            OnResolutionChanged?.Invoke();
        }

        public void SetScreenMode(int target, bool save = true)
        {
            if (Mathf.Abs(target) > 1)
            {
                Log.Error(this, "Invalid fullscreen argument, must be 1, 0, or -1");
                return;
            }

            // Same stepping rule over the three modes: from Fullscreen (2) a step of 1 stays 2.
            currentScreenModeIndex = Mathf.Clamp(currentScreenModeIndex + target, 0, screenModeOptions.Count - 1);
            Screen.fullScreenMode = screenModeOptions[currentScreenModeIndex].mode;

            if (save)
            {
                Save();
            }

            OnScreenModeChanged?.Invoke();
        }

        public void SetQualityLevel(int target, bool save = true)
        {
            if (Mathf.Abs(target) > 1)
            {
                Log.Error(this, "Invalid quality argument, must be 1, 0, or -1");
                return;
            }

            // Steps within the quality names; passing true lets Unity apply expensive changes
            // immediately.
            currentQualityIndex = Mathf.Clamp(currentQualityIndex + target, 0, qualityLevels.Length - 1);
            QualitySettings.SetQualityLevel(currentQualityIndex, true);

            if (save)
            {
                Save();
            }
            OnQualityLevelChanged?.Invoke();
        }

        /// <summary>
        /// Sets an absolute level rather than a step; Load uses it for the stored index.
        /// </summary>
        public void SetQualityToLevel(int target, bool save = true)
        {
            currentQualityIndex = target;
            QualitySettings.SetQualityLevel(currentQualityIndex, true);

            if(save)
            {
                Save();
            }
            OnQualityLevelChanged?.Invoke();
        }

        public void SetVolume(float target, bool save = true)
        {
            currentVolume = Mathf.Clamp(target, 0f, 1f);
            // MasterVolume is an exposed mixer parameter; volume 0 maps to volumeRange.x and 1 to
            // volumeRange.y, so 0.5 with the default range gives 0.5005.
            mixer.SetFloat("MasterVolume", Mathf.Lerp(volumeRange.x, volumeRange.y, currentVolume));

            if (save)
            {
                Save();
            }
            OnVolumeChanged?.Invoke();
        }

        public void SetInvertLook(bool newInvertLook, bool save = true)
        {
            invertLook = newInvertLook;
            if (save)
            {
                Save();
            }
            OnInvertLookChanged?.Invoke();
        }

        public void SetSouthpaw(bool newSouthpaw, bool save = true)
        {
            southpaw = newSouthpaw;
            if (save)
            {
                Save();
            }
            OnSouthpawChanged?.Invoke();
        }

        public void SetSensitivity(float target, bool save = true)
        {
            // Clamped to 0..1; the mapping into a device range happens later in LookSens.
            sensitivity = Mathf.Clamp(target, 0f, 1f);
            if (save)
            {
                Save();
            }
            OnSensitivityChanged?.Invoke();
        }

        public List<InputDevice> GetInputDevices()
        {
            // Index 0 is always a keyboard entry built here; InControl devices follow in
            // InputManager's order.
            List<InputDevice> newList = new List<InputDevice>();
            InputDevice kb = new InputDevice("Keyboard");
            newList.Add(kb);

            foreach (var device in InputManager.Devices)
            {
                newList.Add(device);
            }
            return newList;
        }

        public void SetInputDevice(int target)
        {
            if (Mathf.Abs(target) > 1)
            {
                Log.Error(this, "Invalid quality argument, must be 1, 0, or -1");
                return;
            }

            // Clamped step like the display settings; only the index and the callback change, not
            // any Unity state.
            currentInputDeviceIndex = Mathf.Clamp(currentInputDeviceIndex + target, 0, inputDevices.Count - 1);

            OnInputDeviceChanged?.Invoke();
        }

        private void OnDeviceAttached(InputDevice inputDevice)
        {
            inputDevices = GetInputDevices();
        }

        public void SetActionBinding(PlayerAction target)
        {
            // Starts listening for the next input on this action; the new binding arrives later
            // through OnBindingsChanged.
            target.ListenForBinding();
            // A listen that ended without a change leaves its handler behind; it is removed first.
            if (lastBoundAction != null) lastBoundAction.OnBindingsChanged -= SendUpdatedBindings;
            target.OnBindingsChanged += SendUpdatedBindings;
            lastBoundAction = target;

            // Stores the bindings as they stand before the new one is captured;
            // SendUpdatedBindings saves again once it arrives.
            Save();
        }

        public void SetBindingsToDefault()
        {
            // Restores the default bindings, then notifies listeners and saves.
            playerInput.Reset();
            OnInputBindingsChanged?.Invoke();
            Save();
        }

        private void SendUpdatedBindings()
        {
            // Detaches itself so one listen produces one notification and one save.
            lastBoundAction.OnBindingsChanged -= SendUpdatedBindings;
            OnInputBindingsChanged?.Invoke();
            Save();
        }
        #endregion
    }
}
