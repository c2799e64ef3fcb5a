/*
 * Loads numbered images from streaming assets, sets each one as the replacement texture on the
 * sibling ScribbleTool, and reports whether painting is complete. Every load goes through
 * UpdateToolTextureByUrl, which disposes of the previously held asset and records the loaded
 * index. The int and string overloads build the path from _formatImage. The _canUpdateAndShow flag
 * gates switching: handlers close it before they load, and DelayUpdateUniquePaintTexture reopens
 * it and moves on to the next index, wrapping after _totalTextureCount.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using CallbackType;
using DG.Tweening;

/// <summary>
/// 贴图合成工具基类
/// </summary>
[RequireComponent(typeof(ScribbleTool))]
public class BaseTexturePaintTool : MonoBehaviour
{
    public enum PainterNameType
    {
        MAIN_PAINTER = 0,
        TEMP_PAINTER = 1
    }

    /// <summary>
    /// Asset behind the texture now on the tool; it stays marked cached until a different asset
    /// replaces it, and is then disposed of.
    /// </summary>
    private ResManager.Asset _lastAsset;

    [SerializeField]
    protected UnityEvent _onTriggerChange = new UnityEvent();
    public UnityEvent OnTriggerChange { get { return _onTriggerChange; } }

    [SerializeField]
    protected UnityEvent _onPaintComplete = new UnityEvent();
    public UnityEvent OnPaintComplete { get { return _onPaintComplete; } }

    [SerializeField]
    protected UnityEvent _onPaintNotComplete = new UnityEvent();
    public UnityEvent OnPaintNotComplete { get { return _onPaintNotComplete; } }

    [SerializeField]
    protected UnityEvent _onPaintCompleteDelay = new UnityEvent();
    public UnityEvent OnPaintCompleteDelay { get { return _onPaintCompleteDelay; } }

    public ScribbleTool Tool { get { return transform.GetComponent<ScribbleTool>(); } }
    
    public string _formatImage = "{0}.png";

    /// <summary>
    /// 1-based index of the last numbered texture that loaded successfully; a key-based load sets
    /// it to 0, so the next advance loads 1.
    /// </summary>
    private int _currentIndex = 1;
    public int _totalTextureCount = 1;
    public Transform _changeEffectParent;

    /// <summary>
    /// Gate for texture switching: the handlers that start a load close it, and only
    /// DelayUpdateUniquePaintTexture reopens it.
    /// </summary>
    private bool _canUpdateAndShow = true;

    private bool _isPaintComplete = false;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void PaintComplete()
    {
        _isPaintComplete = true;
    }

    /// <summary>
    /// Fires the not-complete event until PaintComplete has been called; after that it fires the
    /// complete event at once and the delayed one two seconds later.
    /// </summary>
    public void CheckPaintComplete()
    {
        if (!_isPaintComplete)
        {
            OnPaintNotComplete.Invoke();
        }
        else {
            OnPaintComplete.Invoke();
            StartCoroutine(DelayCompleteCallback());
        }
    }

    private IEnumerator DelayCompleteCallback() {
        yield return new WaitForSeconds(2.0f);
        OnPaintCompleteDelay.Invoke();
    }

    /// <summary>
    /// Reopens the switching gate after the delay, then loads the texture after the current one.
    /// With _totalTextureCount 3 and _currentIndex 3, index 4 exceeds the count and wraps to 1.
    /// </summary>
    public IEnumerator DelayUpdateUniquePaintTexture(float delay = 0f, CallbackI callback = null)
    {
        yield return new WaitForSeconds(delay);
        _canUpdateAndShow = true;

        int index = _currentIndex + 1;
        if (index > _totalTextureCount)
        {
            index = 1;
        }

        UpdateToolTexture(index, callback);
    }

    public void UpdateUniquePaintTexture(CallbackI callback = null)
    {
        StartCoroutine(DelayUpdateUniquePaintTexture(0f, callback));
    }

    private void UpdateTextureAndShow(int index, float delay = 0f)
    {
        if (!_canUpdateAndShow)
        {
            return;
        }
        _canUpdateAndShow = false;
        UpdateToolTexture(index, (loadedIndex) =>
        {
            Tool.ResetPainter();
        });
    }

    /// <summary>
    /// Ignored while a switch is in progress. Once the chosen image loads, the painter is reset and
    /// a zero-delay advance runs, which reopens the gate and loads the following index; with the
    /// default format and three textures, clicking 2 loads 2.png and then 3.png.
    /// </summary>
    public void OnClickSidebarItem(int index)
    {
        if (!_canUpdateAndShow)
        {
            return;
        }

        OnTriggerChange.Invoke();

        _canUpdateAndShow = false;

        StartCoroutine(PlayChangeEffect());

        UpdateToolTexture(index, (loadedIndex) =>
        {
            Tool.ResetPainter();
            StartCoroutine(DelayUpdateUniquePaintTexture());
        });     
    }
   
    /// <summary>
    /// Runs alongside the texture load. SetParent keeps the world transform by default, so the
    /// prefab's local scale is reapplied after parenting; the instance is destroyed three seconds
    /// after it starts playing.
    /// </summary>
    public IEnumerator PlayChangeEffect()
    {
        if (null != _changeEffectParent)
        {
            ResourceRequest request = Resources.LoadAsync<Particle2DSystem>("Particle/selection_sparkle");
            yield return request;
            if (request.isDone)
            {
                Particle2DSystem particle = Object.Instantiate<Particle2DSystem>(request.asset as Particle2DSystem);
                if (particle)
                {
                    Vector3 scale = particle.transform.localScale;
                    particle.transform.SetParent(_changeEffectParent);
                    particle.transform.localPosition = Vector3.zero;
                    particle.transform.localScale = scale;
                    yield return new WaitForSeconds(0.1f);
                    particle.Play();
                    yield return new WaitForSeconds(3f);
                    Object.DestroyImmediate(particle.gameObject, true);
                }
            }
        }
    }
    //无限绘制 更新纹理        
    public void OnPaintPercentage(float percentage)
    {
        // Reloads the current image and clears the painter, leaving the gate closed until
        // OnToolDragEnd schedules the advance.
        if (!_canUpdateAndShow)
        {
            return;
        }
        _canUpdateAndShow = false;
        UpdateToolTexture(_currentIndex, (loadedIndex) =>
        {
            Tool.ResetPainter();    
        });

    }

    //无限绘制 更新纹理
    public void OnToolDragEnd()
    {
        // Acts only while the gate is closed; 0.1 s later the next texture loads and the gate
        // reopens.
        if (_canUpdateAndShow)
        {
            return;
        }
        StartCoroutine(DelayUpdateUniquePaintTexture(0.1f));
    }

    public void UpdateToolTextureByUrl(string url, int index, CallbackI callback = null)
    {
        // The callback runs whether or not a texture came back, but the tool texture, the held
        // asset and _currentIndex change only when one did.
        ResManager.Instance.LoadAsset(new ResManager.Asset(url, ResManager.AssetType.Texture2D, ResManager.AssetPath.StreamingAssets, false), (obj) =>
        {
            if (null != obj.texture)
            {
                Tool.SetReplaceTexture(obj.texture);

                // Skips disposal when the loader returns the asset object that is already held, so
                // the texture just applied is not disposed of.
                if (_lastAsset != null && _lastAsset != obj)
                {
                    _lastAsset.cached = false;
                    ResManager.Instance.DisposeAsset(_lastAsset);
                }
                obj.cached = true;
                _lastAsset = obj;
                _currentIndex = index;
            }
            if (null != callback)
            {
                callback(index);
            }
        });
    }

    public void UpdateToolTexture(string key, CallbackI callback = null)
    {
        // With the default format, key "bg" gives "bg.png"; index 0 is recorded.
        string url = string.Format(_formatImage, key);
        UpdateToolTextureByUrl(url, 0, callback);
    }

    public void UpdateToolTexture(int index, CallbackI callback = null)
    {
        string url = string.Format(_formatImage, index);
        UpdateToolTextureByUrl(url, index, callback);
    }
}
