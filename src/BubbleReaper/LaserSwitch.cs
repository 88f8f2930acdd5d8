/*
 * Connects a UI button to the laser booster: Start adds a click listener, and each click calls
 * useBoosterLaser on the play level controller.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BubbleReaper
{
    public class LaserSwitch : MonoBehaviour
    {
        public PlayLevelController playLevelController;

        
        public void
        Start()
        {
            var button = GetComponent<Button>();
            button.onClick.AddListener(onClick);
        }


        public void
        onClick()
        {
            playLevelController.useBoosterLaser();
        }
    }
}
