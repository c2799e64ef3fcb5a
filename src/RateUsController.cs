/*
 * Shows a rate-us popup once its preload handlers report back, and runs its close and rate
 * buttons. Awake hides the popup, gives the canvas the main camera and asks each handler to
 * preload. A shared counter calls PreLoadComplete after the last callback, or at once when no
 * handlers are set. That call scales the popup in and then pulses the rate button. Both click
 * handlers pass a two-second throttle, play a click sound and run Close, which scales the popup
 * out, clears each handler's cached resources and destroys the object.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

// @summary 评分控制器

public class RateUsController : MonoBehaviour
{
    public GameObject _popup;
    public RectTransform _btnRate;

    public SceneResPreloadHandler[] _listPreloadRes;

    /// <summary>
    /// Counts preload callbacks received so far; the popup opens only when it equals _loadTotal.
    /// </summary>
    private int _loadIndex = 0;
    private int _loadTotal = 0;
    private float _clickTimeGap = 2f;
    /// <summary>
    /// A value of -1 means no click yet, so the first click always passes the throttle.
    /// </summary>
    private float _lastClickTime = -1f;

    void Awake()
    {
        _popup.SetActive(false);

        gameObject.GetComponent<Canvas>().worldCamera = Camera.main;

        StartPreload();
    }

    void Start()
    {
    }

    void StartPreload()
    {
        if (_listPreloadRes != null && _listPreloadRes.Length > 0)
        {
            _loadTotal = _listPreloadRes.Length;
            foreach (var handler in _listPreloadRes)
            {
                // Each callback is counted whatever isLoaded holds, so a failed load still counts
                // toward opening the popup.
                handler.DoPreloadRes((bool isLoaded) =>
                {
                    _loadIndex++;
                    if (_loadIndex == _loadTotal)
                        PreLoadComplete();
                });
            }
        }
        else
            PreLoadComplete();
    }

    void PreLoadComplete()
    {
        _popup.SetActive(true);

        AudioManager.Instance.PlaySoundEffect(ResPath.SFX_POPUP_OPEN);

        var sequence = DOTween.Sequence();
        sequence.Append(
            _popup.transform.DOScale(new Vector3(0, 0, 1), 0.5f).From().SetEase(Ease.OutBack)
        );

        sequence.AppendCallback(() =>
        {
            // SetRelative adds 0.1 to each axis of the current scale, and -1 Yoyo loops swing back
            // and forth forever. This starts only after the popup has finished growing.
            _btnRate.DOScale(0.1f, 0.6f).SetRelative().SetLoops(-1, LoopType.Yoyo);
        });
    }

    void Update()
    {

    }


    bool CheckIsCanClick()
    {
        // Example: a click at 5.0s passes; one at 6.5s is refused (gap 1.5 < 2) and leaves the
        // stored time unchanged, so a click at 7.1s passes.
        if (_lastClickTime > 0 && (Time.time - _lastClickTime) < _clickTimeGap)
            return false;

        _lastClickTime = Time.time;

        return true;
    }

    void PlaySoundClick()
    {
        AudioManager.Instance.PlaySoundEffect(ResPath.SFX_BOTTOM_CLICK);
    }

    void Close()
    {
        AudioManager.Instance.PlaySoundEffect(ResPath.SFX_POPUP_CLOSE);

        var sequence = DOTween.Sequence();
        sequence.Append(
            _popup.transform.DOScale(new Vector3(0, 0, 1), 0.5f).SetEase(Ease.InBack)
        );

        sequence.OnComplete(() =>
        {
            foreach (var handler in _listPreloadRes)
            {
                handler.RemoveCachedRes();
            }

            GameObject.Destroy(gameObject);
        });
    }

    #region click event

    public void OnClickClose()
    {
        if (!CheckIsCanClick())
            return;

        PlaySoundClick();

        Close();
    }

    public void OnClickRate()
    {
        if (!CheckIsCanClick())
            return;

        PlaySoundClick();

        Close();

        // Close only starts the tween, so this call runs immediately, before the popup has
        // finished closing.
        PluginManager.Instance.RateUs();
    }

    #endregion
}
