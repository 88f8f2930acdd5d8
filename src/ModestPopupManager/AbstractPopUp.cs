/*
 * Base pop-up component: the controller opens a pop-up by cloning its template through
 * createPopUpInstance, gives the clone its layer in popUpInit, and destroyPopUp destroys the
 * clone's whole GameObject. Subclasses that override these methods call the base first.
 */
using UnityEngine;

namespace ModestPopupManager
{
    public class AbstractPopUp : MonoBehaviour, ModestPopUpInterface
    {
        public PopUpController popUpController;
        private Layer layer;

        public virtual void popUpInit(Layer layer)
        {
            // The stored layer is what getLayer returns, so closing by layer only works after
            // popUpInit has run.
            this.layer = layer;
        }

        public virtual void destroyPopUp()
        {
            Destroy(gameObject);
        }

        public Layer getLayer()
        {
            return layer;
        }
        
        public ModestPopUpInterface createPopUpInstance()
        {
            // Instantiate clones this component's whole GameObject, so the template in the scene
            // stays untouched.
            return Instantiate(this);
        }
    }
}
