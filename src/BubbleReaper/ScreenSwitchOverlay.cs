/*
 * Runs a screen-transition animation, and when continueSwitchScreen is called it performs the
 * stored screen change before resuming the animation.
 */
using System;
using UnityEngine;
using BubbleReaper;

namespace BubbleReaper
{

    public class ScreenSwitchOverlay : MonoBehaviour
    {
        public Animation switchScreenAnimation;

        private Action screenSwitchCallback;

        public void startAnimation(Action afterCallback)
        {
            screenSwitchCallback = afterCallback;

            switchScreenAnimation.Rewind();
            switchScreenAnimation.Play();
        }


        /// <summary>
        /// Needs startAnimation first to supply the callback. The Animation is disabled while the
        /// callback runs, then played again.
        /// </summary>
        public void continueSwitchScreen()
        {
            switchScreenAnimation.enabled = false;
            screenSwitchCallback();
            switchScreenAnimation.enabled = true;

            switchScreenAnimation.Play();
        }
    }


}
