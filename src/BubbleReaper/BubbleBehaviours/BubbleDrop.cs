/*
 * Animates a bubble falling off the board. On enable it turns off its collider and danger signal
 * and hands the bubble to physics with gravity and a random upward push. Update then fades its
 * images and destroys the object after shootingDuration seconds.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BubbleReaper.BubbleBehaviours
{
    public class BubbleDrop : BubbleModuleAbstract
    {
        public float shootingDuration = 1;
        public float dropShootSpeed   = 100;
        public float gravity          = 1;

        Bubble bubble;
        CircleCollider2D collider;
        Image[] images;

        float currentDuration;

        public void
        Update()
        {
            currentDuration += Time.deltaTime;

            if (currentDuration > shootingDuration)
            {
                Destroy(gameObject);
                return;
            }

            // Alpha runs from 1 down to 0. With shootingDuration 1, alpha is 0.75 after 0.25 s.
            var col = new Color(1, 1, 1, (shootingDuration - currentDuration) / shootingDuration);

            foreach (var image in images) image.color = col;
        }


        public override void
        OnEnable()
        {
            bubble = GetComponent<Bubble>();
            collider = GetComponent<CircleCollider2D>();
            var signal = GetComponentInChildren<DangerSignal>(true);
            images = GetComponentsInChildren<Image>();

            collider.enabled = false;
            signal.enabled = false;

            bubble.markAsDynamic();
            bubble.rigidBody.gravityScale = gravity;
            bubble.rigidBody.AddForce(createRandomUpwardVector() * dropShootSpeed);
        }

        Vector2
        createRandomUpwardVector()
        {
            // y is never negative, so the push points upward or sideways. Normalizing leaves
            // dropShootSpeed as the size of the force.
            return new Vector2(Random.Range(-100, 100), Random.Range(0, 200)).normalized;
        }

    }
}
