using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays sound effects, tracked sounds ("music", stopped by the id PlayMusic returns or by path)
/// and one background track, on AudioSources of its own object. Kept across scenes.
/// </summary>
public class AudioManager : MonoBehaviour
{
    private static AudioManager _instance;

    public static AudioManager Instance
    {
        get
        {
            // Unity's null: also true once the object was destroyed, so it is made again.
            if (_instance == null)
            {
                GameObject gObj = new GameObject("AudioManager");
                DontDestroyOnLoad(gObj);
                _instance = gObj.AddComponent<AudioManager>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// The game's sound volume; callers hand it in as the volume of voice lines.
    /// </summary>
    public float Volume = 1f;

    private AudioSource _bgSource;
    private List<AudioSource> _listSource = new List<AudioSource>();

    // Tracked sounds by id, and the path each was started with (null when started by clip).
    private Dictionary<string, AudioSource> _dictMusic = new Dictionary<string, AudioSource>();
    private Dictionary<string, string> _dictMusicPath = new Dictionary<string, string>();

    public void PlaySoundEffect(string path, float volume = 1f, float delay = 0f)
    {
        PlaySoundEffect(LoadClip(path), volume, delay);
    }

    /// <summary>
    /// Plays a clip once; a positive delay (seconds) starts it later.
    /// </summary>
    public void PlaySoundEffect(AudioClip clip, float volume = 1f, float delay = 0f)
    {
        if (null == clip)
        {
            return;
        }

        if (delay > 0f)
        {
            StartCoroutine(PlaySoundEffectByDelay(clip, volume, delay));
            return;
        }

        AudioSource source = GetFreeSource();
        source.clip = clip;
        source.volume = volume;
        source.loop = false;
        source.Play();
    }

    private IEnumerator PlaySoundEffectByDelay(AudioClip clip, float volume, float delay)
    {
        yield return new WaitForSeconds(delay);
        PlaySoundEffect(clip, volume, 0f);
    }

    public string PlayMusic(string path, float volume, bool isLoop, bool isUnique = false)
    {
        string guid = PlayMusic(LoadClip(path), volume, isLoop, isUnique);
        if (null != guid)
        {
            _dictMusicPath[guid] = path;
        }
        return guid;
    }

    /// <summary>
    /// Plays a tracked sound and returns its id for StopMusicByGUID. With isUnique, a clip that is
    /// still playing as a tracked sound is not started again; its id is returned.
    /// </summary>
    public string PlayMusic(AudioClip clip, float volume, bool isLoop, bool isUnique = false)
    {
        if (null == clip)
        {
            return null;
        }

        if (isUnique)
        {
            foreach (KeyValuePair<string, AudioSource> pair in _dictMusic)
            {
                if (pair.Value.clip == clip && pair.Value.isPlaying)
                {
                    return pair.Key;
                }
            }
        }

        AudioSource source = GetFreeSource();
        source.clip = clip;
        source.volume = volume;
        source.loop = isLoop;
        source.Play();

        string guid = Guid.NewGuid().ToString();
        _dictMusic[guid] = source;
        return guid;
    }

    public void StopMusicByGUID(string guid)
    {
        if (string.IsNullOrEmpty(guid))
        {
            return;
        }

        AudioSource source;
        if (_dictMusic.TryGetValue(guid, out source))
        {
            source.Stop();
        }
        _dictMusic.Remove(guid);
        _dictMusicPath.Remove(guid);
    }

    /// <summary>
    /// Stops every tracked sound that was started with this path.
    /// </summary>
    public void StopMusicByPath(string path)
    {
        List<string> listGuid = new List<string>();
        foreach (KeyValuePair<string, string> pair in _dictMusicPath)
        {
            if (pair.Value == path)
            {
                listGuid.Add(pair.Key);
            }
        }

        for (int i = 0; i < listGuid.Count; i++)
        {
            StopMusicByGUID(listGuid[i]);
        }
    }

    /// <summary>
    /// Plays the one background track; the clip already playing there goes on undisturbed.
    /// </summary>
    public void PlayBgMusic(AudioClip clip, bool isLoop)
    {
        if (null == clip)
        {
            return;
        }

        if (null == _bgSource)
        {
            _bgSource = gameObject.AddComponent<AudioSource>();
        }

        if (_bgSource.clip == clip && _bgSource.isPlaying)
        {
            return;
        }

        _bgSource.clip = clip;
        _bgSource.volume = Volume;
        _bgSource.loop = isLoop;
        _bgSource.Play();
    }

    public void StopBgMusic()
    {
        if (null != _bgSource)
        {
            _bgSource.Stop();
        }
    }

    private AudioClip LoadClip(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return null;
        }

        AudioClip clip = Resources.Load<AudioClip>(path);
        if (null == clip)
        {
            Debug.LogWarning("AudioManager: no clip at " + path);
        }
        return clip;
    }

    /// <summary>
    /// A source that is neither playing nor held by a tracked sound; a new one when all are busy.
    /// Finished tracked sounds give their source back here.
    /// </summary>
    private AudioSource GetFreeSource()
    {
        List<string> listDone = new List<string>();
        foreach (KeyValuePair<string, AudioSource> pair in _dictMusic)
        {
            if (!pair.Value.isPlaying)
            {
                listDone.Add(pair.Key);
            }
        }
        for (int i = 0; i < listDone.Count; i++)
        {
            _dictMusic.Remove(listDone[i]);
            _dictMusicPath.Remove(listDone[i]);
        }

        for (int i = 0; i < _listSource.Count; i++)
        {
            AudioSource source = _listSource[i];
            if (!source.isPlaying && !_dictMusic.ContainsValue(source))
            {
                return source;
            }
        }

        AudioSource newSource = gameObject.AddComponent<AudioSource>();
        _listSource.Add(newSource);
        return newSource;
    }
}
