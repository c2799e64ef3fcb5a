/*
 * Loads a music JSON file from the streaming assets path in a coroutine and deserialises it with
 * JsonUtility into MusicData entries. Each entry's scores are then parsed into a hierarchy: each
 * scores element is a chapter, chapters split on ";" into sections, and sections split on "," into
 * notes. Each note string yields one or more note names plus a rhythm value taken from a bracketed
 * letter. Init must be called, and its callback must fire, before any query method. Queries walk
 * music, chapter, section and note by index, and each Has method compares only its last index with
 * the count.
 */
using UnityEngine;
using System.Collections;
using System;
using CallbackType;
using System.Collections.Generic;

public class MusicJsonParser : MonoBehaviour 
{
    [Serializable]
    class MusicJson
    {
        public string baseBpm; 
        public MusicData[] musics; 
    }
    // 對應 chapter
    [Serializable]
    class NoteChapterData
    {
        /// <summary>
        /// Holds one NoteSectionData per ";"-separated piece, in source order.
        /// </summary>
        private List<NoteSectionData> _listSectionData = new List<NoteSectionData>();

        public List<NoteSectionData> ListSectionData 
        {
            get
            {
                return _listSectionData;
            }
        }

        public void InitListSectionData(string noteChapterString)
        {
            // StringSplitOptions.None keeps empty pieces, so "a[J];" yields two sections, the
            // second holding one note with no names and rhythm 0.
            string[] noteSectionStrings = noteChapterString.Split(new string[]{";"}, StringSplitOptions.None);
            foreach (string noteSectionString in noteSectionStrings)
            {
                NoteSectionData noteSectionData = new NoteSectionData();
                noteSectionData.InitListNoteData(noteSectionString);
                _listSectionData.Add(noteSectionData);
            }
        }
    }
    // 對應 section
    [Serializable]
    class NoteSectionData
    {
        /// <summary>
        /// Holds one NoteData per ","-separated piece, in source order.
        /// </summary>
        private List<NoteData> _listNoteData = new List<NoteData>();

        public List<NoteData> ListNoteData
        {
            get
            {
                return _listNoteData;
            }
        }

        public void InitListNoteData(string noteSectionString)
        {
            string[] noteDataStrings = noteSectionString.Split(new string[] { "," }, StringSplitOptions.None);
            foreach (string noteDataString in noteDataStrings)
            {
                NoteData noteData = new NoteData();
                noteData.InitListNoteString(noteDataString);
                _listNoteData.Add(noteData);
            }
        }
    }
    // 最後記錄資料
    [Serializable]
    class NoteData
    {
        /// <summary>
        /// Stays 0 when the note has no complete bracket pair.
        /// </summary>
        private float _rhythm = 0;
        private List<string> _listNoteString = new List<string>();

        public List<string> ListNoteString
        {
            get
            {
                return _listNoteString;
            }
        }

        public void InitListNoteString(string noteString)
        {
            // Cleared first so re-parsing a note replaces its names instead of appending.
            _listNoteString.Clear();

            int indexOpen = noteString.IndexOf("(");
            int indexClose = noteString.IndexOf(")");

            int indexOpenBracket = noteString.IndexOf("[");
            int indexCloseBracket = noteString.IndexOf("]");

            //long note
            if (indexOpen != -1 && indexClose != -1)
            {
                // Parenthesised form: "(a.b)[K]" takes "a.b" and splits on "." into names "a" and
                // "b".
                string noteStrings = noteString.Substring(indexOpen + 1, indexClose - indexOpen - 1);
                foreach(string s in noteStrings.Split(new string[] { "." }, StringSplitOptions.None))
                {
                    _listNoteString.Add(s);
                }
            }
            //normal note
            else if(indexOpenBracket != -1)
            {
                // Plain form: everything before "[" is the single name, e.g. "c[J]" gives "c". A
                // string with neither "(" nor "[" gives an empty list.
                string s = noteString.Substring(0, indexOpenBracket);
                _listNoteString.Add(s);
            }

            // Runs for both forms, so "(a.b)[K]" gets rhythm 0.35 and "c[J]" gets 0.4.
            if (indexOpenBracket != -1 && indexCloseBracket != -1)
            {
                string rhythmString = noteString.Substring(indexOpenBracket + 1, indexCloseBracket - indexOpenBracket - 1);
                SetRhythm(rhythmString);
            }
        }

        private void SetRhythm(string rhythmString)
        {
            // Any letter other than J, K or L leaves 0, the same value as M.
            float rhythm = 0;
            if ("J" == rhythmString)
            {
                rhythm = 0.4f;
            }
            else if ("K" == rhythmString)
            {
                rhythm = 0.35f;
            }
            else if("L" == rhythmString)
            {
                rhythm = 0.3f;
            }
            else if ("M" == rhythmString)
            {
                rhythm = 0.0f;
            }

            _rhythm = rhythm;
        }

        public float GetRhythm()
        {
            return _rhythm;
        }
    }

    [Serializable]
    class MusicData
    {
        public int id;
        public float baseBeats;
        public string[] scores; 
        public string[] instruments; 
        public string[] alternatives; 
        public string bpm; 
        /// <summary>
        /// Filled by InitListNoteChapterData after deserialisation; it is private and not a field
        /// JsonUtility fills.
        /// </summary>
        private List<NoteChapterData> _listNoteChapterData = new List<NoteChapterData>();

        public List<NoteChapterData> ListNoteChapterData
        {
            get
            {
                return _listNoteChapterData;
            }
        }

        public void InitListNoteChapterData()
        {
            _listNoteChapterData.Clear();

            // One chapter per scores element, in the same order.
            for (int i = 0; i < scores.Length; ++i)
            {
                string noteChapterString = scores[i];
                NoteChapterData noteChapterData = new NoteChapterData();
                noteChapterData.InitListSectionData(noteChapterString);
                _listNoteChapterData.Add(noteChapterData);
            }
        }
    }

    #region 檔案路徑
    public string _jsonPath;
    #endregion

    private CallbackV _parseDoneCallback;
    private List<MusicData> _listMusicData = new List<MusicData>();

    void Start () 
	{
		
	}
	
	void Update () 
	{
		
	}

    public void Init(CallbackV callback = null)
    {
        _parseDoneCallback = callback;
        StartCoroutine(ParseData());
    }

    private IEnumerator ParseData()
    {
        // Built by plain string concatenation, so _jsonPath must supply any separator that
        // FilePath.streamingAssetPath lacks.
        string url = FilePath.streamingAssetPath + _jsonPath;
        WWW www = new WWW(url);

        // Polls once per frame until the request completes.
        while (!www.isDone)
        {
            yield return 0;
        }

        if (www.error != null && www.error.Length > 0)
        {
            // On error the message is only logged; the callback is not called and the stored data
            // is left unchanged.
            Debug.Log(www.error);
        }
        else
        {
            string jsonText = www.text;

            MusicJson musicJson = JsonUtility.FromJson<MusicJson>(jsonText);
            MusicData[] musicDatas = musicJson.musics;
            // Cleared first, so a second Init replaces the previous music list instead of adding
            // to it.
            _listMusicData.Clear();
            for(int i = 0; i < musicDatas.Length; ++i)
            {
                MusicData musicData = musicDatas[i];
                musicData.InitListNoteChapterData();
                _listMusicData.Add(musicData);
            }

            // Called only after every entry has been parsed, so queries are valid from this point.
            if (null != _parseDoneCallback)
            {
                _parseDoneCallback();
            }
        }

        // Disposed on both the success and the error path.
        www.Dispose();
    }

    public bool HasMusicData(int musicDataIndex)
    {
        // Checks only the upper bound; other Has methods require every earlier index to be valid,
        // or the list indexer throws.
        return musicDataIndex < _listMusicData.Count;
    }

    public bool HasChapterData(int musicDataIndex,int chapterIndex)
    {
        MusicData musicData = _listMusicData[musicDataIndex];
        return chapterIndex < musicData.ListNoteChapterData.Count;
    }

    public bool HasSectionData(int musicDataIndex, int chapterIndex,int sectionIndex)
    {
        MusicData musicData = _listMusicData[musicDataIndex];
        NoteChapterData noteChapterData = musicData.ListNoteChapterData[chapterIndex];
        return sectionIndex < noteChapterData.ListSectionData.Count;
    }

    public bool HasNoteData(int musicDataIndex, int chapterIndex,int sectionIndex,int noteIndex)
    {
        MusicData musicData = _listMusicData[musicDataIndex];
        NoteChapterData noteChapterData = musicData.ListNoteChapterData[chapterIndex];
        NoteSectionData noteSectionData = noteChapterData.ListSectionData[sectionIndex];
        return noteIndex < noteSectionData.ListNoteData.Count;
    }

    public int GetListNoteCount(int musicDataIndex,int chapterIndex,int sectionIndex)
    {
        MusicData musicData = _listMusicData[musicDataIndex];
        NoteChapterData noteChapterData = musicData.ListNoteChapterData[chapterIndex];
        NoteSectionData noteSectionData = noteChapterData.ListSectionData[sectionIndex];
        return noteSectionData.ListNoteData.Count;
    }

    public List<string> GetListNoteString(int musicDataIndex,int chapterIndex,int sectionIndex, int noteIndex)
    {
        MusicData musicData = _listMusicData[musicDataIndex];
        NoteChapterData noteChapterData = musicData.ListNoteChapterData[chapterIndex];
        NoteSectionData noteSectionData = noteChapterData.ListSectionData[sectionIndex];
        NoteData noteData = noteSectionData.ListNoteData[noteIndex];
        // Returns the stored list itself, so changes made by the caller alter the parsed data.
        return noteData.ListNoteString;
    }

    public float GetNoteRhythm(int musicDataIndex, int chapterIndex, int sectionIndex, int noteIndex)
    {
        MusicData musicData = _listMusicData[musicDataIndex];
        NoteChapterData noteChapterData = musicData.ListNoteChapterData[chapterIndex];
        NoteSectionData noteSectionData = noteChapterData.ListSectionData[sectionIndex];
        NoteData noteData = noteSectionData.ListNoteData[noteIndex];
        return noteData.GetRhythm();
    }
}
