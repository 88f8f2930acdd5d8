/*
 * Lose pop-up that can also point a tutorial hand at the spin button. The pointer appears only if
 * it was enabled when the pop-up was prepared, and destroying the pop-up hides all tutorial
 * pointers.
 */
using ModestPopupManager;
using UnityEngine;

namespace BubbleReaper
{
    public class LosePopUpWithTutorial : LosePopUp
    {
        public TutorialHelper tutorialHelper;
        public Transform spinTutorialPosition;
        private bool tutorialEnabled;

        public void preparePopUp(int levelIndex, bool tutorialEnabled)
        {
            // The base call stores the level index and sets the label before the tutorial flag is
            // stored.
            preparePopUp(levelIndex);
            this.tutorialEnabled = tutorialEnabled;
        }

        public void showTutorial()
        {
            if (!tutorialEnabled)
            {
                return;
            }
            tutorialHelper.showTutorialPointer(spinTutorialPosition.position, new Vector2(-0.5f, HexGrid.getInstance().hexRatio));
        }

        public override void destroyPopUp()
        {
            base.destroyPopUp();
            // The pointer is hidden after the base teardown has re-enabled escape and destroyed
            // the object.
            tutorialHelper.hideAll();
        }
    }
}
