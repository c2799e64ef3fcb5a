using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Base of the scene canvases: the UI buttons, the tool bench and the item bar. The bench and the
/// bar slide along x between their shown and hidden positions in _benchBarMoveTime seconds.
/// </summary>
public class BaseUICanvas : MonoBehaviour
{
    [Space]
    public GameObject[] _arrayUIBtn;

    [Space]
    public RectTransform _bench;
    public float _benchShowPosX = 0f;
    public float _benchHidePosX = -300f;
    public float _benchBarMoveTime = 0.3f;

    /// <summary>
    /// The item bar; it shows one item container (holding a SidebarItemSetting) at a time.
    /// </summary>
    [Space]
    public RectTransform _sidebar;
    public float _sidebarShowPosX = 0f;
    public float _sidebarHidePosX = -300f;

    private RectTransform _currentItemContainer;
    private List<RectTransform> _listInitedContainer = new List<RectTransform>();

    public void SetUIBtnShow(bool isShow)
    {
        if (null == _arrayUIBtn)
        {
            return;
        }

        for (int i = 0; i < _arrayUIBtn.Length; i++)
        {
            if (null != _arrayUIBtn[i])
            {
                _arrayUIBtn[i].SetActive(isShow);
            }
        }
    }

    public void SetShowBench(bool isShow)
    {
        SetShowBenchWithCallback(isShow, null);
    }

    /// <summary>
    /// Slides the bench in or out; the callback runs once it has arrived.
    /// </summary>
    public void SetShowBenchWithCallback(bool isShow, CallbackType.CallbackV callback)
    {
        TriggerSetShowBench(isShow);

        if (null == _bench)
        {
            if (null != callback)
            {
                callback();
            }
            return;
        }

        if (isShow)
        {
            _bench.gameObject.SetActive(true);
        }

        _bench.DOAnchorPosX(isShow ? _benchShowPosX : _benchHidePosX, _benchBarMoveTime).SetEase(Ease.OutQuad).OnComplete(() =>
        {
            if (null != callback)
            {
                callback();
            }
        });
    }

    /// <summary>
    /// Called each time the bench is told to show or hide.
    /// </summary>
    protected virtual void TriggerSetShowBench(bool isShow)
    {
    }

    /// <summary>
    /// Opens the item bar on the given container (its items are made the first time), or closes it;
    /// HideSidebarCallbackAction runs once it is closed.
    /// </summary>
    protected void SetShowBar(bool isShow, RectTransform itemContainer)
    {
        if (isShow)
        {
            if (null != _currentItemContainer && _currentItemContainer != itemContainer)
            {
                _currentItemContainer.gameObject.SetActive(false);
            }
            _currentItemContainer = itemContainer;

            if (null != itemContainer)
            {
                itemContainer.gameObject.SetActive(true);
                if (!_listInitedContainer.Contains(itemContainer))
                {
                    _listInitedContainer.Add(itemContainer);
                    SidebarItemSetting setting = itemContainer.GetComponent<SidebarItemSetting>();
                    if (null != setting)
                    {
                        setting.InitItem();
                    }
                }
            }

            if (null != _sidebar)
            {
                _sidebar.gameObject.SetActive(true);
                _sidebar.DOAnchorPosX(_sidebarShowPosX, _benchBarMoveTime).SetEase(Ease.OutQuad);
            }
            return;
        }

        if (_currentItemContainer == itemContainer)
        {
            _currentItemContainer = null;
        }

        if (null == _sidebar)
        {
            CloseBarDone(itemContainer);
            return;
        }

        _sidebar.DOAnchorPosX(_sidebarHidePosX, _benchBarMoveTime).SetEase(Ease.OutQuad).OnComplete(() =>
        {
            CloseBarDone(itemContainer);
        });
    }

    private void CloseBarDone(RectTransform itemContainer)
    {
        if (null != itemContainer)
        {
            itemContainer.gameObject.SetActive(false);
        }
        HideSidebarCallbackAction();
    }

    /// <summary>
    /// The item bar's close button.
    /// </summary>
    public void OnClickCloseBar()
    {
        if (null == _currentItemContainer)
        {
            return;
        }
        SetShowBar(false, _currentItemContainer);
    }

    /// <summary>
    /// Called once the item bar has closed.
    /// </summary>
    protected virtual void HideSidebarCallbackAction()
    {
    }
}
