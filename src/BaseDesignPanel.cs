using UnityEngine;

/// <summary>
/// Base of the popup design panels. Init runs when the panel opens. Close (also the close button's
/// handler) lets the panel tidy up (ActionPreClose, then ActionInClose), reports _isMissionDone
/// through CloseCallback and destroys the panel. The item bar comes from BaseUICanvas.SetShowBar.
/// </summary>
public class BaseDesignPanel : BaseUICanvas
{
    public CallbackType.CallbackB CloseCallback;

    protected bool _isMissionDone = false;
    private bool _isClosed = false;

    public virtual void Start()
    {
        Init();
    }

    public virtual void Init()
    {
    }

    /// <summary>
    /// First step of closing, e.g. switching a selected tool off.
    /// </summary>
    protected virtual void ActionPreClose()
    {
    }

    /// <summary>
    /// Second step of closing: moves the result out of the panel and sets _isMissionDone.
    /// </summary>
    protected virtual void ActionInClose()
    {
    }

    public void Close()
    {
        // A panel closes once, even if its button and its own completion both ask.
        if (_isClosed)
        {
            return;
        }
        _isClosed = true;

        ActionPreClose();
        ActionInClose();
        if (null != CloseCallback)
        {
            CloseCallback(_isMissionDone);
        }
        Destroy(gameObject);
    }
}
