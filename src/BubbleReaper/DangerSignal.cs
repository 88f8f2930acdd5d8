/*
 * Shows a bubble's danger marker. Enabling or disabling the marker switches its game object, and
 * OnEnable/OnDisable register it with the coordinator, whose signal count drives the danger sound.
 * While the marker is active, Update copies the coordinator's shared pulsing color, so all markers
 * blink in step.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BubbleReaper
{
    public class DangerSignal : MonoBehaviour
    {
        public DangerSignalCoordinator dangerSignalCoordinator;
        Image imageComponent;


        public void
        Awake()
        {
            // Cached once, because Update sets its color every frame.
            imageComponent = GetComponent<Image>();
        }


        public void
        enableDangerSignal()
        {
            gameObject.SetActive(true);
        }


        public void
        disableDangerSignal()
        {
            gameObject.SetActive(false);
        }


        public void
        Update()
        {
            imageComponent.color = dangerSignalCoordinator.getCurrentColor();
        }

        public void OnEnable()
        {
            dangerSignalCoordinator.registerEndangeredBubbleSignal(this);
        }


        public void OnDisable()
        {
            dangerSignalCoordinator.unregisterEndageredBubbleSignal(this);
        }
    }
}
