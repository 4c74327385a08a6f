/*
 * Wraps a Unity Button so that a click plays an optional sound, then an optional press animation,
 * then the OnClick event. OnEnable hooks the button once. With no click animation, OnClick fires
 * at once. With Scale, the idle animation is stopped and the element shrinks and grows back.
 * OnClickBehaviour then restarts the idle animation and fires OnClick.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
#pragma warning disable 0649
namespace PRIVINO
{

    [RequireComponent(typeof(UnityEngine.UI.Button))]
    public class UIButton : UIElement
    {

        private UnityEngine.UI.Button _button;
        public UnityEvent OnClick;
        public AudioClip OnClickAudioClip;

        #region On Click Animation

        public enum OnClickAnimationType
        {
            None,
            Scale,
        }

        [System.Serializable]
        public class BaseOnClickAnimation
        {
            public float Duration = 0.3f;
            public Ease Easing = Ease.InOutQuad;
        }

        [System.Serializable]
        public class OnClickAnimationScaleInfo : BaseOnClickAnimation
        {
            public float ScaleMultiplier = 0.8f;
        }

        public OnClickAnimationType OnClickAnimation;
        public OnClickAnimationScaleInfo OnClickAnimationScale = new OnClickAnimationScaleInfo();

        #endregion

        protected override void OnEnable()
        {
            base.OnEnable();

            // _button is null only the first time, so the listener is added once even though
            // OnEnable runs on every activation.
            if (_button == null)
            {
                _button = GetComponent<UnityEngine.UI.Button>();
                _button.onClick.AddListener(HandleButtonClick);
            }
        }

        private void HandleButtonClick()
        {
            if (OnClickAudioClip != null)
            {
                MasterCanvas.PlayAudioClip(OnClickAudioClip);
            }

            if (OnClickAnimation == OnClickAnimationType.None)
            {
                if (OnClick != null) OnClick.Invoke();
            }
            else
            {
                StopIdleAnimation();

                // apply the on click animation
                if (OnClickAnimation == OnClickAnimationType.Scale)
                {
                    // Kills running tweens on the transform so that a second click restarts the
                    // press instead of stacking on top of it.
                    Rect.DOKill();
                    var initialScale = InitialScale;
                    // Each half takes half of Duration. With 0.3 and a multiplier of 0.8, the
                    // element shrinks to 80% of InitialScale in 0.15 s and returns in another 0.15
                    // s.
                    Rect.DOScale(initialScale * OnClickAnimationScale.ScaleMultiplier,
                            OnClickAnimationScale.Duration * 0.5f)
                        .SetEase(OnClickAnimationScale.Easing)
                        .OnComplete(() =>
                        {
                            Rect.DOScale(initialScale, OnClickAnimationScale.Duration * 0.5f)
                                .SetEase(OnClickAnimationScale.Easing)
                                .OnComplete(OnClickBehaviour);
                        });
                }
            }
        }


        private void OnClickBehaviour()
        {
            // Sets the state back to Idle before the event fires, so handlers see the element as
            // visible.
            StartIdleAnimation();

            if (OnClick != null) OnClick.Invoke();
        }
    }
}
