using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// A button that takes no click while the component is disabled (the reward boxes are disabled
/// during their shuffle).
/// </summary>
public class BaseButton : MonoBehaviour, IPointerClickHandler
{
    [SerializeField]
    protected UnityEvent _onClick = new UnityEvent();
    public UnityEvent OnClick
    {
        get { return _onClick; }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (!enabled)
        {
            return;
        }

        _onClick.Invoke();
    }
}
