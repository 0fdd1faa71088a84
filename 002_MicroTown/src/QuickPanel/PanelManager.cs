/*
 * Owns every panel instance and keeps each one in one of four lists: closed, opening, open or
 * closing. The panel's own events move it between these lists, and each move re-sorts, updates the
 * input blocker and fades. Initialize must run before the rest, and ManagedUpdate must be called
 * every frame so that transitions advance. Opening reuses a closed instance of the type or
 * instantiates its prefab. Input goes first to receivers on the container, then to open panels
 * from the most recently opened down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using QuickTween;
using Sirenix.OdinInspector;
using UnityEngine;

namespace QuickPanel
{
    public class PanelManager : MonoBehaviour
    {
        public RectTransform panelContainer;

        [AssetList]
        public List<Panel> panelPrefabs;

        public PanelSorter panelSorter;

        public InputBlocker inputBlocker;

        public PanelFader panelFader;

        public DefaultPanelTweener defaultPanelTweener;
        public DefaultPanelBlocker defaultPanelBlocker;

        /// <summary>
        /// A created panel starts in _closedPanels. SwapPanelInLists then moves it, removing it
        /// from one list before adding it to the next.
        /// </summary>
        private List<Panel> _openPanels;
        private List<Panel> _closedPanels;
        private List<Panel> _openingPanels;
        private List<Panel> _closingPanels;

        public static PanelManager Instance { get; private set; }

        public event Action<Panel> PanelOpening;
        public event Action<Panel> PanelOpened;
        public event Action<Panel> PanelClosing;
        public event Action<Panel> PanelClosed;

        /// <summary>
        /// Frame after which piping turns back on, or -1 when nothing is pending.
        /// </summary>
        private int _inputPipingEnableFrame;
        private bool _inputPipingEnabled;

        /// <summary>
        /// Sets Instance and the lists; every other member depends on this having run. Prefabs
        /// marked preCreate are instantiated here.
        /// </summary>
        public void Initialize()
        {
            Instance = this;
            _openPanels = new List<Panel>();
            _closedPanels = new List<Panel> ();
            _openingPanels = new List<Panel>();
            _closingPanels = new List<Panel>();
            _inputPipingEnableFrame = -1;
            _inputPipingEnabled = true;

            panelFader.Initialize();

            PrecreatePanels();
        }

        public void ManagedUpdate(float deltaTime)
        {
            TryToEnableInputPiping();
            
            // Each loop iterates a copy, so a panel that moves to another list through its
            // callbacks during ProcessDesiredState does not disturb the iteration.
            var openingCopy = new List<Panel>(_openingPanels);
            for (var i = 0; i < openingCopy.Count; i++)
            {
                // Panels in transition update their tweener, while open panels update themselves
                // at the last loop.
                openingCopy[i].panelTweener.ManagedUpdate(deltaTime);
                openingCopy[i].ProcessDesiredState();
            }

            var closingCopy = new List<Panel>(_closingPanels);
            for (var i = 0; i < closingCopy.Count; i++)
            {
                closingCopy[i].panelTweener.ManagedUpdate(deltaTime);
                closingCopy[i].ProcessDesiredState();
            }

            var openCopy = new List<Panel>(_openPanels);
            for (var i = 0; i < openCopy.Count; i++)
            {
                openCopy[i].ManagedUpdate(deltaTime);
                openCopy[i].ProcessDesiredState();
            }
        }

        #region Open/Close

        /// <summary>
        /// Reuses the first closed instance that is a T, otherwise instantiates the first prefab
        /// that is a T, and returns null when there is none. If a T is already open and none is
        /// closed, a second instance is created. The panel joins the opening list only when its
        /// PanelOpening event fires.
        /// </summary>
        public T OpenPanel<T>() where T : Panel
        {
            var panel = GetClosedPanel<T>();
            if (panel == null)
            {
                panel = CreatePanel<T>();
            }

            if (panel == null)
            {
                return null;
            }

            panel.RequestOpening();

            return panel;
        }

        public bool ClosePanel<T>() where T : Panel
        {
            // Open panels are preferred over opening ones. A panel that is already closing is not
            // found, so the call returns false.
            var panel = GetOpenPanel<T>() ?? GetOpeningPanel<T>();
            if (panel == null)
            {
                return false;
            }

            panel.RequestClosing();
            return true;
        }

        #endregion

        #region Getters

        [CanBeNull]
        [Pure]
        public T GetOpenPanel<T>() where T : Panel
        {
            for (var i = 0; i < _openPanels.Count; i++)
            {
                if (_openPanels[i] is T panel)
                {
                    return panel;
                }
            }

            return null;
        }

        [NotNull]
        [ItemNotNull]
        [Pure]
        public List<T> GetOpenPanels<T>() where T : Panel
        {
            var list = new List<T>();
            for (var i = 0; i < _openPanels.Count; i++)
            {
                if (_openPanels[i] is T panel)
                {
                    list.Add(panel);
                }
            }

            return list;
        }

        [NotNull]
        [ItemNotNull]
        [Pure]
        public List<Panel> GetAllOpenPanels()
        {
            var list = new List<Panel>();
            for (var i = 0; i < _openPanels.Count; i++)
            {
                list.Add(_openPanels[i]);
            }

            return list;
        }

        [NotNull]
        [ItemNotNull]
        [Pure]
        public List<T> GetOpenOrOpeningPanels<T>() where T : Panel
        {
            var list = new List<T>();
            for (var i = 0; i < _openPanels.Count; i++)
            {
                if (_openPanels[i] is T panel)
                {
                    list.Add(panel);
                }
            }

            for (var i = 0; i < _openingPanels.Count; i++)
            {
                if (_openingPanels[i] is T panel)
                {
                    list.Add(panel);
                }
            }

            return list;
        }

        [NotNull]
        [ItemNotNull]
        [Pure]
        public List<Panel> GetAllOpenOrOpeningPanels()
        {
            var list = new List<Panel>();
            for (var i = 0; i < _openPanels.Count; i++)
            {
                list.Add(_openPanels[i]);
            }

            for (var i = 0; i < _openingPanels.Count; i++)
            {
                list.Add(_openingPanels[i]);
            }

            return list;
        }

        [CanBeNull]
        public T GetOrOpenPanel<T>() where T : Panel
        {
            var panel = GetOpenPanel<T>();
            if (panel == null)
            {
                panel = OpenPanel<T>();
            }

            return panel;
        }

        public bool IsPanelOpen<T>() where T : Panel
        {
            return GetOpenPanel<T>() != null;
        }

        public bool IsPanelOpenOrOpening<T>() where T : Panel
        {
            return GetOpenPanel<T>() != null || GetOpeningPanel<T>() != null;
        }

        public bool IsPanelInteractable(Panel panel)
        {
            // The top (last opened) modal panel, checking open panels before opening ones, is the
            // only interactable panel. Every panel is interactable when there is no modal panel.
            var modalOpen = _openPanels.LastOrDefault(p => p.modality == Panel.Modality.Modal) ??
                            _openingPanels.LastOrDefault(p => p.modality == Panel.Modality.Modal);
            return modalOpen == null || modalOpen == panel;
        }

        #endregion

        #region Input

        /// <summary>
        /// Returns true while any panel is opening or closing, which swallows input during
        /// transitions, and false while piping is disabled. Only one action is taken, chosen by the
        /// priority order below, with Cancel ahead of Submit. If every flag is false it throws.
        /// </summary>
        public bool SendInput(bool uiLeft, bool uiRight, bool uiDown, bool uiUp, bool uiSubmit, bool uiCancel,
            bool uiClear, bool interface1, bool interface2, bool interface3)
        {
            if (_openingPanels.Count > 0 || _closingPanels.Count > 0)
            {
                return true;
            }

            if (!_inputPipingEnabled)
            {
                return false;
            }

            Panel.InputAction buttonPressed;
            if (uiLeft)
            {
                buttonPressed = Panel.InputAction.Left;
            }
            else if (uiRight)
            {
                buttonPressed = Panel.InputAction.Right;
            }
            else if (uiDown)
            {
                buttonPressed = Panel.InputAction.Down;
            }
            else if (uiUp)
            {
                buttonPressed = Panel.InputAction.Up;
            }
            else if (uiCancel)
            {
                buttonPressed = Panel.InputAction.Cancel;
            }
            else if (uiSubmit)
            {
                buttonPressed = Panel.InputAction.Sumbit;
            }
            else if (uiClear)
            {
                buttonPressed = Panel.InputAction.Clear;
            }
            else if (interface1)
            {
                buttonPressed = Panel.InputAction.Interface1;
            }
            else if (interface2)
            {
                buttonPressed = Panel.InputAction.Interface2;
            }
            else if (interface3)
            {
                buttonPressed = Panel.InputAction.Interface3;
            }
            else
            {
                throw new ArgumentOutOfRangeException();
            }

            var consumed = false;

            // Check panel manager children

            var components = panelContainer.GetComponents<IInputActionReceiver>();
            foreach (var component in components)
            {
                if (component.ProcessInput(buttonPressed))
                {
                    consumed = true;
                    break;
                }
            }

            // ...then panels

            if (!consumed)
            {
                // Reversed so that the most recently opened panel is asked first. Within a panel,
                // receivers are asked in GetComponentsInChildren order.
                var panelList = new List<Panel>(_openPanels);
                panelList.Reverse();
                foreach (var panel in panelList)
                {
                    var childComponents = panel.GetComponentsInChildren<IInputActionReceiver>();
                    foreach (var component in childComponents)
                    {
                        if (component.ProcessInput(buttonPressed))
                        {
                            // The first panel receiver that handles the action ends the search
                            // with true.
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Enabling is deferred. A call in frame 100 stores 101, and TryToEnableInputPiping needs
        /// 101 &lt; frameCount, so piping resumes in ManagedUpdate at frame 102 or later. A call
        /// while piping is already enabled does nothing.
        /// </summary>
        public void EnableInputPiping()
        {
            if (!_inputPipingEnabled)
            {
                _inputPipingEnableFrame = Time.frameCount + 1;
            }
        }

        public void DisableInputPiping()
        {
            // Takes effect at once and cancels any pending enable.
            _inputPipingEnabled = false;
            _inputPipingEnableFrame = -1;
        }

        private void TryToEnableInputPiping()
        {
            // The > 0 check excludes the -1 sentinel.
            if (!_inputPipingEnabled && _inputPipingEnableFrame > 0 && _inputPipingEnableFrame < Time.frameCount)
            {
                _inputPipingEnabled = true;
                _inputPipingEnableFrame = -1;
            }
        }

        #endregion

        #region Helpers

        private T GetClosedPanel<T>() where T : Panel
        {
            for (var i = 0; i < _closedPanels.Count; i++)
            {
                if (_closedPanels[i] is T panel)
                {
                    return panel;
                }
            }

            return null;
        }

        private T GetOpeningPanel<T>() where T : Panel
        {
            for (var i = 0; i < _openingPanels.Count; i++)
            {
                if (_openingPanels[i] is T panel)
                {
                    return panel;
                }
            }

            return null;
        }

        private T GetClosingPanel<T>() where T : Panel
        {
            for (var i = 0; i < _closingPanels.Count; i++)
            {
                if (_closingPanels[i] is T panel)
                {
                    return panel;
                }
            }

            return null;
        }

        private T CreatePanel<T>() where T : Panel
        {
            // The first prefab whose type is T, in panelPrefabs order.
            var panelByType = panelPrefabs.FirstOrDefault(p => p is T);
            if (panelByType == null)
            {
                return null;
            }

            return CreatePanel(panelByType) as T;
        }

        private Panel CreatePanel(Panel prefab)
        {
            // Parented without keeping world position so that it takes the container's layout. The
            // new panel starts in the closed list.
            var panel = Instantiate(prefab);
            panel.transform.SetParent(panelContainer, false);
            _closedPanels.Add(panel);

            // If we don't have a custom panel tweener, use the default

            if (panel.panelTweener == null)
            {
                panel.panelTweener = Instantiate(defaultPanelTweener);
                panel.panelTweener.transform.SetParent(panel.transform, false);
            }

            // The tweener and blocker are initialized before BaseInitialized and Initialized, so
            // both exist by then.
            panel.panelTweener.Initialize(panel);

            // If we don't have a custom panel blocker, use the default

            if (panel.panelBlocker == null)
            {
                panel.panelBlocker = Instantiate(defaultPanelBlocker);
                panel.panelBlocker.transform.SetParent(panel.transform, false);
            }

            panel.panelBlocker.Initialize(panel);

            panel.BaseInitialized();
            panel.Initialized();

            // Subscribed last, after initialization, so that the lifecycle callbacks only move a
            // fully set-up panel.
            panel.PanelOpening += OnOpening;
            panel.PanelOpened += OnOpened;
            panel.PanelClosing += OnClosing;
            panel.PanelClosed += OnClosed;
            return panel;
        }

        /// <summary>
        /// Panels marked preCreate are instantiated up front and wait in the closed list.
        /// </summary>
        private void PrecreatePanels()
        {
            for (var i = 0; i < panelPrefabs.Count; i++)
            {
                if (panelPrefabs[i].preCreate)
                {
                    CreatePanel(panelPrefabs[i]);
                }
            }
        }

        #endregion

        #region Panel callbacks

        private void OnOpening(Panel panel)
        {
            // Activated before the list move, so the panel is visible while its opening tween
            // runs.
            panel.gameObject.SetActive(true);

            SwapPanelInLists(panel, _closedPanels, _openingPanels);
            ArrangePanels();

            PanelOpening?.Invoke(panel);
        }

        private void OnOpened(Panel panel)
        {
            SwapPanelInLists(panel, _openingPanels, _openPanels);
            ArrangePanels();

            PanelOpened?.Invoke(panel);
        }

        private void OnClosing(Panel panel)
        {
            // Closing may start from either the opening list or the open list.
            var panelListToUse = _openingPanels.Contains(panel) ? _openingPanels : _openPanels;

            SwapPanelInLists(panel, panelListToUse, _closingPanels);
            ArrangePanels();

            PanelClosing?.Invoke(panel);
        }

        private void OnClosed(Panel panel)
        {
            // Raised before deactivation and before the list move, so listeners still see the
            // panel active and in the closing list.
            PanelClosed?.Invoke(panel);

            panel.gameObject.SetActive(false);

            SwapPanelInLists(panel, _closingPanels, _closedPanels);
            ArrangePanels();
        }

        private void SwapPanelInLists([NotNull] Panel panel, [NotNull] [ItemNotNull] List<Panel> oldList,
            [NotNull] [ItemNotNull] List<Panel> newList)
        {
            oldList.Remove(panel);
            newList.Add(panel);
        }

        /// <summary>
        /// Runs after every transition. The input blocker stays up while any panel is opening or
        /// closing.
        /// </summary>
        private void ArrangePanels()
        {
            panelSorter.Sort(_openPanels, _openingPanels, _closingPanels);

            if (_openingPanels.Count > 0 || _closingPanels.Count > 0)
            {
                inputBlocker.Block();
            }
            else
            {
                inputBlocker.Unblock();
            }

            panelFader.Fade(_openPanels, _openingPanels, _closingPanels);
        }

        #endregion
    }
}
