/*
 * Defines serializable settings for slide, scale and fade animations and plays them on a
 * RectTransform with DOTween. Animate starts each enabled channel on its own, in either direction,
 * and returns how long the slowest one takes. Callers such as UIElement wait that long before
 * changing state. The in direction first snaps the target to its hidden pose and tweens toward the
 * initial pose. The out direction tweens from the current pose toward the hidden one.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
#pragma warning disable 0649
namespace PRIVINO
{
    /// <summary>
    /// Timing shared by every channel: Delay is waited before the tween starts and Duration is the
    /// tween length, both in seconds as passed to DOTween.
    /// </summary>
    [System.Serializable]
    public class BaseAnimationInOut
    {
        public bool Enabled;
        public float Delay;
        public float Duration = 0.5f;
        public Ease Easing = Ease.InOutQuad;
    }

    [System.Serializable]
    public class AnimationInOutSlide : BaseAnimationInOut
    {
        /// <summary>
        /// Added to the initial anchored position to get the hidden place; zero means the slide
        /// does not move the element.
        /// </summary>
        public Vector2 HiddenElementOffset = Vector2.zero;
    }

    [System.Serializable]
    public class AnimationInOutScale : BaseAnimationInOut
    {
        /// <summary>
        /// The absolute scale of the hidden pose, not a factor of the initial scale; the default of
        /// zero shrinks the element to nothing.
        /// </summary>
        public Vector3 HiddenScale = Vector3.zero;
    }

    [System.Serializable]
    public class AnimationInOutFade : BaseAnimationInOut
    {
        /// <summary>
        /// The alpha a fade in reaches; a fade out always goes to 0.
        /// </summary>
        public float DestAlpha = 1f;
    }

    [System.Serializable]
    public class AnimationsSet
    {
        public AnimationInOutSlide BaseAnimationSlide;
        public AnimationInOutScale BaseAnimationScale;
        public AnimationInOutFade BaseAnimationFade;

        // returns the total time the animations need to finish
        public float Animate(RectTransform rectTransform, Vector2 initialAnchoredPosition, Vector3 initialScale, bool animateIn)
        {
            // The channels run in parallel, so this is the longest duration plus delay of the
            // enabled ones; with slide 0.5+0 and scale 0.3+0.2 it returns 0.5.
            float totalDuration = 0f;

            if (BaseAnimationSlide.Enabled)
            {
                totalDuration = Mathf.Max(totalDuration, BaseAnimationSlide.Duration + BaseAnimationSlide.Delay);
                if (animateIn)
                {
                    // Jumps to the hidden place first, so the tween always starts from the offset
                    // whatever the current position is.
                    rectTransform.anchoredPosition = initialAnchoredPosition + BaseAnimationSlide.HiddenElementOffset;
                    // Runs in DOTween's late update, unlike the scale and fade tweens, which use
                    // the default update.
                    rectTransform.DOAnchorPos(initialAnchoredPosition, BaseAnimationSlide.Duration)
                        .SetEase(BaseAnimationSlide.Easing)
                        .SetDelay(BaseAnimationSlide.Delay)
                        .SetUpdate(UpdateType.Late);
                }
                else
                {
                    // Out starts from the current position, so an element that is not at its
                    // initial place slides from where it is.
                    rectTransform.DOAnchorPos(initialAnchoredPosition + BaseAnimationSlide.HiddenElementOffset, BaseAnimationSlide.Duration)
                        .SetEase(BaseAnimationSlide.Easing)
                        .SetDelay(BaseAnimationSlide.Delay)
                        .SetUpdate(UpdateType.Late);
                }
            }

            if (BaseAnimationScale.Enabled)
            {
                totalDuration = Mathf.Max(totalDuration, BaseAnimationScale.Duration + BaseAnimationScale.Delay);
                if (animateIn)
                {
                    rectTransform.localScale = BaseAnimationScale.HiddenScale;
                    rectTransform.DOScale(initialScale, BaseAnimationScale.Duration)
                        .SetEase(BaseAnimationScale.Easing)
                        .SetDelay(BaseAnimationScale.Delay);
                }
                else
                {
                    // Out snaps the scale to the initial value before shrinking, unlike the slide,
                    // so an in animation that was cut short starts again from full size.
                    rectTransform.localScale = initialScale;
                    rectTransform.DOScale(BaseAnimationScale.HiddenScale, BaseAnimationScale.Duration)
                        .SetEase(BaseAnimationScale.Easing)
                        .SetDelay(BaseAnimationScale.Delay);
                }
            }

            if (BaseAnimationFade.Enabled)
            {
                totalDuration = Mathf.Max(totalDuration, BaseAnimationFade.Duration + BaseAnimationFade.Delay);
                if (animateIn)
                {
                    // Fade "in" brings back the Image and Text children that "out" fades to zero.
                    Image[] images = rectTransform.gameObject.GetComponentsInChildren<Image>();
                    foreach (Image image in images)
                    {
                        // Each Image keeps its own color but starts at alpha 0. Every active Image
                        // and Text on the element and below it fades together.
                        image.color = new Color(image.color.r, image.color.g, image.color.b, 0f);
                        image.DOFade(BaseAnimationFade.DestAlpha, BaseAnimationFade.Duration)
                            .SetEase(BaseAnimationFade.Easing)
                            .SetDelay(BaseAnimationFade.Delay);
                    }

                    Text[] texts = rectTransform.gameObject.GetComponentsInChildren<Text>();
                    foreach (Text text in texts)
                    {
                        text.color = new Color(text.color.r, text.color.g, text.color.b, 0f);
                        text.DOFade(BaseAnimationFade.DestAlpha, BaseAnimationFade.Duration)
                            .SetEase(BaseAnimationFade.Easing)
                            .SetDelay(BaseAnimationFade.Delay);
                    }
                }
                else
                {
                    Image[] images = rectTransform.gameObject.GetComponentsInChildren<Image>();
                    foreach (Image image in images)
                    {
                        // Out leaves the colors unchanged and only tweens alpha to 0.
                        image.DOFade(0f, BaseAnimationFade.Duration)
                            .SetEase(BaseAnimationFade.Easing)
                            .SetDelay(BaseAnimationFade.Delay);
                    }

                    Text[] texts = rectTransform.gameObject.GetComponentsInChildren<Text>();
                    foreach (Text text in texts)
                    {
                        text.DOFade(0f, BaseAnimationFade.Duration)
                            .SetEase(BaseAnimationFade.Easing)
                            .SetDelay(BaseAnimationFade.Delay);
                    }
                }
            }

            // Zero when no channel is enabled, so callers go on at once.
            return totalDuration;
        }
    }
}
