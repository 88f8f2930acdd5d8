/*
 * Rate-us pop-up with session limits. shouldBeShown decides whether to show it and always clears
 * the win pop-up's permission flag once that flag is set. Showing and "later" clicks update static
 * counters shared by every instance, and rating records the choice, opens the store page and
 * closes the layer.
 */
using ModestPopupManager;

namespace BubbleReaper
{
    public class RateUsPopUp : AbstractPopUp
    {
        public SessionObserver sessionObserver;

        private const string applicationStoreUrl = "https://play.google.com/store/apps/details?id=com.example.bubbles";

        public int secondsBeforeShowing = 150;
        public float delayMultiplier = 3;
        public int maxPopUpShowRepetitionPerSession = 2;

        /// <summary>
        /// Static, so each cloned instance shares the same delay time and show count; they are kept
        /// across pop-ups in the running session.
        /// </summary>
        private static float lastTimeDelayed = 0;
        private static int popupShowCount = 0;

        public override void popUpInit(Layer layer)
        {
            base.popUpInit(layer);
            // Counted when shown, whatever the user picks, so maxPopUpShowRepetitionPerSession
            // limits displays.
            popupShowCount++;
        }

        public void onLaterClick()
        {
            GoogleAnalyticsWrapper.Instance.rateUsDelay();
            // Restarts the delay: the pop-up can't pass shouldBeShown until more than
            // secondsBeforeShowing seconds of session time go by.
            lastTimeDelayed = sessionObserver.getSessionTime();            
            popUpController.closePopUpLayer(getLayer());
        }

        public void onRateUsClick()
        {
            GoogleAnalyticsWrapper.Instance.rateUsUse();
            PlayerPreferencesWrapper.getInstance().rateUsRecord();            
            UnityEngine.Application.OpenURL(applicationStoreUrl);
            popUpController.closePopUpLayer(getLayer());

        }

        // method will have side effects!
        public bool shouldBeShown()
        {
            if (!WinPopUp.CanShowRateUse)
                return false;
            
            // The flag is cleared before the other checks, so a refused check still uses up this
            // chance.
            WinPopUp.CanShowRateUse = false;

            // check counter
            if (popupShowCount >= maxPopUpShowRepetitionPerSession)
            {
                return false;
            }

            // check time since last delay
            float currentPlayingTime = sessionObserver.getSessionTime();
            // E.g. session time 400 with the last delay at 300 gives 100, which is at most 150, so
            // the pop-up isn't shown. With no delay yet, the session must pass 150 seconds.
            int timeDiff = (int)(currentPlayingTime - lastTimeDelayed);
            if (timeDiff <= secondsBeforeShowing)
            {
                return false;
            }

            // check if user already rated us
            if (PlayerPreferencesWrapper.getInstance().rateUsAlreadyUsed())
            {
                return false;
            }

            return true;
        }
    }
}
