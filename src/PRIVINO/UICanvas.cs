/*
 * A screen made of the UIElements under one game object, shown and hidden by a UIMasterCanvas. On
 * first enable it collects its elements and hands them the master canvas, which must already be
 * set because the list is built only once. Show and Hide are coroutines. They fire the start
 * event, begin each element's in or out animation, pass the change on to relatedScreens, then
 * yield until every element reports the target state before firing the end event. shift moves this
 * canvas and its related screens up or down together.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
#pragma warning disable 0649

namespace PRIVINO
{
    public class UICanvas : MonoBehaviour
    {
        [SerializeField] private string _canvasName = "Blank Canvas";
        public string CanvasName {
            get { return _canvasName; }
        }

        public ShowCanvasMode ShowMode = ShowCanvasMode.SingleSync;
        public bool deactivateOnStart = true;

        public UIMasterCanvas MasterCanvas { get; set; }

        private List<UIElement> _elements;

        public UnityEvent OnInAnimationStart;
        public UnityEvent OnInAnimationEnd;
        public UnityEvent OnOutAnimationStart;
        public UnityEvent OnOutAnimationEnd;
        /// <summary>
        /// Set when Show or Hide begins, not when the animations end, so it already reads true
        /// during the in animation.
        /// </summary>
        public bool visible;

        public UICanvas[] relatedScreens;

        private void OnEnable()
        {
            // Relies on MasterCanvas being set already; otherwise an error is logged and the
            // elements get no master.
            ValidateUIElements(MasterCanvas);
        }

        public bool isVisible() {
            return visible;
        }

        private void ValidateUIElements(UIMasterCanvas masterCanvas)
        {
            if (_elements == null)
            {
                Debug.Log("Validating elemes");
                // Takes elements on this object and its active children, once only, so elements
                // added later are not animated.
                _elements = new List<UIElement>(GetComponentsInChildren<UIElement>());
                Debug.Log("Validating elemes "+_elements.Count);
                if (masterCanvas != null)
                {
                    Debug.Log("has master");
                    foreach (UIElement e in _elements)
                    {
                        e.MasterCanvas = masterCanvas;
                    }
                }
                else
                {
                    Debug.LogError("Master Canvas is not specified!");
                }
            }
        }

        public virtual IEnumerator Show()
        {
            OnInAnimationStart.Invoke();
            visible = true;
            if (_elements != null)
            {
                foreach (UIElement e in _elements)
                {
                    if (StaysHiddenOnShow(e))
                        continue;
                    StartCoroutine(e.AnimateIn());
                }
            }

            // Because visible was set above, a related screen that lists this one back sees it as
            // visible and does not show it again. Each related screen is shown by name through its
            // own master canvas, so that screen's show mode applies.
            for (int r = 0; r < relatedScreens.Length; r++) {
                if (!relatedScreens[r].isVisible()) {
                    relatedScreens[r].MasterCanvas.Show(relatedScreens[r].CanvasName);                
                }
            }

            // Waits until every element animated in above is Idle; the ones skipped above stay
            // Hidden and are not waited for.
            while (!CheckAllElementsReachedDesiredState(UIElement.State.Idle))
            {
                yield return null;
            }

            OnInAnimationEnd.Invoke();
        }

        public virtual IEnumerator Hide()
        {
            OnOutAnimationStart.Invoke();
            visible = false;
            if (_elements != null)
            {
                foreach (UIElement e in _elements)
                {
                    if (e.ElementState == UIElement.State.Hidden) continue;
                    StartCoroutine(e.AnimateOut());
                }
            }

            for (int r = 0; r < relatedScreens.Length; r++) {
                if (relatedScreens[r].isVisible()) {
                    relatedScreens[r].MasterCanvas.Hide(relatedScreens[r]);                
                }
            }

            // Hide waits for every element, since each one ends Hidden whether or not it animates
            // out.
            while (!CheckAllElementsReachedDesiredState(UIElement.State.Hidden))
            {
                yield return null;
            }

            OnOutAnimationEnd.Invoke();
        }

        private bool CheckAllElementsReachedDesiredState(UIElement.State desiredState)
        {
            if (_elements != null)
            {
                foreach (UIElement e in _elements)
                {
                    // Elements that stay hidden on show are skipped only while waiting for Idle.
                    if (desiredState == UIElement.State.Idle && StaysHiddenOnShow(e)) continue;
                    if (e.ElementState != desiredState)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        private static bool StaysHiddenOnShow(UIElement e)
        {
            // True for elements that are hidden at start and have BringInOnIn off; Show neither
            // animates them nor waits for them.
            return e.HideOnStart && !e.BringInOnIn;
        }

        public void shift(float yval, float time, bool immediate=false) {
            Debug.Log("SHIFTING "+gameObject.name);

            RectTransform r = GetComponent<RectTransform>();

            if (!immediate) {
                // The tween targets the position at call time plus yval, while the immediate path
                // adds yval at once.
                r.DOAnchorPosY(r.anchoredPosition.y+yval, time);
            } else {
                r.anchoredPosition += new Vector2(0, yval);            
            }

            UIElement rEl = GetComponent<UIElement>();
            if (rEl!=null) {
               // Keeps the element's rest position in step, so later in and out animations use the
               // shifted place.
               rEl.InitialAnchoredPosition += new Vector2(0, yval);
            }


            // Related screens are shifted by the same amount and time.
            for (int r2 = 0; r2 < relatedScreens.Length; r2++) {
                relatedScreens[r2].shift(yval, time, immediate);                
            }
        }
    }
}
