/*
 * Shows the level-won popup. preparePopUp fills in stars, rewards and level text, animates the
 * panel in and blocks escape; destroyPopUp restores escape and may open the rate-us popup.
 * newStars, computed in preparePopUp, is shared with the Next button handler registered in Awake,
 * which returns to the level map and shows an ad. When the win added stars, the panel first slides
 * to TargetStartPosition before that happens.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace BubbleReaper
{
    public class WinPopUp : ModestPopupManager.AbstractPopUp 
    {

        public OmniController omniController;

        public Text levelText;
        public Text starCounterText1;
        public GameObject rewardsStarOnlyContainer;
        public GameObject rewardsStarAndBoosterContainer;
        public GameObject laserIcon;
        public GameObject superspinIcon;

        public RateUsPopUp rateUsPopUp;

        public GameObject stars1;
        public GameObject stars2;
        public GameObject stars3;

        public Button NextButton;
        public GameObject TargetStartPosition;
        public GameObject AnimateContainer;
        public Text StarCounter;

        public static bool CanShowRateUse = false;

        private int newStars = 0;

        public void Awake() 
        {
            NextButton.onClick.AddListener(() =>
            {
                // Hiding the button stops a second click from starting the handler again.
                NextButton.gameObject.SetActive(false);

                if (newStars == 0)
                {
                    OmniController.Instance.viewLevelMap();
                    AdsInstance.ShowAd(false);

                }
                else
                {
                    // Slides the panel over 0.65 s; the map opens when the slide ends, and the ad
                    // appears 0.4 s after that.
                    AnimateContainer.transform.DOLocalMove(TargetStartPosition.transform.localPosition, 0.65f)
                        .OnComplete(
                            () =>
                            {
                                OmniController.Instance.viewLevelMap();
                                Assets.External_Assets.Utils.time.CallBackManager.Instance.AddCallBack(0.4f, () =>
                                {
                                    AdsInstance.ShowAd(false);
                                }, 0);
                            })
                        .SetEase(Ease.OutSine);

                }
            });

        }

        public enum boosters
        {
            noBooster, laser, superspin
        }

        public void preparePopUp(int levelIndex, int starsCount, int starsBeforeWin, int totalStarsCount, boosters recievedBooster) 
        {
            setupStars(starsCount);
            // Only stars above the earlier best count as new: 3 after a previous 2 gives 1, while
            // 1 after a previous 3 gives -2, which is clamped to 0.
            newStars = starsCount - starsBeforeWin;

            if (newStars < 0)
            {
                newStars = 0;
            }

            // Shows the stored total minus this win's new stars.
            StarCounter.text = string.Empty + (PlayerPreferencesWrapper.getInstance().getStarTotalCount() - newStars);

            // From() makes DOTween start the panel at (0, -800, 0) and move it back to its current
            // local position over 1 s.
            AnimateContainer.transform.DOLocalMove(
                    new Vector3(0f, -800f, 0f),
                    1f
                ).SetEase(Ease.OutBack).From();

            // levelIndex is zero-based, so index 0 shows as Level 1.
            levelText.text = "Level " + (levelIndex + 1) + " Completed!";
            NextButton.gameObject.SetActive(true);

            setupWinRewards(newStars, recievedBooster);
            
            omniController.disableEscapeClick();
        }

        public override void destroyPopUp()
        {
            base.destroyPopUp();
            omniController.enableEscapeClick();

            // The rate-us popup opens only after this popup is closed and escape is re-enabled.
            if (rateUsPopUp.shouldBeShown())
            {
                popUpController.openPopUp(rateUsPopUp);
            }
        }

        private void setupStars(int starsCount) 
        {
            stars1.SetActive(false);
            stars2.SetActive(false);
            stars3.SetActive(false);

            CanShowRateUse = starsCount == 3;

            // Any count other than 1 or 2, including 0, shows the three-star object.
            // CanShowRateUse is true only for exactly 3.
            if (starsCount == 1) 
            {
                stars1.SetActive(true);
            } 
            else if (starsCount ==2)
            {
                stars2.SetActive(true);
            }
            else
            {
                stars3.SetActive(true);
            }
        }

        private void setupWinRewards(int newStarsCount, boosters recievedBooster) 
        {            
            starCounterText1.text = "+" + newStarsCount;

            if (newStarsCount == 0) 
            {
                rewardsStarOnlyContainer.SetActive(false);
            }
            else
            {
                rewardsStarOnlyContainer.SetActive(true);
            }

            laserIcon.SetActive(false);
            superspinIcon.SetActive(false);

            // Any booster other than noBooster and laser shows the superspin icon.
            if (recievedBooster == boosters.noBooster) 
            {
                return;
            }

            if (recievedBooster == boosters.laser) 
            {
                laserIcon.SetActive(true);    
            } 
            else 
            {
                superspinIcon.SetActive(true);
            }

            rewardsStarAndBoosterContainer.SetActive(true);
        }
    }
}
