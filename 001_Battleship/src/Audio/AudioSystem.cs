/*
 * Plays music and sound effects through two AudioSources, one for music and one for effects,
 * picking clips from inspector tables keyed by EAudioFile. Mute and volume follow the user's game
 * settings and are reapplied whenever the user raises OnSettingsChanged. Effects can be queued to
 * play one after another, polled in Update, or started at once; when interruptPlaying is false and
 * the effects source is busy, a clone of that source plays the sound and is destroyed once it
 * falls silent. Music fades run as coroutines on CoroutineExecutor, and a cross-fade lowers the
 * volume, swaps the clip and then raises it.
 */
namespace Battleship.Audio
{
    using Battleship;
    using FENLEREN;
    using FENLEREN.Debugging;
    using FENLEREN.Utils;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Handles interactions with audio clips, music and sfx effects.
    /// </summary>
    public class AudioSystem : Singleton<AudioSystem>
    {
        #region inspectorVariables       

        [SerializeField]
        private SAudioFile[] m_MusicFiles;

        [SerializeField]
        private SAudioFile[] m_SoundEffects;

        [SerializeField]
        private AudioSource m_Music;

        [SerializeField]
        private AudioSource m_SFX;
        #endregion

        /// <summary>
        /// Effects waiting for the effects source to go quiet; Update drains them one per idle
        /// frame.
        /// </summary>
        private Queue<EAudioFile> m_QueuedEffects = new Queue<EAudioFile>();

        public AudioSource MusicAudioSource
        {
            get
            {
                return m_Music;
            }
        }
        #region general
        private void Start()
        {
            //listen for any changes to the user settings and then change the volumes/mutes accordingly
            AppController.Instance.User.OnSettingsChanged += OnSettingsChanged;
            // Applies the settings already in place, since subscribing alone changes nothing until
            // the event is raised.
            _Refresh();
        }

        /// <summary>
        /// Sets the source directly; the next settings change runs _Refresh and replaces it with
        /// the stored setting.
        /// </summary>
        public void SetMusicVolume(float volume)
        {
            this.m_Music.volume = volume;
        }

        public void SetSFXVolume(float volume)
        {
            this.m_SFX.volume = volume;
        }

        public float GetMusicVolume()
        {
            return this.m_Music.volume;
        }

        public float GetSFXVolume()
        {
            return this.m_SFX.volume;
        }

        private void _Refresh()
        {
            // The settings hold an "on" flag, so mute is its negation.
            m_Music.mute = !AppController.Instance.User.gameSettings.music;
            m_SFX.mute = !AppController.Instance.User.gameSettings.sfx;
            m_Music.volume = AppController.Instance.User.gameSettings.musicVolume;
            m_SFX.volume = AppController.Instance.User.gameSettings.sfxVolume;
        }

        public void OnSettingsChanged()
        {
            _Refresh();
        }

        #endregion general

        /// <summary>
        /// Plays selected music if it is a known music track.
        /// </summary>
        /// <param name="file"></param>
        public void PlayMusic(EAudioFile file, bool fadeOutIn = true)
        {
            AudioClip requestedClip = this._GetClipById(file);

            if (requestedClip == null)
            {
                return;
            }

            // Goes through the id lookup, which assigns the music clip and restarts playback from
            // the start.
            this.PlayAudioFile(file, true);
            return;
        }

        /// <summary>
        /// Queues a sound effect amongst other sounds already queued.
        /// </summary>
        /// <param name="file"></param>
        public void QueueSoundEffect(EAudioFile file)
        {
            if (m_SFX.isPlaying)
            {
                m_QueuedEffects.Enqueue(file);
            }
            else
            {
                this.PlayAudioFile(file);
            }
        }

        private void Update()
        {
            // Starts one queued effect in each frame the effects source is idle, so queued effects
            // play back to back in the order they were queued.
            if (m_SFX.isPlaying == false)
            {
                if (m_QueuedEffects.Count > 0)
                {
                    this.PlayAudioFile(m_QueuedEffects.Dequeue());
                }
            }
        }


        #region advancedPlayback

        /// <summary>
        /// Main playback for use player interactions
        /// </summary>
        public void PlayAudioFile(SAudioFile file, bool interruptPlaying = true, bool music = false)
        {
            if (music)
            {
                m_Music.clip = file.Clip;
                m_Music.Play();
            }
            else
            {
                if (m_SFX.isPlaying && !interruptPlaying)
                {
                    // The copy is parented under this object and carries the same AudioSource
                    // settings; _DestroyOnEnd removes it once it stops playing.
                    var source = Instantiate(m_SFX.gameObject, this.transform);
                    AudioSource sfxSource = source.GetComponent<AudioSource>();
                    sfxSource.PlayOneShot(file.Clip, file.Volume);
                    CoroutineExecutor.Instance.StartRoutine(this._DestroyOnEnd(sfxSource));
                    M.Log(typeof(AudioSystem).Name, Time.time + " playing sound in sync: " + file.ToString());
                }
                else
                {
                    M.Log(typeof(AudioSystem).Name, Time.time + " playing sound: " + file.ToString());
                    m_SFX.PlayOneShot(file.Clip, file.Volume);
                }
            }
        }

        /// <summary>
        /// Music stops only when its current clip is the one mapped to file in the music table; if
        /// file is not a music id, clipToStop stays null and the music keeps playing.
        /// </summary>
        public void StopAudioFile(EAudioFile file)
        {
            AudioClip clipToStop = null;

            if (m_Music.isPlaying)
            {
                for (int i = 0; i < m_MusicFiles.Length; i++)
                {
                    if (m_MusicFiles[i].Name == file)
                    {
                        clipToStop = m_MusicFiles[i].Clip;
                        break;
                    }
                }

                if (m_Music.clip == clipToStop)
                {
                    m_Music.Stop();
                    M.Log(typeof(AudioSystem).Name, Time.time + " stopped music: " + file.ToString());
                }
            }

            if (m_SFX.isPlaying)
            {
                clipToStop = null;
                for (int i = 0; i < m_SoundEffects.Length; i++)
                {
                    if (m_SoundEffects[i].Name == file)
                    {
                        clipToStop = m_SoundEffects[i].Clip;
                        break;
                    }
                }
                // PlayOneShot does not assign clip, so a source used only for one-shots has a null
                // clip and stops for any effect id found in the table; clones made for overlapping
                // sounds are not stopped here.
                if (clipToStop != null && (m_SFX.clip == clipToStop || m_SFX.clip == null))
                {
                    m_SFX.Stop();
                    M.Log(typeof(AudioSystem).Name, Time.time + " stopped sfx: " + file.ToString());
                }
            }
        }

        /// <summary>
        /// Scans both tables and acts on every matching entry: a match in the music table becomes
        /// the music clip, and a match in the effect table plays as a one-shot under the same
        /// overlap rule as the overload above. Returns the last matching clip, or null when the id
        /// is in neither table.
        /// </summary>
        public AudioClip PlayAudioFile(EAudioFile file, bool interruptPlaying = true)
        {
            AudioClip clip = null;
            for (int i = 0; i < m_MusicFiles.Length; i++)
            {
                if (m_MusicFiles[i].Name == file)
                {
                    clip = m_MusicFiles[i].Clip;
                    m_Music.clip = clip;
                    m_Music.Play();
                }
            }

            for (int i = 0; i < m_SoundEffects.Length; i++)
            {
                if (m_SoundEffects[i].Name == file)
                {
                    clip = m_SoundEffects[i].Clip;
                    if (m_SFX.isPlaying && !interruptPlaying)
                    {
                        var source = Instantiate(m_SFX.gameObject, this.transform);
                        AudioSource sfxSource = source.GetComponent<AudioSource>();
                        sfxSource.PlayOneShot(clip, m_SoundEffects[i].Volume);
                        CoroutineExecutor.Instance.StartRoutine(this._DestroyOnEnd(sfxSource));
                        M.Log(typeof(AudioSystem).Name, Time.time + " playing sound in sync: " + file.ToString());
                    }
                    else
                    {
                        M.Log(typeof(AudioSystem).Name, Time.time + " playing sound: " + file.ToString());
                        m_SFX.PlayOneShot(clip, m_SoundEffects[i].Volume);
                    }
                }
            }

            return clip;
        }

        /// <summary>
        /// Returns the last entry in the chosen table with that name, or a new default SAudioFile
        /// when none matches, so a miss is not signalled by null; i tracks the foreach position, so
        /// indexing gives the same entry as nextFile.
        /// </summary>
        public SAudioFile GetAudioFile(EAudioFile file, bool music = false)
        {
            SAudioFile sfx = new SAudioFile();
            int i = 0;
            foreach (SAudioFile nextFile in (music ? m_MusicFiles : m_SoundEffects))
            {
                if (nextFile.Name == file)
                {
                    if (music)
                    {
                        sfx = m_MusicFiles[i];
                    }
                    else
                    {
                        sfx = m_SoundEffects[i];
                    }
                }
                i++;
            }

            return sfx;
        }
        #endregion advancedPlayback

        #region audioFading
        public void FadeMusicToValue(float targetValue, float duration)
        {
            // Runs on CoroutineExecutor, so the fade is owned by that object rather than this one.
            CoroutineExecutor.Instance.StartCoroutine(this._FadeToVolumeRoutine(m_Music, targetValue, duration));
        }

        public void FadeToMusicClip(EAudioFile targetFile, float fadeOutDuration, float fadeOutTargetVolume = 0f, float fadeInDuration = 1f, float fadeInTargetVolume = 1f)
        {
            CoroutineExecutor.Instance.StartCoroutine(this._FadeBetweenClips(m_Music, targetFile, fadeOutDuration, fadeOutTargetVolume, fadeInDuration, fadeInTargetVolume));
        }

        /// <summary>
        /// Fades out, switches track through PlayMusic, then fades in; yielding on each started
        /// coroutine waits for it to finish, so the steps run in order. If targetFile is not a
        /// music id, the old track stays and simply fades back in.
        /// </summary>
        private IEnumerator _FadeBetweenClips(AudioSource source, EAudioFile targetFile, float fadeOutDuration, float fadeOutTargetVolume, float fadeInDuration, float fadeInTargetVolume)
        {
            yield return CoroutineExecutor.Instance.StartCoroutine(this._FadeToVolumeRoutine(source, fadeOutTargetVolume, fadeOutDuration));
            this.PlayMusic(targetFile, true);
            yield return CoroutineExecutor.Instance.StartCoroutine(this._FadeToVolumeRoutine(source, fadeInTargetVolume, fadeInDuration));
        }

        /// <summary>
        /// Changes the volume linearly so it spans duration seconds. From 1 to 0 over 2 s, delta is
        /// −0.5 per second, about −0.008 per frame at 60 fps. The loop ends once the target is
        /// passed, and the volume is then snapped to it to remove the overshoot. An equal volume
        /// returns immediately, and a zero duration sets the volume at once.
        /// </summary>
        private IEnumerator _FadeToVolumeRoutine(AudioSource source, float targetVolume, float duration)
        {
            if (source.volume == targetVolume)
            {
                // no need to do anything
                yield break;
            }
            if (duration == 0)
            {
                source.volume = targetVolume;
                yield break;
            }
            float target = targetVolume;
            float delta = (target - source.volume) / duration;
            bool isVolumeDecreasing = delta < 0;
            while (isVolumeDecreasing ? source.volume > target : target > source.volume)
            {
                source.volume += delta * Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }

            source.volume = targetVolume;
        }

        /// <summary>
        /// Polls every 0.1 s and destroys the temporary source's object once it is silent.
        /// </summary>
        private IEnumerator _DestroyOnEnd(AudioSource source)
        {
            while (source.isPlaying)
            {
                yield return new WaitForSeconds(0.1f);
            }

            Destroy(source.gameObject);
        }

        /// <summary>
        /// Searches the music table only, so effect ids give null.
        /// </summary>
        private AudioClip _GetClipById(EAudioFile id)
        {
            for (int i = 0; i < m_MusicFiles.Length; i++)
            {
                if (m_MusicFiles[i].Name == id)
                {
                    return m_MusicFiles[i].Clip;
                }
            }

            return null;
        }

        /// <summary>
        /// Steps the volume by speed per call in the given direction (1 up, −1 down), clamps at the
        /// target and reschedules itself every 0.1 s until the two are equal. Example: speed 0.1
        /// from 0.25 up to 0.5 gives 0.35, 0.45, then 0.55 clamped to 0.5, and it stops.
        /// </summary>
        private void Fade(AudioSource source, float speed, float targetVolume, int direction)
        {
            if (source.volume != targetVolume)
            {
                source.volume += (speed * direction);
                if (direction == 1 && source.volume > targetVolume)
                {
                    source.volume = targetVolume;
                }
                if (direction == -1 && source.volume < targetVolume)
                {
                    source.volume = targetVolume;
                }
                CoroutineExecutor.Instance.DelayedExecute(() => { Fade(source, speed, targetVolume, direction); }, 0.1f);
            }
        }
        #endregion audioFading
    }

    /// <summary>
    /// Plays the chosen effect whenever the Button on the same object is clicked; RequireComponent
    /// ensures the Button exists. It routes through the id lookup, so an id also found in the music
    /// table would switch the music too.
    /// </summary>
    [RequireComponent(typeof(UnityEngine.UI.Button))]
    public class PlaySoundEffect : MonoBehaviour
    {
        [SerializeField]
        private EAudioFile m_AudioFile = EAudioFile.SoundButtonGeneralPress;
        [SerializeField]
        private bool m_InterruptPlaying = true;

        private UnityEngine.Events.UnityAction m_Action;
        void Start()
        {
            this.m_Action += this._PlaySoundEffect;
            this.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(this.m_Action);
        }

        private void _PlaySoundEffect()
        {
            AudioSystem.Instance.PlayAudioFile(this.m_AudioFile, this.m_InterruptPlaying);
        }
    }
}
