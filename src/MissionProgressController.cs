/*
 * Tracks mission progress on a fill bar. MissionDone records each finished object by name only
 * once, raises the count and tweens the fill. When the tween ends, it plays the done effect,
 * raises the milestone event if the count matches a milestone, and raises the all-done event 2 s
 * later. CheckShowDoneMark adds an animated mark to objects whose names were recorded. Objects are
 * identified only by GameObject name, so two objects with the same name count as one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Xml.Serialization;

public class MissionProgressController : MonoBehaviour
{
    public Image _progress;
    public int _totalMissionCount;
    public int _currentMissionDone;

    public int[] _arrayMilestone;

    public ParticleSystem _missionDoneParticle;
    public AudioClip _missionDoneEffect;

    [SerializeField]
    protected UnityEvent _onAllDone = new UnityEvent();

    [SerializeField]
    protected CallbackType.UnityEventI _onMilestone = new CallbackType.UnityEventI();

  
    /// <summary>
    /// Holds the names of completed objects, so repeat MissionDone calls for the same name are
    /// ignored.
    /// </summary>
    private List<string> _listDoneObj = new List<string>();
    private bool _hasShowDoneMark = false;
    /// <summary>
    /// Objects in this list complete without the particle and sound effect.
    /// </summary>
    public List<GameObject> _listNotAutoPlayDoneEffect = new List<GameObject>();
    public UnityEvent OnAllDone
    {
        get { return this._onAllDone; }
    }

    public CallbackType.UnityEventI OnMilestone
    {
        get { return this._onMilestone; }
    }
    // Use this for initialization
    void Start ()
    {
       

    }
	
	// Update is called once per frame
	void Update ()
    {
		
	}

   

    public void PlayMissionDoneEffect()
    {
        this._missionDoneParticle.Play();
        AudioManager.Instance.PlaySoundEffect(this._missionDoneEffect, 1.0F, 0.0F);
    }


    public void MissionDone(GameObject markObject)
    {
        // When the total is 0 or below, nothing is recorded, which also avoids dividing by zero
        // below.
        if (this._totalMissionCount < 1)
        {
            return;
        }
        // record
        string markObjName = markObject.name;
        if (this._listDoneObj.Contains(markObjName))
        {
            return;
        }
        this._listDoneObj.Add(markObjName);

        // Completes any running fill tween first, at the count it was started for, so rapid
        // completions each get their effect and milestone; the last call's target wins.
        this._progress.DOKill(true);
        this._currentMissionDone++;
       

        // set progress
        float targetFillAmount = (_currentMissionDone * 1.0F) / _totalMissionCount;
        // The fill is a ratio from 0 to 1: with 3 of 4 missions done, the target is 0.75.
        if (targetFillAmount < 0.0F)
        {
            return;
        }

        // The effect, the milestone check and the completion check all wait for this 0.5 s fill
        // tween to finish.
        this._progress.DOFillAmount(targetFillAmount, 0.5F).OnComplete(() =>
        {
            // effect
            if (!this._listNotAutoPlayDoneEffect.Contains(markObject))
            {
                this.PlayMissionDoneEffect();
            }
           

            // milestone reached
            if (null != this._arrayMilestone && this._arrayMilestone.Length > 0)
            {
                for (int i = 0; i < this._arrayMilestone.Length; i++)
                {
                    // Only an exact match fires the event. With milestones {2, 5}, it fires with 2
                    // and later with 5, and break stops a duplicated entry from firing twice.
                    if (this._currentMissionDone == this._arrayMilestone[i])
                    {
                        this._onMilestone.Invoke(this._currentMissionDone);
                        break;
                    }
                }
            }

            // finish
            if (this._currentMissionDone == this._totalMissionCount)
            {
                // All-done fires only when the count equals the total exactly.
                this.StartCoroutine(this.DelayTriggerDone());
            }
        });

    }

    public void CheckShowDoneMark(GameObject markObject)
    {
        string assetName = "MissionDoneMark";

        string markObjName = markObject.name;
        // A mark is added only for recorded names, and only once per object, detected by an
        // existing child named MissionDoneMark.
        if (!this._listDoneObj.Contains(markObjName) || null != markObject.GetComponent<RectTransform>().Find(assetName))
        {
            return;
        }
        _hasShowDoneMark = true;

        RectTransform doneMark = Instantiate<RectTransform>(Resources.Load<RectTransform>(assetName));
        doneMark.gameObject.name = assetName;

        // The prefab's anchored position and scale are saved. After parenting, localPosition is
        // reset and the anchored position restored, and the scale starts at zero for the pop-in.
        Vector2 anchoredPosition = doneMark.anchoredPosition;
        Vector3 scale = doneMark.localScale;

        doneMark.SetParent(markObject.GetComponent<RectTransform>());
        doneMark.localPosition = Vector3.zero;
        doneMark.anchoredPosition = anchoredPosition;
        doneMark.localScale = Vector3.zero;

        // Effect
        AudioManager.Instance.PlaySoundEffect(ResPath.SFX_SHINY, 1.0F, 0.0F);

        // Anim
        Sequence scaleSeq = DOTween.Sequence();
        // The pop is relative to the prefab's scale: for scale 1, it goes 2.1, then (1.3, 0.9),
        // (0.9, 1.3), (1.2, 1.0), (1.0, 1.1) and back to 1, with each step taking 0.2 s, 1.2 s in
        // all.
        scaleSeq.Append(doneMark.DOScale(new Vector3(scale.x + 1.1F, scale.y + 1.1F, 1.0F), 0.2F));
        scaleSeq.Append(doneMark.DOScale(new Vector3(scale.x + 0.3F, scale.y - 0.1F, 1.0F), 0.2F));
        scaleSeq.Append(doneMark.DOScale(new Vector3(scale.x - 0.1F, scale.y + 0.3F, 1.0F), 0.2F));
        scaleSeq.Append(doneMark.DOScale(new Vector3(scale.x + 0.2F, scale.y + 0.0F, 1.0F), 0.2F));
        scaleSeq.Append(doneMark.DOScale(new Vector3(scale.x + 0.0F, scale.y + 0.1F, 1.0F), 0.2F));
        scaleSeq.Append(doneMark.DOScale(new Vector3(scale.x + 0.0F, scale.y + 0.0F, 1.0F), 0.2F));

    }

    private IEnumerator DelayTriggerDone()
    {
        // Waits 2 s after the final fill before raising OnAllDone.
        yield return new WaitForSeconds(2.0F);
        this.OnAllDone.Invoke();
    }
}
