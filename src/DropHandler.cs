/*
 * Handles a note button that accepts one press per round. On press it gives feedback according to
 * DropType, plays its queued sounds once and calls an optional callback. On release it marks
 * itself passed. MarkDropInfo saves the RectTransform layout and the Image colour so that
 * ResetDropInfo can restore them and clear the click, sound and passed flags for the next round.
 * PlaySound can also be called from outside with a clip dictionary, and whichever call comes first
 * plays, because _hasPlaySound gates every call.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using CallbackType;

public class DropHandler : MonoBehaviour, IPointerUpHandler, IPointerDownHandler 
{
    /// <summary>
    /// Selects the press feedback in OnPointerDown: NORMAL gets a fixed tint, MISS becomes fully
    /// opaque, and any other value (LONG) enables _touchImage.
    /// </summary>
    public enum DropType
    {
        NORMAL = 0,
        LONG,
        MISS,
    }
    
    public Image _touchImage;
    public DropType _dropType;
    /// <summary>
    /// When true, a non-NORMAL, non-MISS drop does not enable _touchImage on press.
    /// </summary>
    public bool _isUseTouchFadeEffect;

    /// <summary>
    /// Set by the first accepted OnPointerDown and cleared only by ResetDropInfo, so repeated
    /// presses in one round are ignored.
    /// </summary>
    private bool _hasClicked;
    private bool _hasPlaySound;
    private CallbackV _pointerDownCallback;

    /// <summary>
    /// ResetDropInfo does not clear this list, so each AddAudioClipPath call adds one more sound to
    /// every later play.
    /// </summary>
    private List<string> _audioClipPath = new List<string>();

    private bool _isTouching;
    private bool _isPassed;

    public bool IsPassed 
    { 
        set
        {
            _isPassed = value;
        }

        get
        {
            return _isPassed;
        }
    }

    void Update()
    {
    }

    /// <summary>
    /// These defaults are what ResetDropInfo writes back if MarkDropInfo was never called.
    /// </summary>
    private Vector2 _markAnchorPosition = Vector2.zero;
    private Vector2 _markSizeDelta = Vector2.zero;
    private Color _markColor = Color.black;
    /// <summary>
    /// 標記Drop資訊
    /// </summary>
    public void MarkDropInfo()
    {
        _markAnchorPosition = GetComponent<RectTransform>().anchoredPosition;
        _markSizeDelta = GetComponent<RectTransform>().sizeDelta;
        _markColor = GetComponent<Image>().color;
    }

    /// <summary>
    /// 事件結束後，要重置一些資訊
    /// </summary>
    public void ResetDropInfo()
    {
        // Writes back the values captured by MarkDropInfo, then clears the flags so the next press
        // and the next sound are accepted again.
        GetComponent<RectTransform>().anchoredPosition = _markAnchorPosition;
        GetComponent<RectTransform>().sizeDelta = _markSizeDelta;
        GetComponent<Image>().color = _markColor;

        _hasClicked = false;
        _hasPlaySound = false;
        IsPassed = false;
    }

    /// <summary>
    /// 設置PointerDown回調事件
    /// </summary>
    public void SetPointerDownCallback(CallbackV callback = null)
    {
        _pointerDownCallback = callback;
    }

    /// <summary>
    /// 增加要撥放的音效
    /// </summary>
    public void AddAudioClipPath(string path)
    {
        _audioClipPath.Add(path);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (_hasClicked)
            return;
        _hasClicked = true;

        _isTouching = true;
        if (_dropType == DropType.NORMAL)
        {
            // Fixed tint whose channels are given as 0–255 values; alpha 207/255 is about 0.81.
            GetComponent<Image>().color = new Color(1.0f * 38.0f / 255.0f, 1.0f * 73.0f / 255.0f, 1.0f * 156.0f / 255.0f, 1.0f * 207.0f / 255.0f);
        }
        else if (_dropType == DropType.MISS)
        {
            // Keeps the current RGB and raises only alpha to 1.
            var color = GetComponent<Image>().color;
            GetComponent<Image>().color = new Color(color.r, color.g, color.b, 1.0f);
        }
        else
        {
            if (null != _touchImage && false == _isUseTouchFadeEffect)
            {
                _touchImage.enabled = true;
            }
        }

        // With a null dictionary every queued path is played through the string overload; nothing
        // plays if PlaySound already ran this round.
        PlaySound(null);

        if (null != _pointerDownCallback)
        {
            _pointerDownCallback();
        }
    }

    /// <summary>
    /// For each queued path, a clip found in the dictionary is played directly, otherwise the path
    /// string is passed on; e.g. path "x" missing from the dictionary plays via
    /// PlaySoundEffect("x").
    /// </summary>
    public void PlaySound(Dictionary<string,AudioClip> dicNoteEffect = null)
    {
        if (_hasPlaySound == true)
        {
            return;
        }
        _hasPlaySound = true;

        for (int i = 0; i < _audioClipPath.Count; ++i)
        {
            string path = _audioClipPath[i];
            if(null != dicNoteEffect && dicNoteEffect.ContainsKey(path))
            {
                AudioClip audioClip = dicNoteEffect[path];
                AudioManager.Instance.PlaySoundEffect(audioClip);
            }
            else
            {
                AudioManager.Instance.PlaySoundEffect(path);
            }
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // Runs on every release, whether or not the press was accepted by OnPointerDown.
        _isTouching = false;

        IsPassed = true;
    }

    /// <summary>
    /// True once any PlaySound call has run since the last reset.
    /// </summary>
    public bool HasPlayed()
    {
        return _hasPlaySound;
    }
}
