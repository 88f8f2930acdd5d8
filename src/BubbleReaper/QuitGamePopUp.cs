/*
 * Quit panel toggled by Escape, independent of the pop-up system. An ad is shown each time the
 * panel opens, and confirm quits the application.
 */
using UnityEngine;

namespace BubbleReaper
{
    public class QuitGamePopUp : MonoBehaviour
    {
        public GameObject Panel;

        public void confirm()
        {
            Application.Quit();
        }

        public void closePopUp()
        {
            Panel.SetActive(false);
        }

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // The panel is toggled first, so the ad call runs only when the key opened it.
                Panel.SetActive(!Panel.activeSelf);

                if (Panel.activeSelf)
                {
                    AdsInstance.ShowAd(true);
                }
            }
        }
    }
}
