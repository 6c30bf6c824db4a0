/*
 * Owns every menu screen and decides which one is active, fading menus in, out and between each
 * other with coroutines and routing each frame's menu input to the active menu. isFading blocks
 * input and makes state transitions invalid while a fade runs, and controlLocked stops fades from
 * handing control back, so the startup lock and the quit sequence keep the player out until they
 * release it. Starting a game fades a loading canvas over the menus while the level loads, then
 * switches to the Player state; quitting fades another canvas while the main level loads and the
 * menus swap behind it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using InControl;

namespace polymorphic
{
    public class MenuController : GameControllerBase
    {
        /// <summary>
        /// Seconds for a full show or hide fade and for the two-part menu-to-menu swap; each fade
        /// divides 1 by these to get progress per second.
        /// </summary>
        [SerializeField] private float showHideTime = 0.6f,
                                       transitionTime = 0.3f;

        [SerializeField] private GameEvent teleportPlayerEvent;

        private List<MenuBase> allMenus = new List<MenuBase>();
        private bool isFading,
                     controlLocked;
        
        [SerializeField] private MenuBase mainMenu;
        [SerializeField] private MenuBase playMenu;
        [SerializeField] private MenuBase newGameMenu;
        [SerializeField] private MenuBase loadGameMenu;
        [SerializeField] private MenuBase settingsMenu;
        [SerializeField] private MenuBase quitMenu;
        [SerializeField] private MenuBase pauseMenu;
        
        [SerializeField] private CanvasGroup menuBG;
        [SerializeField] private RawImage mainMenuBG;
        [SerializeField] private CanvasGroup loadGameCanvas,
                                             loadMenuCanvas;

        /// <summary>
        /// Minimum seconds each loading canvas stays fully shown before readiness is checked.
        /// </summary>
        [SerializeField] private float loadGameMinHangTime,
                                       loadMenuMinHangTime;

        [SerializeField] private HUDController hud;

        [SerializeField] private MenuBase activeMenu;

        [SerializeField] private bool debugClicks;
        [SerializeField] private GameObject lastClickedObject;
        
        /// <summary>
        /// Menus read this to decide whether a page switch selects an element.
        /// </summary>
        public BindingSourceType BindingSourceType => playerInput.LastInputType;
        
        /// <summary>
        /// Unless the scene was loaded directly in the editor, control starts off and locked until
        /// UnlockController. Each menu is initialized with this controller and then has its
        /// GameObject turned off, so menus only appear through ShowHideMenu or TransitionMenus.
        /// </summary>
        protected override void ControllerStart()
        {
            if(!GameManager.Main.IsEditorDirectLoad)
            {
                SetCanControl(false);
                controlLocked = true;
            }
            
            playerInput = PlayerInput.MenuBindings();
            controllerState = GameState.Menu;
            
            allMenus.Add(mainMenu);
            allMenus.Add(playMenu);
            allMenus.Add(newGameMenu);
            allMenus.Add(loadGameMenu);
            allMenus.Add(settingsMenu);
            allMenus.Add(quitMenu);
            allMenus.Add(pauseMenu);

            foreach(MenuBase m in allMenus)
            {
                m.Initialize(this);
                m.gameObject.SetActive(false);
            }

            menuBG.alpha = 0;
            menuBG.gameObject.SetActive(false);
            
            mainMenuBG.enabled = false;
            
            hud.Initialize();
        }

        /// <summary>
        /// Acts only while no fade runs and control is allowed. While a settings binding is being
        /// captured, only Cancel is read, and the early return keeps other presses from also moving
        /// through the menu.
        /// </summary>
        protected override void ControllerUpdate()
        {
            if(isFading || !CanControl) return;

            if(GameManager.Main.Settings.IsBindingControl)
            {
                if(playerInput.Cancel.WasPressed)
                    ((SettingsMenu)settingsMenu).CancelBinding();
                
                return;
            }

            if(playerInput.Console.WasPressed)
                TransitionToState(GameState.Console);
            
            if(playerInput.EventPad.WasPressed)
                TransitionToState(GameState.EventPad);

            // Cancel or Menu closes the pause menu outright; other menus go to their back menu
            // unless they have none or are locked.
            if(playerInput.Cancel.WasPressed || playerInput.Menu.WasPressed)
            {
                if(activeMenu == pauseMenu)
                    HideMenus();
                else if(activeMenu.BackMenu != null && !activeMenu.IsLocked)
                    TransitionToMenu(activeMenu.BackMenu);
            }

            // Each check is independent, so several presses in one frame all act on the active
            // menu in this order.
            if(playerInput.UITrigger.WasPressed) activeMenu.TriggerSelectedElement();
            if(playerInput.UISelectUp.WasPressed) activeMenu.SelectPreviousElement();
            if(playerInput.UISelectDown.WasPressed) activeMenu.SelectNextElement();

            if(playerInput.UISelectRight.WasPressed)
                activeMenu.TriggerValueChangeOnSelectedElement(1);
            
            if(playerInput.UISelectLeft.WasPressed)
                activeMenu.TriggerValueChangeOnSelectedElement(-1);

            if(playerInput.NextPage.WasPressed)
                activeMenu.SwitchToNextPage();

            if(playerInput.PrevPage.WasPressed)
                activeMenu.SwitchToPreviousPage();
        }
        
        #region Controller Operations ------------------------------
        /// <summary>
        /// Becoming the active controller sets the cursor and fades in the pause or main menu.
        /// </summary>
        protected override void SetControllerActive()
        {
            SetCursorActive();
            ShowMenus();
        }

        public override void SetControllerInactive()
        {
            base.SetControllerInactive();
        }

        protected override void ProcessNewGameState(GameState newState)
        {
            base.ProcessNewGameState(newState);
        }

        /// <summary>
        /// A game state change is refused while a fade coroutine has isFading set.
        /// </summary>
        public override bool TransitionIsValid()
        {
            return !isFading;
        }
        #endregion // Controller Operations
        #region Input Methods -------------------------------------
        /// <summary>
        /// When there was no previous set, no handler is attached here.
        /// </summary>
        public override void SetPlayerInput()
        {
            // A new set replaces the old one, so the control type handler moves to it.
            var previous = playerInput;
            playerInput = PlayerInput.MenuBindings();
            if (previous != null)
            {
                previous.OnLastInputTypeChanged -= ChangeControlType;
                playerInput.OnLastInputTypeChanged += ChangeControlType;
            }
        }

        /// <summary>
        /// The cursor follows the new input type only while the game is in this controller's state.
        /// </summary>
        protected override void ChangeControlType(BindingSourceType controlType)
        {
            base.ChangeControlType(controlType);

            if(GameManager.Main.GameState != controllerState)
                return;

            SetCursorActive();
        }
        #endregion // Input Methods
        
        /// <summary>
        /// Clears the startup lock set in ControllerStart; until this runs, fades leave CanControl
        /// alone.
        /// </summary>
        public void UnlockController()
        {
            controlLocked = false;
            SetCanControl(true);
        }

        private void LogControlType(BindingSourceType type)
        {
            Log.Info(this, $"New type: {type}", Log.Source.Generic, Log.Color.White);
        }
        #region Control Methods -----------------------------------
        public bool IsFading => isFading;

        /// <summary>
        /// The pause menu is used when the scene was loaded directly in the editor or a level other
        /// than "Core" is active; otherwise the main menu appears.
        /// </summary>
        public void ShowMenus()
        {
            if(GameManager.Main.IsEditorDirectLoad || GameManager.Main.Level.ActiveLevelName != "Core")
            {
                StartCoroutine(ShowHideMenu(pauseMenu, false));
                return;
            }
            
            StartCoroutine(ShowHideMenu(mainMenu, false));
        }

        public void HideMenus()
        {
            StartCoroutine(ShowHideMenu(activeMenu, true));
        }

        public void TransitionToMenu(MenuBase target)
        {
            StartCoroutine(TransitionMenus(activeMenu, target));
        }

        /// <summary>
        /// Keeps the cursor inside the window, visible unless IsUsingGamepad is true.
        /// </summary>
        public void SetCursorActive()
        {
            Cursor.lockState = CursorLockMode.Confined;
            Cursor.visible = !IsUsingGamepad;
        }
        
        /// <summary>
        /// Fades target and the shared menu backdrop together from the target's current alpha to 1
        /// or 0. The menu is deactivated first so nothing is selected or interactable during the
        /// fade. With showHideTime 0.6 the rate is about 1.67 per second, so at 60 frames per
        /// second progress grows about 0.028 a frame and the fade takes about 36 frames; Lerp
        /// clamps, so overshooting 1 is harmless and the final assignment lands exactly on the end
        /// value.
        /// </summary>
        private IEnumerator ShowHideMenu(MenuBase target, bool isHiding)
        {
            Log.Info(this, "Transitioning " + target.name, Log.Source.UI, Log.Color.White);

            isFading = true;

            float rate = 1/showHideTime;
            float progress = 0;

            float start = target.Alpha;
            float end = isHiding ? 0 : 1;

            if(!isHiding)
            {
                target.gameObject.SetActive(true);
                menuBG.gameObject.SetActive(true);
                // The main-menu backdrop image shows only behind the main menu.
                mainMenuBG.enabled = target == mainMenu;
            }

            target.SetActive(false);

            while(progress < 1)
            {
                progress += rate * Time.deltaTime;
                float a = Mathf.Lerp(start, end, progress);
                
                target.Alpha = a;
                menuBG.alpha = a;
                
                yield return null;
            }

            target.Alpha = end;
            isFading = false;

            // Hiding turns the objects off afterwards and, only for the pause menu, hands the game
            // back to the Player state. Showing reactivates the menu so it selects its first
            // element, records it as active and, for the main menu, raises the teleport event.
            if(isHiding)
            {
                if(!controlLocked)
                    CanControl = false;
                
                target.gameObject.SetActive(false);
                menuBG.gameObject.SetActive(false);

                if(target == pauseMenu)
                    TransitionToState(GameState.Player);
            }
            else
            {
                target.SetActive(true);
                activeMenu = target;

                if(!controlLocked)
                    CanControl = true;

                if(target == mainMenu)
                    teleportPlayerEvent.Raise(this);
            }            
        }

        /// <summary>
        /// Fades menuA out and then menuB in, each half at twice the rate, so with transitionTime
        /// 0.3 each half takes about 0.15 seconds and the whole swap about 0.3. Both menus are
        /// deactivated first, clearing selection and interaction; menuA is reset to page 0 once
        /// hidden so it reopens there, and menuB becomes interactable and selected only after its
        /// fade ends.
        /// </summary>
        private IEnumerator TransitionMenus(MenuBase menuA, MenuBase menuB)
        {
            isFading = true;
            if(!controlLocked) CanControl = false;

            float rate = 1 / transitionTime * 2;
            float progress = 0;
            
            menuA.SetActive(false);
            menuB.SetActive(false);

            while(progress < 1)
            {
                progress += rate * Time.deltaTime;
                menuA.Alpha = Mathf.Lerp(1, 0, progress);
                yield return null;
            }

            menuA.Alpha = 0;
            menuA.gameObject.SetActive(false);
            menuA.ResetPage();

            // menuB's GameObject is turned on only after menuA has fully faded, so this coroutine
            // never shows both at once.
            menuB.gameObject.SetActive(true);

            progress = 0;

            while(progress < 1)
            {
                progress += rate * Time.deltaTime;
                menuB.Alpha = Mathf.Lerp(0, 1, progress);
                yield return null;
            }

            menuB.Alpha = 1;
            menuB.Interactable = true;
            activeMenu = menuB;
            menuB.SetActive(true);

            isFading = false;

            if(!controlLocked) CanControl = true;
        }
        #endregion // Control Methods
        #region Game Functions ------------------------------------
        /// <summary>
        /// Each start button passes its command as an int; Continue and LoadGame lead to the same
        /// load call.
        /// </summary>
        public void StartNewGame()
        {
            StartCoroutine(StartGameSequence((int)GameManager.MainMenuCommand.NewGame));
        }

        public void StartContinueGame()
        {
            StartCoroutine(StartGameSequence((int)GameManager.MainMenuCommand.Continue));
        }

        public void StartLoadGame()
        {
            StartCoroutine(StartGameSequence((int)GameManager.MainMenuCommand.LoadGame));
        }

        public void QuitToMainMenu(bool isMainMenuTarget)
        {
            StartCoroutine(QuitToMainSequence(isMainMenuTarget));
        }

        public void QuitToDesktop()
        {
            Application.Quit();
        }

        public void SaveGame()
        {
            GameManager.Main.Saver.StartSave();
        }

        public void ResetBinds()
        {
            GameManager.Main.Settings.SetBindingsToDefault();
        }

        /// <summary>
        /// Fades the loading canvas in over showHideTime, starts the level load matching gameType,
        /// and hides the active menu behind the canvas in a separate coroutine. It then waits at
        /// least loadGameMinHangTime and until the level reports ready, fades the canvas out and
        /// switches to the Player state. A gameType outside the three commands starts no load.
        /// </summary>
        private IEnumerator StartGameSequence(int gameType, int loadIndex = 0)
        {
            SetCanControl(false);
            loadGameCanvas.gameObject.SetActive(true);

            loadGameCanvas.alpha = 0;
            float rate = 1/showHideTime;
            float progress = 0;

            while(progress < 1)
            {
                progress += rate * Time.deltaTime;
                loadGameCanvas.alpha = Mathf.Lerp(0, 1, progress);
                yield return null;
            }

            loadGameCanvas.alpha = 1;

            switch(gameType)
            {
                case (int)GameManager.MainMenuCommand.NewGame:  GameManager.Main.Level.StartLoadNewGame(); break;
                case (int)GameManager.MainMenuCommand.Continue: GameManager.Main.Level.StartLoadFromSave(); break;
                case (int)GameManager.MainMenuCommand.LoadGame: GameManager.Main.Level.StartLoadFromSave(); break;
            }

            HideMenus();

            yield return new WaitForSeconds(loadGameMinHangTime);

            while(!GameManager.Main.Level.IsGameReadyToPlay)
                yield return null;
            
            progress = 0;

            while(progress < 1)
            {
                progress += rate * Time.deltaTime;
                loadGameCanvas.alpha = Mathf.Lerp(1, 0, progress);
                yield return null;
            }

            loadGameCanvas.gameObject.SetActive(false);
            TransitionToState(GameState.Player);
        }

        /// <summary>
        /// Locks control and marks a fade for the sequence; setting controlLocked keeps the nested
        /// menu transition from restoring control early. Once the loading canvas is opaque, the
        /// main level load starts and the active menu swaps to the main or quit menu behind it. The
        /// canvas clears only after loadMenuMinHangTime and once "Core" is the active level, and
        /// only then is control unlocked.
        /// </summary>
        private IEnumerator QuitToMainSequence(bool isMainMenuTarget)
        {
            SetCanControl(false);
            isFading = true;
            controlLocked = true;

            Log.Info(this, $"Starting. CanControl={CanControl}, isFading={isFading}", Log.Source.Generic, Log.Color.White);

            loadMenuCanvas.gameObject.SetActive(true);

            loadMenuCanvas.alpha = 0;
            float rate = 1/showHideTime;
            float progress = 0;

            while(progress < 1)
            {
                progress += rate * Time.deltaTime;
                loadMenuCanvas.alpha = Mathf.Lerp(0, 1, progress);
                yield return null;
            }

            loadMenuCanvas.alpha = 1;

            GameManager.Main.Level.StartLoadMainMenu();
            MenuBase targetMenu = isMainMenuTarget ? mainMenu : quitMenu;
            TransitionToMenu(targetMenu);

            menuBG.gameObject.SetActive(true);
            mainMenuBG.enabled = true;
            
            yield return new WaitForSeconds(loadMenuMinHangTime);

            // Polls once per frame until the level system reports "Core" as active.
            while(GameManager.Main.Level.ActiveLevelName != "Core")
                yield return null;
            
            progress = 0;

            while(progress < 1)
            {
                progress += rate * Time.deltaTime;
                loadMenuCanvas.alpha = Mathf.Lerp(1, 0, progress);
                yield return null;
            }

            loadMenuCanvas.alpha = 0;
            loadMenuCanvas.gameObject.SetActive(false);
            controlLocked = false;
            SetCanControl(true);

            isFading = false;
        }
        #endregion
    }
}
