/*
 * Plays background music and sound effects, and keeps their two volume levels in a small text file
 * under persistentDataPath/VirusInfo. Awake loads the volumes and publishes the component through
 * the static instance field, which other scripts use directly. Background music loops on one
 * AudioSource that is added to the main camera the first time it is needed. Effects play on a pool
 * of AudioSources on this object, and a source is reused once it has finished. The volume setters
 * update the live sources and rewrite the file each time.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VirusGame
{
    internal class VirusMusic : MonoBehaviour
    {
        /// <summary>
        /// Null until this component's Awake has run; Instance returns the same field.
        /// </summary>
        public static VirusMusic instance;
        public static VirusMusic Instance
        {
            get
            {
                return instance;
            }
        }
        Dictionary<string, AudioClip> _soundDictionary = new Dictionary<string, AudioClip>();
        /// <summary>
        /// Effect sources created by GetIsFreeAudioSource; entries may be destroyed, so each one is
        /// checked before use.
        /// </summary>
        List<AudioSource> AudioSourceList = new List<AudioSource>();
        AudioSource bgmaudio;
        /// <summary>
        /// Creates the background AudioSource on Camera.main the first time it is read, so a main
        /// camera must exist at that point.
        /// </summary>
        public AudioSource BgmPlayAudio
        {
            get
            {
                if (bgmaudio == null)
                {
                    if (bgmaudio == null)
                    {
                        bgmaudio = Camera.main.gameObject.AddComponent<AudioSource>();
                    }
                    else
                    {
                        bgmaudio = Camera.main.gameObject.GetComponent<AudioSource>();
                    }
                }
                return bgmaudio;
            }
        }

        [HideInInspector]
        public float NowNormalVolume = 1;

        [HideInInspector]
        public float BgmVolume = 1;


        /// <summary>
        /// Makes Init run only once, even though Awake and each play method all call it.
        /// </summary>
        bool IsInit;
        private void Awake()
        {
            Init();
            instance = this;
        }
        void Init()
        {
            if (IsInit)
            {
                return;
            }
            IsInit = true;
            string musicjson = "";
            // The file holds "effect,bgm" as whole-number percentages; for example, "80,50" gives
            // NowNormalVolume 0.8 and BgmVolume 0.5. A missing file, or text without a comma, is
            // replaced with "100,100".
            if (FileTools.FileExists(SimpleSingleton<VirusData>.Instance.VirusDataPath + "/VirusInfo", "music.txt"))
            {
                musicjson = FileTools.LoadFile(Application.persistentDataPath + "/VirusInfo", "music.txt", false);
            }

            string[] infos;
            if (musicjson == null || !musicjson.Contains(","))
            {
                musicjson = "100,100";
                infos = musicjson.Split(',');
                FileTools.CreateFile(Application.persistentDataPath + "/VirusInfo", "music.txt", musicjson);
            }
            else
            {
                infos = musicjson.Split(',');
            }
            if (infos.Length < 2)
            {
                musicjson = "100,100";
                infos = musicjson.Split(',');
                FileTools.CreateFile(Application.persistentDataPath + "/VirusInfo", "music.txt", musicjson);
            }
            // int.Parse throws on any part that is not a whole number, such as the empty second
            // part of "80,".
            NowNormalVolume = int.Parse(infos[0]) / 100f;
            BgmVolume = int.Parse(infos[1]) / 100f;
        }
        public void PlayVirusBgmAudio(string audioEffectName)
        {
            Init();
            // Music is loaded from Resources/Virus/music by name; an unknown name leaves the
            // current music untouched.
            var sound = Resources.Load("Virus/music/" + audioEffectName, typeof(AudioClip)) as AudioClip;
            if (sound == null)
            {
                return;
            }
            BgmPlayAudio.clip = sound;
            BgmPlayAudio.loop = true;
            BgmPlayAudio.volume = BgmVolume;
            BgmPlayAudio.Play();
        }
        public void StopVirusBgmAudio()
        {
            BgmPlayAudio.Stop();
        }
        /// <summary>
        /// Returns the source playing the effect so the caller can stop or adjust it, or null when
        /// the clip cannot be found.
        /// </summary>
        public AudioSource PlayAudioEffect(string audioEffectName)
        {
            Init();
            AudioClip sound;
            //从缓存里获取资源，而不是去加载，优化性能
            if (!_soundDictionary.TryGetValue(audioEffectName, out sound))
            {
                sound = Resources.Load("Virus/music/" + audioEffectName, typeof(AudioClip)) as AudioClip;
                if (sound == null)
                {
                    return null;
                }
            }

            var audio = GetIsFreeAudioSource();
            audio.clip = sound;
            audio.loop = false;
            audio.volume = NowNormalVolume;
            audio.Play();
            return audio;
        }
        /// <summary>
        /// Scans the whole pool and keeps the last source that is not playing. If none is free, a
        /// new AudioSource is added to this GameObject and pooled, so the pool grows to match the
        /// most effects ever playing at once.
        /// </summary>
        AudioSource GetIsFreeAudioSource()
        {
            AudioSource audio = null;
            if (AudioSourceList.Count > 0)
            {
                for (int i = 0; i < AudioSourceList.Count; i++)
                {
                    if (AudioSourceList[i] && !AudioSourceList[i].isPlaying)
                    {
                        audio = AudioSourceList[i];
                    }
                }
            }
            if (audio == null)
            {
                audio = gameObject.AddComponent<AudioSource>();
                audio.volume = NowNormalVolume;
                AudioSourceList.Add(audio);
            }
            audio.volume = NowNormalVolume;
            return audio;
        }

        /// <summary>
        /// Both setters save both volumes as truncated percentages; for example, 0.755 is saved as
        /// 75.
        /// </summary>
        public void SetBgmAudioVolume(float Volume)
        {
            BgmVolume = Volume;
            if (BgmPlayAudio)
            {
                BgmPlayAudio.volume = BgmVolume;
            }
            var saveinfo = (int)(NowNormalVolume * 100) + "," + (int)(BgmVolume * 100);
            FileTools.CreateFile(Application.persistentDataPath + "/VirusInfo", "music.txt", saveinfo);
        }


        /// <summary>
        /// 设置音乐大小
        /// </summary>
        /// <param name="volume"></param>
        public void SetNormalAudioVolume(float volume)
        {
            // Applies the new volume to every pooled source, including those already playing, and
            // leaves the music volume unchanged.
            NowNormalVolume = volume;
            for (var i = 0; i < AudioSourceList.Count; i++)
            {
                if (AudioSourceList[i])
                    AudioSourceList[i].volume = volume;
            }
            var saveinfo = (int)(NowNormalVolume * 100) + "," + (int)(BgmVolume * 100);
            FileTools.CreateFile(Application.persistentDataPath + "/VirusInfo", "music.txt", saveinfo);
        }
    }
}
