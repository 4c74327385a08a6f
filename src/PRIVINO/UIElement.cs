/*
 * Moves one UI element through the Hidden, AnimatingIn, Idle and AnimatingOut states. init fixes
 * the rest position and scale once, optionally from a UIConditionalInitialTransform that matches
 * the aspect ratio, and moves HideOnStart elements to their hidden place. AnimateIn and AnimateOut
 * play the configured AnimationsSet and wait its total time before setting the state, which
 * UICanvas polls to learn when a whole screen has finished. Once the element is Idle, an optional
 * looping punch, pulse or rotation plays until StopIdleAnimation ends it and restores the rest
 * pose.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
#pragma warning disable 0649
namespace PRIVINO
{
    public class UIElement : MonoBehaviour
    {
        public UIMasterCanvas MasterCanvas { get; set; }
        /// <summary>
        /// Stays at Unknown, the enum's default, until init, AnimateIn, AnimateOut or
        /// StartIdleAnimation sets it.
        /// </summary>
        public State ElementState { get; private set; }

        public bool HideOnStart;
        /**
		When on, will show "IN" animations even if started hidden.
		*/
        public bool BringInOnIn;

        private RectTransform _rectTransform;
        /// <summary>
        /// Lets init capture the rest transform only on the first enable; later enables keep it
        /// even if the element has moved.
        /// </summary>
        private bool _initialTransformInitialized = false;

        protected RectTransform Rect
        {
            get
            {
                if (_rectTransform == null)
                {
                    _rectTransform = GetComponent<RectTransform>();
                }

                return _rectTransform;
            }
        }

        #region Position and Scale Animations

        /// <summary>
        /// The rest pose that animations start from or return to. init sets it once, and
        /// UICanvas.shift may move the position afterwards.
        /// </summary>
        public Vector2 InitialAnchoredPosition { get; set; }
        public Vector3 InitialScale { get; private set; }

        public bool EnableAnimationsIn;
        public bool EnableAnimationsOut;

        public AnimationsSet AnimationsIn = new AnimationsSet();
        public AnimationsSet AnimationsOut = new AnimationsSet();

        #endregion

        #region Idle Animation

        [System.Serializable]
        public class IdleAnimationInfo
        {
            public float Duration = 0.3f;
        }
        [System.Serializable]
        public class IdlePunchScaleInfo : IdleAnimationInfo
        {
            public float Power = 0.25f;
        }

        [System.Serializable]
        public class IdlePulsingInfo : IdleAnimationInfo
        {
            public float TimeOffset = 0.0f;
            public float MinScale = 0.9f;
            public float MaxScale = 1.1f;
            public float SpeedComponent = 1.25f;
        }

        [System.Serializable]
        public class IdleRotationInfo : IdleAnimationInfo
        {
            public float TimeOffset = 0.0f;
            public float MinRot = -10f;
            public float MaxRot = 10f;
            public float SpeedComponent = 1.25f;
        }

        [System.Serializable]
        public enum IdleAnimationType
        {
            None,
            PunchScale,
            Pulsing,
            Rotating
        }

        public bool EnableIdleAnimation;
        public IdleAnimationType IdleAnimation;

        /// <summary>
        /// Set while an idle animation runs, so StartIdleAnimation does not start a second loop on
        /// top of it.
        /// </summary>
        private bool _animatingIdle;

        public IdlePunchScaleInfo IdlePunchScale = new IdlePunchScaleInfo();
        public IdlePulsingInfo IdlePulsing = new IdlePulsingInfo();
        public IdleRotationInfo IdleRotation = new IdleRotationInfo();

        #endregion

        public bool isVisible() {
            return ElementState == UIElement.State.Idle;
        }

        protected virtual void OnEnable() {
            init();
        }

        public void init(){
            // On Screen Size Level 
            // is initial transform valid ?
            if (!_initialTransformInitialized)
            {
                // is there any component that modifies initial transform ?
                var componentsInitialTransform = GetComponents<UIConditionalInitialTransform>();
                if (componentsInitialTransform.Length > 0)
                {
                    // initial transform valid ?
                    bool validInitalTransform = false;
                    // Applies the first component whose aspect ratio matches to the transform; if
                    // none match, the current transform becomes the rest pose.
                    foreach (var c in componentsInitialTransform)
                    {
                        if (c.MeetsTheRequirements())
                        {
                            InitialAnchoredPosition = c.InitialAnchoredPosition;
                            InitialScale = c.InitialScale;
                            validInitalTransform = true;
                            break;
                        }
                    }

                    if (!validInitalTransform)
                    {
                        InitialAnchoredPosition = Rect.anchoredPosition;
                        InitialScale = Rect.localScale;
                    }
                    else
                    {
                        Rect.anchoredPosition = InitialAnchoredPosition;
                        Rect.localScale = InitialScale;
                    }
                }
                else
                {
                    InitialAnchoredPosition = Rect.anchoredPosition;
                    InitialScale = Rect.localScale;
                }

                _initialTransformInitialized = true;
            }

            // Runs on every enable, so a hidden-on-start element returns to its hidden slide place
            // each time. Only the position changes; scale and alpha are left as they are.
            if (HideOnStart)
            {
                PlaceHidden();
                ElementState = State.Hidden;
            }
        }

        public IEnumerator AnimateIn()
        {
            if (EnableAnimationsIn)
            {
                ElementState = State.AnimatingIn;
                float totalDuration = AnimationsIn.Animate(Rect, InitialAnchoredPosition, InitialScale, true);
                // Waits the time from Animate, so the element turns Idle when its longest
                // channel ends.
                yield return new WaitForSeconds(totalDuration);
                StartIdleAnimation();
            }
            else
            {
                // Without in animations the element becomes Idle at once, in whatever pose it has.
                StartIdleAnimation();
            }

            yield return null;
        }

        public void PlaceHidden()
        {
            // Uses the in slide offset even when in slides are disabled, so the hidden place
            // matches where an in slide would start.
            Rect.anchoredPosition = InitialAnchoredPosition + AnimationsIn.BaseAnimationSlide.HiddenElementOffset;
        }

        public IEnumerator AnimateOut()
        {
            // Runs first so the idle cleanup resets the pose and kills tweens before the out
            // tweens begin, instead of killing them.
            StopIdleAnimation();
            if (EnableAnimationsOut)
            {
                ElementState = State.AnimatingOut;
                float totalDuration = AnimationsOut.Animate(Rect, InitialAnchoredPosition, InitialScale, false);
                yield return new WaitForSeconds(totalDuration);

                ElementState = State.Hidden;
            }
            else
            {
                ElementState = State.Hidden;
            }

            yield return null;
        }

        public void StartIdleAnimation()
        {
            ElementState = State.Idle;

            // The state becomes Idle even when no idle animation is enabled.
            if (EnableIdleAnimation && !_animatingIdle)
            {
                _animatingIdle = true;

                if (IdleAnimation == IdleAnimationType.PunchScale)
                {
                    // SetLoops(-1) repeats the punch until StopIdleAnimation kills the tweens.
                    Rect.DOPunchScale(Vector3.one * IdlePunchScale.Power, IdlePunchScale.Duration).SetLoops(-1);
                }
                else if (IdleAnimation == IdleAnimationType.Pulsing)
                {
                    StartCoroutine(PulsingAnimationCoroutine());
                }
                else if (IdleAnimation == IdleAnimationType.Rotating)
                {
                    StartCoroutine(RotatingAnimationCoroutine());
                }
            }
        }

        public bool isHidden() {
            return ElementState == UIElement.State.Hidden;
        }

        public void StopIdleAnimation()
        {
            // Cleans up only while Idle. StopAllCoroutines ends the pulse or rotation loop, and
            // DOKill ends the punch loop and any other tween on the transform.
            if (EnableIdleAnimation && ElementState == State.Idle)
            {
                StopAllCoroutines();
                Rect.DOKill();
                Rect.anchoredPosition = InitialAnchoredPosition;
                Rect.localScale = InitialScale;
                if (IdleAnimation == IdleAnimationType.Rotating) Rect.localRotation = Quaternion.identity;
            }
            // Cleared even when nothing was reset, so the next StartIdleAnimation can begin a new
            // loop.
            _animatingIdle = false;
        }

        private IEnumerator PulsingAnimationCoroutine()
        {
            while (true)
            {
                // t follows the sine from 0 to 1. With the defaults, the scale swings between 0.9
                // and 1.1 of InitialScale with a period of about 2π/1.25 ≈ 5 s.
                float t = (Mathf.Sin(Time.time * IdlePulsing.SpeedComponent + IdlePulsing.TimeOffset) + 1) / 2;
                transform.localScale = Vector3.Lerp(InitialScale * IdlePulsing.MinScale, InitialScale * IdlePulsing.MaxScale, t);
                yield return null;
            }
        }

        private IEnumerator RotatingAnimationCoroutine()
        {
            while (true)
            {
                float t = (Mathf.Sin(Time.time * IdleRotation.SpeedComponent + IdleRotation.TimeOffset) + 1) / 2;
                // Sets the local rotation between MinRot and MaxRot; StopIdleAnimation puts it back
                // to zero.
                transform.localRotation = Quaternion.Slerp(Quaternion.Euler(0, 0, IdleRotation.MinRot), Quaternion.Euler(0, 0, IdleRotation.MaxRot), t);
                yield return null;
            }
        }
        
        public enum State
        {
            Unknown,
            Idle,
            Hidden,
            AnimatingIn,
            AnimatingOut
        }
    }
}
