/*
 * Shows a looping pointing-finger hint over a UI target and hides it again.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


public class TipFingerController : MonoBehaviour
{
    public GameObject _tipFinger;
    public GameObject _finger;
    // Use this for initialization
    void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}

    public void ShowTipInUGUI(RectTransform target)
    {
        _finger.GetComponent<Image>().enabled = true;

        RectTransform fingerRect = _tipFinger.GetComponent<RectTransform>();
        // Any running hint tween is killed first, so showing the hint on a new target does not
        // stack loops.
        fingerRect.DOKill();

        fingerRect.anchoredPosition = target.anchoredPosition;
        // The finger moves between the target's anchored position and a point 50 right and 50
        // down, yoyoing every 0.5 s without end.
        fingerRect.DOAnchorPos(target.anchoredPosition + new Vector2(50.0F, -50.0F), 0.5F).SetLoops(-1, LoopType.Yoyo);
    }

    public void HideTipInUGUI()
    {
        // Hiding disables the image and stops the tween, which leaves the finger wherever it
        // stopped.
        _finger.GetComponent<Image>().enabled = false;

        _tipFinger.GetComponent<RectTransform>().DOKill();
    }
}
