using BubbleReaper.AccountValuables;
using UnityEngine;
using UnityEngine.UI;

namespace BubbleReaper.LevelMap
{
    /// <summary>
    /// Map button of the daily wheel: the Button on the same object opens the wheel when it may
    /// spin, otherwise the pop-up with the hours left to wait.
    /// </summary>
    public class WheelButton : MonoBehaviour
    {
        public ModestPopupManager.PopUpController popUpController;
        public WheelPopUp wheelPopUp;
        public WheelNotAvailablePopUp wheelNotAvailablePopUp;

        public void Awake()
        {
            GetComponent<Button>().onClick.AddListener(onClick);
        }

        public void onClick()
        {
            if (AccountValuables.AccountValuables.getInstance().getHoursToNextWheelUse() > 0)
            {
                popUpController.openPopUp(wheelNotAvailablePopUp);
            }
            else
            {
                popUpController.openPopUp(wheelPopUp);
            }
        }
    }
}
