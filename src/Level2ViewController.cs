/*
 * Zooms and pans one view by tweening it toward preset marker transforms, one per activity, whose
 * local position and scale serve as the targets.
 */
using UnityEngine;
using DG.Tweening;

public class Level2ViewController : MonoBehaviour
{
    public Transform _sizeDefault;
    public Transform _sizeDuster;
    public Transform _sizeClean;
    public Transform _sizePaint;
    public Transform _sizeCupboard;
    public Transform _sizeCoffee;

    public Transform _view;

    /// <summary>
    /// Duration in seconds of both the move and the scale tween.
    /// </summary>
    private float _changeTime = 0.7f;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    private void ChangeToSize(Transform sizeTF)
    {
        // Starts move and scale together, copying the preset's local values into the view's local
        // position and scale.
        _view.DOLocalMove(sizeTF.localPosition, _changeTime);
        _view.DOScale(sizeTF.localScale, _changeTime);
    }

    public void ChangeToDefault()
    {
        ChangeToSize(_sizeDefault);
    }

    public void ChangeToDuster()
    {
        ChangeToSize(_sizeDuster);
    }

    public void ChangeToClean()
    {
        ChangeToSize(_sizeClean);
    }

    public void ChangeToPaint()
    {
        ChangeToSize(_sizePaint);
    }

    public void ChangeToCupboard()
    {
        ChangeToSize(_sizeCupboard);
    }

    public void ChangeToCoffee()
    {
        ChangeToSize(_sizeCoffee);
    }
}
