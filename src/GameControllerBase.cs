/*
 * Provides the base behaviour for controllers that each own one game state; a controller runs its
 * per-frame logic only while the global state equals its own and control is enabled. On Start it
 * enables control, fetches input, registers with GameManager, syncs to the current state and then
 * subscribes to state and input-binding changes, which OnDestroy removes. A state change from
 * GameManager, or a game-state event with valid options, runs ProcessNewGameState and raises a
 * flag that makes the next Update return early. Subclasses hook in through the virtual start,
 * update, activation and input methods.
 */
using System.Linq;
using QFSW.QC;
using InControl;
using UnityEngine;
using Sirenix.OdinInspector;

namespace polymorphic
{
    public class GameControllerBase : SerializedMonoBehaviour
    {
        [SerializeField] protected GameState controllerState;
        [SerializeField] protected bool canControl;

        private bool gameStateChangedThisFrame = false;

        protected PlayerInput playerInput;

        public GameState ControllerState => controllerState;
        public bool CanControl
        {
            get => canControl;
            protected set => canControl = value;
        }
        public bool IsUsingGamepad { get; protected set; }

        void Start()
        {
            SetCanControl(true);

            SetPlayerInput();
            // Subscribed to the instance fetched here; a SetPlayerInput that replaces playerInput
            // later moves the handler to the new one.
            playerInput.OnLastInputTypeChanged += ChangeControlType;

            ControllerStart();

            GameManager.Main.RegisterController(this);
            // Runs before subscribing, so the controller matches the state already in effect, and
            // its flag makes the first Update skip.
            UpdateGameState();
            GameManager.Main.OnGameStateChanged += UpdateGameState;

            GameManager.Main.Settings.OnInputBindingsChanged += SetPlayerInput;
        }
        void Update()
        {
            if (gameStateChangedThisFrame)
            {
                //This check prevents the event execution from running in the SAME FRAME as the controller Start()
                gameStateChangedThisFrame = false;
                return;
            }

            if (GameManager.Main.GameState != controllerState)
            {
                return;
            }

            if (CanControl)        ControllerUpdate();
        }

        void OnDestroy()
        {
            if (playerInput != null)
                playerInput.OnLastInputTypeChanged -= ChangeControlType;
            GameManager.Main.OnGameStateChanged -= UpdateGameState;
            GameManager.Main.Settings.OnInputBindingsChanged -= SetPlayerInput;
        }

        protected virtual void ControllerStart()
        {

        }

        protected virtual void ControllerUpdate()
        {

        }

        protected virtual void SetControllerActive()
        {

        }

        public virtual void SetControllerInactive()
        {

        }

        public void ReceiveGameStateEvent(GameEvent _event, ObjectDataSO _source, EventOptions _options)
        {
            // This is an exact type match, so an options object of a subclass of
            // GameStateEventOptions is rejected with the error below.
            if (_options.GetType() == typeof(GameStateEventOptions))
            {
                var options = _options as GameStateEventOptions;

                ProcessNewGameState(options.targetState);
                gameStateChangedThisFrame = true;
            }
            else
            {
                Log.Error(this, $"{_event.name} tried to change the game state, but the options were of the incorrect type");
            }
        }
        private void UpdateGameState()
        {
            ProcessNewGameState(GameManager.Main.GameState);
            gameStateChangedThisFrame = true;
        }
        /// <summary>
        /// The base only activates on a matching state; nothing here calls SetControllerInactive,
        /// so deactivation is left to overrides.
        /// </summary>
        protected virtual void ProcessNewGameState(GameState newState)
        {
            if (newState == controllerState)
            {
                SetControllerActive();
            }
        }
        public virtual bool TransitionIsValid()
        {
            return true;
        }
        /// <summary>
        /// Sends the request with this controller attached; whether the change happens is decided
        /// by GameManager.
        /// </summary>
        protected void TransitionToState(GameState targetState)
        {
            GameManager.Main.RequestGameStateChange(targetState, this);
        }
        public void TransitionToThisController()
        {
            TransitionToState(controllerState);
        }
        public virtual void SetPlayerInput()
        {
            playerInput = GameManager.Main.Settings.Input;
        }
        /// <summary>
        /// Only device bindings count as gamepad; keyboard and mouse sources both leave
        /// IsUsingGamepad false.
        /// </summary>
        protected virtual void ChangeControlType(BindingSourceType controlType)
        {
            IsUsingGamepad = controlType == BindingSourceType.DeviceBindingSource;
        }

        public virtual void SetCanControl(bool b)
        {
            CanControl = b;
            Log.Info(this, $"CanControl set to {b}", Log.Source.System);
        }
    }
}
