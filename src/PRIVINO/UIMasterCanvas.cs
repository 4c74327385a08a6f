/*
 * Owns every UICanvas below it, inactive ones included, and switches between them. On enable it
 * registers itself as each canvas's master and deactivates the canvases marked deactivateOnStart;
 * DefaultExecutionOrder(-1000) puts it ahead of default-order scripts. Show picks a canvas by
 * reference or by name and applies its ShowMode. AlwaysVisible and Additive canvases appear on top
 * of the others. SingleSync hides the other active canvases one after another before showing, and
 * SingleAsync starts those hides and the show together. It also plays UI sounds through one
 * AudioSource.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
#pragma warning disable 0649

namespace PRIVINO
{
    [DefaultExecutionOrder(-1000)]  
    public class UIMasterCanvas : MonoBehaviour
    {
        private List<UICanvas> _canvases;
        [SerializeField]
        private AudioSource _audioSource;

        private void OnEnable()
        {
            // get all canvases (including inactive ones)
            _canvases = new List<UICanvas>(GetComponentsInChildren<UICanvas>(true));

            foreach (UICanvas c in _canvases)
            {
                c.MasterCanvas = this;

                // Canvases not marked stay active from the start, so FindVisibleCanvases counts
                // them as visible.
                if (c.deactivateOnStart)
                {
                    c.gameObject.SetActive(false);
                }
            }
        }

        public void Show(UICanvas canvas)
        {
            StartCoroutine(ShowCanvasRoutine(canvas));
        }

        public void Show(string canvasName)
        {
            // When names repeat, the first canvas with that name is used.
            UICanvas foundCanvas = _canvases.FirstOrDefault(t => t.CanvasName == canvasName);
            if (foundCanvas != null)
            {
                StartCoroutine(ShowCanvasRoutine(foundCanvas));
            }
            else
            {
                Debug.LogError("Couldn't find canvas by name: " + canvasName);
            }
        }

        public void HideAll() {
            IEnumerable<UICanvas> visCanvases = FindVisibleCanvases();

            foreach (UICanvas canvas in visCanvases)
            {
                StartCoroutine(HideCanvasRoutine(canvas));
            }
        }

        public void Hide(UICanvas canvas) {
            StartCoroutine(HideCanvasRoutine(canvas));
        }

        private IEnumerator ShowCanvasRoutine(UICanvas canvas)
        {
            ShowCanvasMode mode = canvas.ShowMode;
            if (mode == ShowCanvasMode.AlwaysVisible || mode == ShowCanvasMode.Additive)
            {
                // do not hide other canvases, show it on top 
                canvas.gameObject.SetActive(true);
                yield return canvas.Show();
            }
            else if (mode == ShowCanvasMode.SingleSync)
            {
                // hide other canvases,
                IEnumerable<UICanvas> visibleCanvases = FindVisibleCanvases();
                foreach (UICanvas visibleCanvas in visibleCanvases)
                {
                    if (visibleCanvas.ShowMode == ShowCanvasMode.AlwaysVisible) continue;
                    if (visibleCanvas.ShowMode == ShowCanvasMode.Additive) continue;

                    // Waits for each hide, deactivation included, before starting the next, so the
                    // new canvas appears only after all the others are gone.
                    yield return HideCanvasRoutine(visibleCanvas);
                }

                canvas.gameObject.SetActive(true);
                yield return canvas.Show();
            }
            else if (mode == ShowCanvasMode.SingleAsync)
            {
                // hide other canvases
                IEnumerable<UICanvas> visibleCanvases = FindVisibleCanvases();
                foreach (UICanvas visibleCanvas in visibleCanvases)
                {
                    if (visibleCanvas.ShowMode == ShowCanvasMode.AlwaysVisible) continue;
                    if (visibleCanvas.ShowMode == ShowCanvasMode.Additive) continue;

                    // These hides run alongside the show, so the old and new canvases animate at
                    // the same time.
                    StartCoroutine(HideCanvasRoutine(visibleCanvas));
                }

                canvas.gameObject.SetActive(true);
                yield return canvas.Show();
            }
        }

        private IEnumerable<UICanvas> FindVisibleCanvases()
        {
            // Visible here means the game object itself is active, not the canvas's visible flag.
            return _canvases.FindAll(t => t.gameObject.activeSelf);
        }

        private IEnumerator HideCanvasRoutine(UICanvas canvas)
        {
            yield return canvas.Hide();

            // Only canvases marked deactivateOnStart are turned off after hiding; the others stay
            // active and are still found by FindVisibleCanvases.
            if (canvas.deactivateOnStart)
            {
                canvas.gameObject.SetActive(false);
            }
        }

        public void PlayAudioClip(AudioClip clip)
        {
            if (_audioSource != null)
            {
                // Each call replaces the clip, so a new sound cuts off one that is still playing.
                _audioSource.loop = false;
                _audioSource.clip = clip;
                _audioSource.Play();
            }
            else
            {
                Debug.LogError("Audio Source component is not specified! Cannot play audio clip.");
            }
        }
    }
}
