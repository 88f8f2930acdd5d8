/*
 * Coordinates danger and crash feedback for all bubbles. DangerSignal and CrashedBubble instances
 * register themselves while enabled. Each LateUpdate advances a shared color that fades back and
 * forth between Color1 and Color2, plays or pauses crash particles, and starts or stops two
 * looping sounds. The danger sound plays only while a signal is registered and nothing is
 * crashing, and the crash sound plays while any crashed bubble is registered. Pausing or disabled
 * audio stops both.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BubbleReaper
{
    public class DangerSignalCoordinator : MonoBehaviour
    {
        public float fadeDuration = 1;
        public Color Color1 = Color.clear;
        public Color Color2 = Color.white;

        Color startColor;
        Color endColor;
        Color currentColor;

        float lastColorChangeTime;
        bool paused = false;
        bool somethingCrashing = false;

        List<DangerSignal> endangeredBubbleSignals = new List<DangerSignal>();
        List<CrashedBubble> crashBubbles = new List<CrashedBubble>();

        AudioSource dangerAudioSource;
        AudioSource crashAudioSource;


        public void
        Awake()
        {
            startColor = Color1;
            endColor = Color2;
        }


        public Color
        getCurrentColor()
        {
            return currentColor;
        }


        public void
        LateUpdate()
        {
            updateColors();
            updateCrashParticles();
            updateSounds();
        }


        void
        updateColors()
        {
            // Example: with fadeDuration 1, 0.25 s after the last swap t is 0.25, a quarter of the
            // way from start to end. At t 1 the colors swap and timing restarts, so the fade
            // reverses.
            float t = (Time.time - lastColorChangeTime) / fadeDuration;
            t = Mathf.Clamp01(t);
            currentColor = Color.Lerp(startColor, endColor, t);

            if (t == 1)
            {
                lastColorChangeTime = Time.time;
                // switch values
                var tmp = startColor;
                startColor = endColor;
                endColor = tmp;
            }
        }


        void
        updateSounds()
        {
            bool canPlay = canPlaySound();

            bool play = canPlay && endangeredBubbleSignals.Count > 0 && !somethingCrashing;
            // The stored source is replaced by the returned one, which is null after stopping, so
            // the next start asks AudioWrapper for a new source.
            dangerAudioSource = updateSound(play, dangerAudioSource, AudioWrapper.playDangerZone);

            play = canPlay && crashBubbles.Count > 0;
            crashAudioSource = updateSound(play, crashAudioSource, AudioWrapper.playGameBoardWallHit);
        }


        AudioSource
        updateSound(
            bool canPlay, AudioSource audioSource,
            System.Func<AudioSource> playSoundFunc)
        {
            // Returns the source to keep, or null once it has been stopped.
            if (canPlay) return ensureSoundPlaying(audioSource, playSoundFunc);

            ensureSoundStopped(audioSource); return null;
        }


        AudioSource
        ensureSoundPlaying(AudioSource audioSource, System.Func<AudioSource> playSoundFunc)
        {
            if (audioSource == null)
            {
                audioSource = playSoundFunc();
                // Looping is set once, when the source is created; later frames only restart it if
                // it has stopped.
                audioSource.loop = true;
            }

            if (!audioSource.isPlaying) audioSource.Play();
            
            return audioSource;
        }


        void
        ensureSoundStopped(AudioSource audioSource)
        {
            if (audioSource == null) return;

            audioSource.Stop();
        }


        bool
        canPlaySound()
        {
            return !paused && AudioWrapper.getInstance().audioEnabled;
        }


        void
        updateCrashParticles()
        {
            foreach (var crashBubble in crashBubbles)
            {
                // While paused, each crashed bubble's particles are paused every frame, and they
                // play again after unpause.
                if (paused) { crashBubble.hideParticles(); continue; }

                crashBubble.showParticles();
            }
        }


        public void
        registerEndangeredBubbleSignal(DangerSignal bubbleSignal)
        {
            endangeredBubbleSignals.Add(bubbleSignal);
        }

        public void
        unregisterEndageredBubbleSignal(DangerSignal bubbleSignal)
        {
            endangeredBubbleSignals.Remove(bubbleSignal);
        }

        public void
        registerCrashBubble(CrashedBubble crashedBubble)
        {
            crashBubbles.Add(crashedBubble);
            somethingCrashing = true;
        }

        public void
        unregisterCrashBubble(CrashedBubble crashedBubble)
        {
            crashBubbles.Remove(crashedBubble);
            // Recomputed from the list instead of cleared, so the crashing flag stays true while
            // any other crashed bubble remains.
            somethingCrashing = crashBubbles.Count > 0;
        }

        public void pause() { paused = true; }
        public void unpause() { paused = false; }
    }
}
