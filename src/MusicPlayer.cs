using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// Piano step of levels 4 and 7: reads the note chart, drops one DropHandler tile a note down the
/// container (a touched tile plays its notes), and raises OnMusicDone once the last tile has gone
/// past, which the scene wires to its OnAllMissionDone.
/// </summary>
public class MusicPlayer : MonoBehaviour
{
    public MusicJsonParser _musicParser;
    public int _musicIndex = 0;

    public DropHandler _tilePrefab;
    public RectTransform _tileContainer;
    // Tiles fall in these lanes (x in the container), from _startY to _endY in _dropTime seconds.
    public float[] _arrayLaneX = new float[] { -240f, -80f, 80f, 240f };
    public float _startY = 600f;
    public float _endY = -600f;
    public float _dropTime = 2f;
    // Seconds to the next tile for a note rhythm of 1 (J is 0.4, so 0.8 s by default).
    public float _rhythmScale = 2f;
    // AudioManager path of a note's sound, e.g. "C4" gives "Sound/Piano/C4".
    public string _notePathFormat = "Sound/Piano/{0}";

    [SerializeField]
    protected UnityEvent _onMusicDone = new UnityEvent();
    public UnityEvent OnMusicDone
    {
        get { return _onMusicDone; }
    }

    private bool _hasStart;
    private bool _isAllDropped;
    private int _dropCount;
    private int _passCount;

    public void InitData()
    {
        // The piece plays once; a second call while it runs is ignored.
        if (_hasStart)
        {
            return;
        }
        _hasStart = true;
        _musicParser.Init(() => { StartCoroutine(PlayMusic()); });
    }

    private IEnumerator PlayMusic()
    {
        int music = _musicIndex;
        if (!_musicParser.HasMusicData(music))
        {
            Debug.LogError("MusicPlayer: no music " + music + " in the note chart");
            yield break;
        }

        // Every note of every section of every chapter, in order; a note without a name is a rest.
        for (int chapter = 0; _musicParser.HasChapterData(music, chapter); chapter++)
        {
            for (int section = 0; _musicParser.HasSectionData(music, chapter, section); section++)
            {
                for (int note = 0; note < _musicParser.GetListNoteCount(music, chapter, section); note++)
                {
                    List<string> listNote = _musicParser.GetListNoteString(music, chapter, section, note);
                    if (listNote.Count > 0)
                    {
                        DropTile(listNote);
                    }
                    yield return new WaitForSeconds(_musicParser.GetNoteRhythm(music, chapter, section, note) * _rhythmScale);
                }
            }
        }

        _isAllDropped = true;
        CheckMusicDone();
    }

    private void DropTile(List<string> listNote)
    {
        DropHandler tile = Instantiate(_tilePrefab);
        tile.gameObject.SetActive(true);
        RectTransform rt = tile.GetComponent<RectTransform>();
        rt.SetParent(_tileContainer);
        rt.localScale = Vector3.one;

        // Several names make a chord, shown as a long tile.
        tile._dropType = listNote.Count > 1 ? DropHandler.DropType.LONG : DropHandler.DropType.NORMAL;
        for (int i = 0; i < listNote.Count; i++)
        {
            tile.AddAudioClipPath(string.Format(_notePathFormat, listNote[i]));
        }

        float x = _arrayLaneX.Length > 0 ? _arrayLaneX[Random.Range(0, _arrayLaneX.Length)] : 0f;
        rt.anchoredPosition = new Vector2(x, _startY);
        _dropCount++;
        rt.DOAnchorPos(new Vector2(x, _endY), _dropTime).SetEase(Ease.Linear).OnComplete(() =>
        {
            Destroy(tile.gameObject);
            _passCount++;
            CheckMusicDone();
        });
    }

    private void CheckMusicDone()
    {
        if (_isAllDropped && _passCount == _dropCount)
        {
            _onMusicDone.Invoke();
        }
    }
}
