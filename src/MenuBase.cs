/*
 * Drives one menu screen made of pages, each a GameObject holding UIElements, and keeps a page
 * index and an element index that every selection and input call reads. A MenuController calls
 * Initialize once, then toggles the menu with SetActive and forwards navigation and confirm input
 * to the page, element and trigger methods. Fading is driven from outside through Alpha and
 * Interactable on the CanvasGroup. An element index of -1 means no element is selected; page
 * switches under mouse input leave it there, and trigger and value-change calls then do nothing.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using InControl;

namespace polymorphic
{
    public class MenuBase : MonoBehaviour
    {
        [SerializeField] protected MenuPage[] pages;
        [SerializeField] protected bool loopElementSelection = true,
                                        loopPageSelection;

        [SerializeField] protected RawImage backgroundOverride;
        [SerializeField] protected CanvasGroup canvasGroup;

        /// <summary>
        /// Set only in Initialize; it supplies the last input type for page switches and performs
        /// the move to the back menu.
        /// </summary>
        private MenuController controller;

        /// <summary>
        /// Target of TransitionToBackMenu and of Cancel input in the controller; the controller
        /// skips Cancel navigation when this is null.
        /// </summary>
        [SerializeField] protected MenuBase backMenu;

        /// <summary>
        /// isLocked is read through IsLocked by the controller to block Cancel navigation; it is
        /// protected, so only this class or a subclass can set it.
        /// </summary>
        protected bool isActive,
                       isLocked;
        protected int selectedPageIndex,
                      selectedElementIndex;

        public AudioObject pageClips;
        [HideInInspector] public AudioSource audioSource;  

        public GameControllerBase Controller => controller;
        public CanvasGroup CanvasGroup => canvasGroup;
        public float Alpha
        {
            get { return canvasGroup.alpha; }
            set { canvasGroup.alpha = value; }
        }
        public bool Interactable
        {
            get { return canvasGroup.interactable; }
            set { canvasGroup.interactable = value; }
        }
        public MenuBase BackMenu => backMenu;
        public bool IsLocked => isLocked;

        public int PageIndex
        {
            get {return selectedPageIndex;}
            protected set {selectedPageIndex = value;}
        }

        public int ElementIndex
        {
            get {return selectedElementIndex;}
            protected set {selectedElementIndex = value;}
        }

        /// <summary>
        /// One page: its parent is switched on to show the page and off to hide it, and elements
        /// lists the selectable items in navigation order.
        /// </summary>
        [System.Serializable]
        protected struct MenuPage
        {
            public GameObject parent;
            public UIElement[] elements;
        }

        /// <summary>
        /// Starts the menu hidden and non-interactable, then activates each page's parent while its
        /// elements are enabled and initialized, and deactivates it again. Afterwards only page 0's
        /// parent is left active.
        /// </summary>
        public virtual void Initialize(MenuController mc)
        {
            if(TryGetComponent<AudioSource>(out var source))
            {
                audioSource = source;
            }
            audioSource = GetComponent<AudioSource>();
            canvasGroup.alpha = 0;
            canvasGroup.interactable = false;

            controller = mc;

            foreach(MenuPage mp in pages)
            {
                mp.parent.SetActive(true);

                foreach(UIElement e in mp.elements)
                {
                    e.enabled = true;
                    e.Initialize(this);
                }

                mp.parent.SetActive(false);
            }
            
            pages[0].parent.SetActive(true);
        }
    
        #region Unity Methods ------------------------------------
        /// <summary>
        /// Runs in the editor and makes sure canvasGroup is filled, reusing an existing CanvasGroup
        /// on the object or adding one.
        /// </summary>
        private void OnValidate()
        {
            if(canvasGroup == null)
            {
                if(TryGetComponent<CanvasGroup>(out var canvas)) { canvasGroup = canvas; }
                else
                {
                    gameObject.AddComponent<CanvasGroup>();
                    canvasGroup = GetComponent<CanvasGroup>();
                }
            }
        }
        #endregion
        #region Control Methods -----------------------------------
        /// <summary>
        /// Activating enables interaction, shows only page 0 when there are several pages, and
        /// selects element 0 with the initial flag; with a single page the page parent is left as
        /// it is. Deactivating clears selection on every element of every page, not just the
        /// current one.
        /// </summary>
        public virtual void SetActive(bool b)
        {
            isActive = b;
            
            canvasGroup.interactable = b;

            if(isActive) // Set initial element active state.
            {
                if(pages.Length > 1)
                {
                    foreach(MenuPage page in pages)
                        page.parent.SetActive(false);

                    PageIndex = 0;
                    pages[PageIndex].parent.SetActive(true);
                }

                ElementIndex = 0;
                SetElementSelected(ElementIndex, true);
            }
            else
            {
                foreach(MenuPage page in pages)
                    foreach(UIElement element in page.elements)
                        element.SetSelected(false);
            }
        }
        #region Selection -----------------------------------------
        public void SwitchToNextPage()
        {
            SwitchPage(1);
        }

        public void SwitchToPreviousPage()
        {
            SwitchPage(-1);
        }

        public void ResetPage()
        {
            SwitchPage(0);
        }

        /// <summary>
        /// Jumps to a given page index; only negative values and exactly pages.Length are wrapped
        /// or clamped, so with 3 pages and looping off, -1 becomes 0 and 3 becomes 2. Under mouse
        /// input no element is selected (index -1); otherwise element 0 is.
        /// </summary>
        public void SwitchToPage(int newIndex)
        {
            if(pages.Length < 2) return;

            pages[PageIndex].parent.SetActive(false);

            if(newIndex < 0)
                newIndex = loopPageSelection ? pages.Length-1 : 0;

            if(newIndex == pages.Length)
                newIndex = loopPageSelection ? 0 : pages.Length-1;

            // The old page's selection must be cleared before PageIndex changes, since afterwards
            // the index refers to the new page.
            if(ElementIndex >= 0)
                pages[PageIndex].elements[ElementIndex].SetSelected(false);

            PageIndex = newIndex;
            pages[PageIndex].parent.SetActive(true);

            if(controller.BindingSourceType != BindingSourceType.MouseBindingSource)
            {
                ElementIndex = 0;
                pages[PageIndex].elements[ElementIndex].SetSelected(true, true);
            }
            else
                ElementIndex = -1;

            if (audioSource && pageClips)
            {
                pageClips.Play(audioSource);
            }
        }

        /// <summary>
        /// Moves by increment pages, with 0 meaning page 0 rather than staying put. Example with 3
        /// pages, on page 2, increment 1: newPage is 3, which becomes 0 when looping and 2
        /// otherwise.
        /// </summary>
        protected void SwitchPage(int increment)
        {
            if(pages.Length < 2) return;
            
            pages[PageIndex].parent.SetActive(false);

            int newPage = 0;
            if(increment != 0)
            {
                newPage = PageIndex + increment;
                if(newPage < 0) newPage = loopPageSelection ? pages.Length-1 : 0;
                if(newPage == pages.Length) newPage = loopPageSelection ? 0 : pages.Length-1;
            }

            if(ElementIndex >= 0)
                pages[PageIndex].elements[ElementIndex].SetSelected(false);

            PageIndex = newPage;
            pages[PageIndex].parent.SetActive(true);

            // Selects the first element that can be selected; if none can, none is selected.
            ElementIndex = -1;
            for(int i = 0; i < pages[PageIndex].elements.Length; i++)
                if(pages[PageIndex].elements[i].CanBeSelected)
                {
                    ElementIndex = i;
                    pages[PageIndex].elements[ElementIndex].SetSelected(true, true);
                    break;
                }
        
            // The page sound plays only when both an AudioSource and a clip set are present.
            if (audioSource && pageClips)
            {
                pageClips.Play(audioSource);
            }
        }

        public void SelectNextElement()
        {
            SetElementSelected(GetValidElementIndex(1));
        }

        public void SelectPreviousElement()
        {
            SetElementSelected(GetValidElementIndex(-1));
        }

        /// <summary>
        /// Adds increment to the current element index and wraps or clamps only negative results
        /// and exactly Length. With 4 elements on index 3 and increment 1, target 4 becomes 0 when
        /// looping and 3 otherwise; from index -1 an increment of 1 gives 0.
        /// </summary>
        protected int GetValidElementIndex(int increment)
        {
            int target = ElementIndex + increment;

            if(target < 0)
                target = loopElementSelection ? pages[PageIndex].elements.Length-1 : 0;

            if(target == pages[PageIndex].elements.Length)
                target = loopElementSelection ? 0 : pages[PageIndex].elements.Length-1;

            return target;
        }

        /// <summary>
        /// Clears selection on every element of the current page, then records target and selects
        /// it; a negative target leaves nothing selected. initial is passed through to the element.
        /// </summary>
        public void SetElementSelected(int target, bool initial = false)
        {
            foreach(UIElement e in pages[PageIndex].elements)
                e.SetSelected(false);

            ElementIndex = target;

            if(target >= 0)
                pages[PageIndex].elements[ElementIndex].SetSelected(true, initial);
        }

        /// <summary>
        /// Looks target up by reference in the current page only; an element not on that page
        /// changes nothing.
        /// </summary>
        public void SetElementSelected(UIElement target)
        {
            for(int i = 0; i < pages[PageIndex].elements.Length; i++)
            {
                if(pages[PageIndex].elements[i] == target)
                {
                    SetElementSelected(i);
                    return;
                }
            }
        }
        #endregion // Selection
        #region Input ---------------------------------------------
        /// <summary>
        /// Passes a direction to the selected element (the controller sends 1 for right, -1 for
        /// left); does nothing when no element is selected.
        /// </summary>
        public virtual void TriggerValueChangeOnSelectedElement(int target)
        {
            if(ElementIndex >= 0)
                pages[PageIndex].elements[ElementIndex].TriggerValueChange(target);
        }

        /// <summary>
        /// Activates the selected element and logs the page:element pair; nothing happens at index
        /// -1.
        /// </summary>
        public virtual void TriggerSelectedElement()
        {
            if(ElementIndex >= 0)
            {
                pages[PageIndex].elements[ElementIndex].Trigger();
                Log.Info(this, $"Triggering {PageIndex}:{ElementIndex}", Log.Source.Generic, Log.Color.White);
            }
        }
        #region Transitions ---------------------------------------
        /// <summary>
        /// Hands the back menu to the controller, which fades this menu out and the back menu in.
        /// </summary>
        public void TransitionToBackMenu()
        {
            controller.TransitionToMenu(backMenu);
        }
        #endregion
        #endregion // Input
        #endregion // Control Methods
    }
}
