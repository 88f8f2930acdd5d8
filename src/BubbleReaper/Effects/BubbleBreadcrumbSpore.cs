/*
 * Leaves a trail of breadcrumbs behind a moving object. Update adds the local distance moved since
 * the last frame and spawns a breadcrumb under a shared parent each time the total passes
 * distanceInterval. setParentTransform sets that parent for all spores at once.
 */
using UnityEngine;

namespace BubbleReaper.Effects
{
    public class BubbleBreadcrumbSpore : MonoBehaviour
    {
        public float distanceInterval = 3;
        public GameObject breadcrumbPrefab;

        static Transform parentTransform;

        Vector2 lastPosition;
        float distancePassed;
        GameObject lastBreadcrumb;


        public void
        Update()
        {
            distancePassed += (lastPosition - (Vector2)transform.localPosition).magnitude;
            lastPosition = transform.localPosition;

            if (distancePassed > distanceInterval)
            {
                // Subtracting keeps the remainder: with an interval of 3, a total of 3.5 spawns
                // one breadcrumb and carries 0.5 to the next.
                distancePassed -= distanceInterval;

                var breadcrumb = Instantiate(breadcrumbPrefab, parentTransform);
                breadcrumb.transform.position = transform.position;
                lastBreadcrumb = breadcrumb;
            }
        }


        public void
        OnEnable()
        {
            // Resetting here keeps movement made while disabled from counting toward the next
            // breadcrumb.
            lastPosition = transform.localPosition;
        }


        public void
        OnDisable()
        {
            if (lastBreadcrumb == null) return;

            // When the trail stops, a last breadcrumb still within one interval of the object is
            // removed.
            if ((lastBreadcrumb.transform.localPosition - transform.localPosition).magnitude
                < distanceInterval)
            {
                Destroy(lastBreadcrumb);
                lastBreadcrumb = null;
            }
        }


        public void
        setParentTransform(Transform tmpTransform)
        {
            parentTransform = tmpTransform;
        }
    }
}
