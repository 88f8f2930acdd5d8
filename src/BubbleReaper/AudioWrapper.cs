/*
 * Plays the game's sound effects through one scene component that registers itself in Awake. Each
 * static play wrapper hands its clip to play, which takes a source from getFreeSource, sets it up
 * and starts it. The sources sit on a child object created on first need. audioSwitch mutes or
 * unmutes every pooled source, while play sets each new play's mute from audioEnabled, so sounds
 * already playing and later ones follow the same switch. All static calls go through getInstance,
 * so they need this component's Awake to have run first.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BubbleReaper
{
    /// <summary>
    /// Holds one clip per game sound and plays them. Every play call hands back its own AudioSource
    /// (callers loop and stop what they get); finished non-looping sources are reused, and all of
    /// them are muted while audio is switched off.
    /// </summary>
    public class AudioWrapper : MonoBehaviour
    {
        public AudioClip boosterLaserAiming;
        public AudioClip boosterUseLaser;
        public AudioClip boosterUseSuperspin;
        public AudioClip breakingGameboardCenter;
        public AudioClip bubbleIcePop;
        public AudioClip bubblePop;
        public AudioClip bubbleShoot;
        public AudioClip bubbleShootLaser;
        public AudioClip dangerZone;
        public AudioClip gameBoardWallHit;
        public AudioClip gameStart;
        public AudioClip gameWin;
        public AudioClip guiClick;
        public AudioClip loseWin;
        public AudioClip starAchieved2;
        public AudioClip starAchieved3;
        public AudioClip winPopUpStar2;
        public AudioClip winPopUpStar3;

        /// <summary>
        /// Starts true; audioSwitch writes it and play reads it for every new sound.
        /// </summary>
        public bool audioEnabled { get; private set; } = true;

        private static AudioWrapper instance;

        private GameObject sourceHolder;
        private List<AudioSource> sources = new List<AudioSource>();

        public void Awake()
        {
            // A later instance's Awake replaces this reference, so the last component to wake
            // serves every static call.
            instance = this;
        }

        public static AudioWrapper getInstance()
        {
            return instance;
        }

        public static void audioSwitch(bool enable)
        {
            AudioWrapper wrapper = getInstance();
            wrapper.audioEnabled = enable;
            // This reaches sources that are playing now, including looping ones held by callers;
            // sources created later get their mute from play instead.
            foreach (AudioSource source in wrapper.sources)
            {
                source.mute = !enable;
            }
        }

        /// <summary>
        /// Called by name through reflection as well (PlayAudio), so each one stays public, static,
        /// parameterless and not overloaded.
        /// </summary>
        public static AudioSource playBoosterLaserAiming() { return play(getInstance().boosterLaserAiming); }
        public static AudioSource playBoosterUseLaser() { return play(getInstance().boosterUseLaser); }
        public static AudioSource playBoosterUseSuperspin() { return play(getInstance().boosterUseSuperspin); }
        public static AudioSource playBreakingGameboardCenter() { return play(getInstance().breakingGameboardCenter); }
        public static AudioSource playBubbleIcePop() { return play(getInstance().bubbleIcePop); }
        public static AudioSource playBubblePop() { return play(getInstance().bubblePop); }
        public static AudioSource playBubbleShoot() { return play(getInstance().bubbleShoot); }
        public static AudioSource playBubbleShootLaser() { return play(getInstance().bubbleShootLaser); }
        public static AudioSource playDangerZone() { return play(getInstance().dangerZone); }
        public static AudioSource playGameBoardWallHit() { return play(getInstance().gameBoardWallHit); }
        public static AudioSource playGameStart() { return play(getInstance().gameStart); }
        public static AudioSource playGameWin() { return play(getInstance().gameWin); }
        public static AudioSource playGuiClick() { return play(getInstance().guiClick); }
        public static AudioSource playLoseWin() { return play(getInstance().loseWin); }
        public static AudioSource playStarAchieved2() { return play(getInstance().starAchieved2); }
        public static AudioSource playStarAchieved3() { return play(getInstance().starAchieved3); }
        public static AudioSource playWinPopUpStar2() { return play(getInstance().winPopUpStar2); }
        public static AudioSource playWinPopUpStar3() { return play(getInstance().winPopUpStar3); }

        private static AudioSource play(AudioClip clip)
        {
            AudioWrapper wrapper = getInstance();
            AudioSource source = wrapper.getFreeSource();
            source.clip = clip;
            // Each sound starts as a one-shot; a caller that wants a loop sets loop after the
            // call, and that also keeps getFreeSource from reclaiming the source.
            source.loop = false;
            // The sound is muted rather than skipped, so the caller still gets a source it can
            // loop or stop, and audioSwitch(true) makes it heard at once.
            source.mute = !wrapper.audioEnabled;
            source.Play();
            return source;
        }

        /// <summary>
        /// A looping source is never taken back, since its caller may still hold and restart it.
        /// </summary>
        private AudioSource getFreeSource()
        {
            // Takes the first match in pool order: with sources [looping, playing, finished
            // one-shot], the third one is returned.
            foreach (AudioSource source in sources)
            {
                if (!source.isPlaying && !source.loop)
                {
                    return source;
                }
            }
            // Parented under this object with local placement, so the pool goes away together with
            // this component's object.
            if (sourceHolder == null)
            {
                sourceHolder = new GameObject("AudioSources");
                sourceHolder.transform.SetParent(transform, false);
            }
            // Reached only when every source is busy or looping, so the pool grows to the largest
            // number of sounds alive at the same time and never shrinks.
            AudioSource newSource = sourceHolder.AddComponent<AudioSource>();
            sources.Add(newSource);
            return newSource;
        }
    }
}
