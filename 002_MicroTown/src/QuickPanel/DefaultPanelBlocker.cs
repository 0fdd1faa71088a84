/*
 * Shows, hides and restacks one blocker RectTransform in step with one panel's lifecycle events.
 * Initialize stores the panel and subscribes four handlers. Each handler reads the panel's
 * BlockingSetup at the moment the event fires, then calls Block or Unblock. With OnOpenAndClose
 * the blocker covers its siblings only while the panel is opening or closing. With Always it also
 * stays active, moved to the back, while the panel is open. With Never it is hidden when opening
 * starts and is otherwise left alone.
 */
using System;
using UnityEngine;

namespace QuickPanel
{
    public class DefaultPanelBlocker : PanelBlocker
    {
        public RectTransform blocker;
        Panel _panel;
        
        /// <summary>
        /// Must run before the panel raises any event: until then _panel is unset and no handler is
        /// attached.
        /// </summary>
        public override void Initialize(Panel panel)
        {
            _panel = panel;
            _panel.PanelOpening += OnPanelOpening;
            _panel.PanelOpened += OnPanelOpened;
            _panel.PanelClosing += OnPanelClosing;
            _panel.PanelClosed += OnPanelClosed;
        }
        
        // Callbacks
        void OnPanelOpening(Panel panel)
        {
            // BlockingSetup is the panel's virtual property, so a panel subclass can return a
            // different mode at each event.
            switch (_panel.BlockingSetup)
            {
                case BlockingSetup.OnOpenAndClose:
                    Block(true);
                    break;
                case BlockingSetup.Always:
                    Block(true);
                    break;
                case BlockingSetup.Never:
                    Unblock();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        
        void OnPanelOpened(Panel panel)
        {
            switch (_panel.BlockingSetup)
            {
                case BlockingSetup.OnOpenAndClose:
                    Unblock();
                    break;
                case BlockingSetup.Always:
                    // With Always, the blocker is not hidden after opening. It stays active but
                    // moves to the first sibling slot, behind the other children.
                    Block(false);
                    break;
                case BlockingSetup.Never:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        
        void OnPanelClosing(Panel panel)
        {
            switch (_panel.BlockingSetup)
            {
                case BlockingSetup.OnOpenAndClose:
                    Block(true);
                    break;
                case BlockingSetup.Always:
                    Block(true);
                    break;
                case BlockingSetup.Never:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        
        void OnPanelClosed(Panel panel)
        {
            switch (_panel.BlockingSetup)
            {
                case BlockingSetup.OnOpenAndClose:
                    Unblock();
                    break;
                case BlockingSetup.Always:
                    Unblock();
                    break;
                case BlockingSetup.Never:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        
        // Blocking
        void Block(bool front)
        {
            // The blocker is activated in every case and only its stacking differs. As the last
            // sibling it draws over the other children and gets pointer hits before them. As the
            // first sibling it sits under them.
            blocker.gameObject.SetActive(true);
            if (front)
            {
                blocker.transform.SetAsLastSibling();
            }
            else
            {
                blocker.transform.SetAsFirstSibling();
            }
        }
        
        void Unblock()
        {
            blocker.gameObject.SetActive(false);
        }
    }
}
