/*
 * Laser tutorial pop-up using only the base pop-up layer handling.
 */
using ModestPopupManager;

namespace BubbleReaper
{
    public class LaserTutorialPopUp : AbstractPopUp
    {
    }
}
