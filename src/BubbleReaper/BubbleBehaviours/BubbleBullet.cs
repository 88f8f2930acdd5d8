/*
 * Readies a bubble to be fired: enabling marks it static with the shooting collider radius, and
 * prepareShooting places and scales it and turns on continuous collision detection.
 */
using UnityEngine;

namespace BubbleReaper.BubbleBehaviours
{
    public class BubbleBullet : BubbleModuleAbstract
    {
        public override void
        OnEnable()
        {
            bubbleController.markAsStatic();

            GetComponent<CircleCollider2D>().radius = levelEditorSettings.shootingColliderScale;
        }


        public void
        prepareShooting()
        {
            transform.position = levelEditorSettings.shootingSpot;
            transform.localScale = Vector2.one * levelEditorSettings.bubbleScale;
            bubbleController.rigidBody.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
        }


    }
}
