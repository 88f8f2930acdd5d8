using UnityEngine;

namespace BubbleReaper
{
    /// <summary>
    /// The home screen; it shows and hides itself by toggling its own GameObject.
    /// </summary>
    public class HomeScreenController : MonoBehaviour
    {
        public void enableController()
        {
            gameObject.SetActive(true);
        }

        public void disableController()
        {
            gameObject.SetActive(false);
        }
    }
}
