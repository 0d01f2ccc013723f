/*
 * Fades a spinner view in or out on request, with at most one 200 ms alpha animation running at a
 * time. ShowSpinner and HideSpinner only record the wanted settled state, and UpdateAnimationState
 * starts a fade when the current state is settled and differs from it. The fade's end callback,
 * delivered through EndAnimationAction, settles the state and re-checks, so a request made
 * mid-fade is applied afterwards. SetSpinner must be called before any fade can start.
 */
using System;
using Android.Animation;
using Android.Views;

namespace bellavel {
    public class SpinnerHelper {
        /// <summary>
        /// HIDEN and SHOWING are settled states (hidden, fully shown); HIDE and SHOW mark a fade
        /// out or in that is still running.
        /// </summary>
        private enum AnimationState {
            HIDEN,
            HIDE,
            SHOW,
            SHOWING
        };
        /// <summary>
        /// Starts at HIDEN, the enum's zero value, as does animationStateLast, so nothing animates
        /// until ShowSpinner is called.
        /// </summary>
        private AnimationState animationState;
        /// <summary>
        /// The last requested settled state; only HIDEN or SHOWING is ever assigned here.
        /// </summary>
        private AnimationState animationStateLast;
        private View spinner;

        public void SetSpinner(Android.Views.View spinner, Android.App.Activity activity) {
            this.spinner = spinner;
            ButtonsCreator.SetSpinnerColor(spinner.FindViewById<Android.Widget.ProgressBar>(Resource.Id.progressBar), activity.Resources);
        }

        public void ShowSpinner() {
            animationStateLast = AnimationState.SHOWING;
            UpdateAnimationState();
        }

        public void HideSpinner() {
            animationStateLast = AnimationState.HIDEN;
            UpdateAnimationState();
        }

        /// <summary>
        /// A fade starts only from a settled state. During HIDE or SHOW this returns without
        /// acting, and the request is picked up after the fade ends; before the spinner view is
        /// set, the state stays settled.
        /// </summary>
        private void UpdateAnimationState() {
            if (animationState == animationStateLast || spinner == null) {
                return;
            }

            if (animationStateLast == AnimationState.SHOWING) {
                if (animationState == AnimationState.HIDEN) {
                    ShowSpinnerAnimation();
                    animationState = AnimationState.SHOW;
                }
            }
            else {
                if (animationStateLast == AnimationState.HIDEN) {
                    if (animationState == AnimationState.SHOWING) {
                        HideSpinnerAnimation();
                        animationState = AnimationState.HIDE;
                    }
                }
            }
        }

        private void HideSpinnerAnimation() {
            if (spinner != null) {
                spinner.Animate()
                    .Alpha(0)
                    .SetDuration(200)
                    .SetListener(new EndAnimationAction(() => { SpinnerAnimationEnded(); }))
                    .Start();
            }
        }

        private void ShowSpinnerAnimation() {
            if (spinner != null) {
                // Made visible before fading in, since a finished fade-out leaves the view Gone.
                spinner.Visibility = ViewStates.Visible;
                spinner.Animate()
                    .Alpha(1)
                    .SetDuration(200)
                    .SetListener(new EndAnimationAction(() => { SpinnerAnimationEnded(); }))
                    .Start();
            }
        }

        /// <summary>
        /// Runs when either fade ends: HIDE becomes HIDEN and the view leaves the layout, SHOW
        /// becomes SHOWING; then a request made during the fade is applied, e.g. HideSpinner called
        /// during a fade-in starts the fade-out here.
        /// </summary>
        private void SpinnerAnimationEnded() {
            if (animationState == AnimationState.HIDE){
                animationState = AnimationState.HIDEN;
                if (spinner != null) {
                    spinner.Visibility = ViewStates.Gone;
                }
            }
            else {
                if (animationState == AnimationState.SHOW) {
                    animationState = AnimationState.SHOWING;
                }
            }
            UpdateAnimationState();
        }
    }

    /// <summary>
    /// Adapts a C# delegate to Android's animator listener, invoking it only when the animation
    /// ends.
    /// </summary>
    public class EndAnimationAction : AnimatorListenerAdapter {
        private Action action;

        public EndAnimationAction(Action action) {
            this.action = action;
        }

        public override void OnAnimationEnd(Android.Animation.Animator animation) {
            action();
        }
    }

}
