/*
 * Keeps a crashed bubble registered with the danger signal coordinator while it is enabled. That
 * registration marks that something is crashing and drives the wall-hit sound. The coordinator
 * also pauses or plays its particles through the two methods below.
 */
using UnityEngine;

namespace BubbleReaper
{
    public class CrashedBubble : MonoBehaviour
    {
        public DangerSignalCoordinator dangerSignalCoordinator;
        public ParticleSystem particles;


        public void
        OnEnable()
        {
            dangerSignalCoordinator.registerCrashBubble(this);
        }


        public void
        OnDisable()
        {
            dangerSignalCoordinator.unregisterCrashBubble(this);
        }


        public void
        hideParticles()
        {
            particles.Pause();
        }


        public void
        showParticles()
        {
            particles.Play();
        }

    }
}
