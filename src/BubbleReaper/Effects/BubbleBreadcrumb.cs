/*
 * Fades a trail marker from colorStart to colorEnd over fadeDuration seconds, counted in physics
 * steps, then destroys it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BubbleReaper.Effects
{
    public class BubbleBreadcrumb : MonoBehaviour
    {
        public float fadeDuration = 3;
        public Color colorStart = Color.white;
        public Color colorEnd = Color.clear;

        float currentDuration;
        Image imageComponent;



        public void
        Awake()
        {
            imageComponent = GetComponent<Image>();
        }

        public void
        FixedUpdate()
        {
            currentDuration += Time.fixedDeltaTime;

            if (currentDuration > fadeDuration)
            {
                Destroy(gameObject);
                return;
            }

            // With fadeDuration 3, t is 0.5 after 1.5 s, halfway between the colors.
            float t = Mathf.Clamp01(currentDuration / fadeDuration);
            imageComponent.color = Color.Lerp(colorStart, colorEnd, t);
        }
    }
}
