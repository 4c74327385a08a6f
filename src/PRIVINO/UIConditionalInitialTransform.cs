/*
 * Stores an anchored position and scale that an element should use only when the screen's aspect
 * ratio is close to Resolution; UIElement.init applies the first such component that matches.
 */
#pragma warning disable 0649
using UnityEngine;
namespace PRIVINO
{
    public class UIConditionalInitialTransform : MonoBehaviour
    {
        public Vector2 Resolution = new Vector2(16, 9);
        public Vector2 InitialAnchoredPosition = Vector2.zero;
        public Vector3 InitialScale = Vector3.one;

        // this has to be called from in editor script
        public void CaptureAnchoredPosition()
        {
            InitialAnchoredPosition = GetComponent<RectTransform>().anchoredPosition;
        }

        // this has to be called from in editor script
        public void CaptureScale()
        {
            InitialScale = transform.localScale;
        }

        public bool MeetsTheRequirements()
        {
            float width = Screen.width;
            float height = Screen.height;

            float aspectRatio = width / height;
            float desiredAspectRatio = Resolution.x / Resolution.y;

            // Matches within 0.1. For example, 1920x1080 gives 1.778, equal to 16/9, while a 4:3
            // screen gives 1.333 and does not match.
            return Mathf.Abs(aspectRatio - desiredAspectRatio) < 0.1f;
        }
    }
}
