/*
 * Times how long a comb stays on a hair collider tagged MessyHair. Once that time passes a set
 * limit, it removes the collider and steps through timed hair sprite layers, raising OnTriggerDone
 * on the way. While combing goes on it also spawns falling hair pieces, at most one per 0.8 s.
 * Calling OnHairAreaOutTrigger resets the timer, so the required time must be reached in one
 * stretch of contact.
 */
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;

public class ToolComb : MonoBehaviour
{

    private bool _hasTriggerDone;

    /// <summary>
    /// Seconds of contact needed before the hair counts as combed.
    /// </summary>
    public float _targetTriggerTime;
    [SerializeField]
    protected UnityEvent _onTriggerDone = new UnityEvent();
    public UnityEvent OnTriggerDone
    {
        get { return _onTriggerDone; }
    }

    /// <summary>
    /// -1 means no contact is being timed; otherwise it holds the Time.time of the first trigger
    /// since the last reset.
    /// </summary>
    private float _triggerTime = -1f;
    private bool _isHairCombDone;

    //髮色變化，1、2、3
    public SpriteRenderer[] _arrayHairFront;
    public SpriteRenderer[] _arrayHairBack;

    public bool IsHairCombDone
    {
        get { return _isHairCombDone; }
        set { _isHairCombDone = value; }
    }

    private float _hairAreaWidth;
    // Use this for initialization
    void Start()
    {
        _isHairCombDone = false;
        _hasTriggerDone = false;
        _canFallMessy = true;
    }

    // Update is called once per frame
    void Update()
    {

    }

    //[index] 1,2,3
    private void ChangeHair(int index)
    {
        // Valid indexes run from 1 to Length - 1; each call shows layer index and fades out layer
        // index - 1, and any other index returns without effect.
        if (index < 1 || index >= _arrayHairFront.Length)
        {
            return;
        }

        SpriteRenderer beforeFront = _arrayHairFront[index - 1];
        SpriteRenderer beforeBack = _arrayHairBack[index - 1];


        SpriteRenderer afterFront = _arrayHairFront[index];
        SpriteRenderer afterBack = _arrayHairBack[index];

        Sequence changeColorSeq = DOTween.Sequence();
        changeColorSeq.AppendCallback(() =>
        {
            AudioManager.Instance.PlaySoundEffect(ResPath.SFX_SHINY, 1);
            afterFront.enabled = true;
            afterBack.enabled = true;

            // The new layer is enabled and fades from 0.8 alpha to its own alpha while the old one
            // stays visible; 0.3 s later the old layer fades out over 0.3 s.
            afterFront.DOFade(0.8f, 0.6f).From();
            afterBack.DOFade(0.8f, 0.6f).From();
        });
        changeColorSeq.AppendInterval(0.3f);
        changeColorSeq.AppendCallback(() =>
        {
            beforeFront.DOFade(0f, 0.3f);
            beforeBack.DOFade(0f, 0.3f);


        });
    }

    //Hair Function
    private void MessyToClean()
    {
        // Layers 1, 2, 3 and 4 are stepped at 0, 1.2, 2.4 and 3.6 s; OnTriggerDone fires together
        // with step 3, before the last step.
        float waitTime = 1.2f;
        _isHairCombDone = true;
        Sequence levelDoneColorSeq = DOTween.Sequence();
        levelDoneColorSeq.AppendCallback(() => { ChangeHair(1); });
        levelDoneColorSeq.AppendInterval(waitTime);
        levelDoneColorSeq.AppendCallback(() => { ChangeHair(2); });
        levelDoneColorSeq.AppendInterval(waitTime);
        levelDoneColorSeq.AppendCallback(() =>
        {
            ChangeHair(3);
            OnTriggerDone.Invoke();
        });
        levelDoneColorSeq.AppendInterval(waitTime);
        levelDoneColorSeq.AppendCallback(() => { ChangeHair(4); });
    }

    

    public void OnHairAreaTrigger(CollisionTriggerTool tool)
    {
        if (tool.CurrentCollider == null)
        {
            return;
        }

        if (!tool.CurrentCollider.gameObject.activeSelf)
        {
            return;
        }

        GameObject hairArea = tool.CurrentCollider.gameObject;
        if (hairArea.tag != "MessyHair")
        {
            return;
        }

        // The first trigger only starts the timer and stores the collider width used to place
        // falling hair.
        if (_triggerTime == -1)
        {
            _triggerTime = Time.time;
            _hairAreaWidth = hairArea.GetComponent<BoxCollider2D>().size.x;
        }
        else
        {
            ShowHairFall(hairArea.transform);
            // Each later trigger shows falling hair. Once contact exceeds _targetTriggerTime, the
            // collider is destroyed and the clean-up runs once; for example, a trigger 2.1 s after
            // the first with a target of 2 qualifies.
            if (!_isHairCombDone
                && !_hasTriggerDone
                && (Time.time - _triggerTime) > _targetTriggerTime)
            {
                DestroyImmediate(hairArea.GetComponent<BoxCollider2D>(), true);
                _hasTriggerDone = true;
                MessyToClean();
            }
        }
    }

    /// <summary>
    /// Throttle for falling pieces: cleared on each spawn and set again 0.8 s later.
    /// </summary>
    bool _canFallMessy = true;
    void ShowHairFall(Transform hair)
    {
        if (!_canFallMessy)
            return;
        _canFallMessy = false;

        Transform messy = Instantiate(Resources.Load<Transform>("Level1/MessyHairFall"));

        float halfWidth = _hairAreaWidth/ 2f;

        messy.SetParent(hair);
        // x is random in [-halfWidth/2, halfWidth/2); a 4-unit-wide collider gives halfWidth 2 and
        // x between -1 and 1.
        messy.localPosition = new Vector3(Random.Range(0, halfWidth) - halfWidth / 2f, 0,0);

        float scaleVal;
        scaleVal = Random.Range(0.4f, 1f);
        messy.localScale = new Vector3(scaleVal, scaleVal, 1);

        // Over 3 s each piece drops 5 units, fades to 0.1 alpha and turns 82 degrees, then is
        // destroyed.
        float delay = 3;
        Sequence seq = DOTween.Sequence();
        seq.Append(messy.DOLocalMoveY(-5f, delay));
        seq.Join(messy.GetComponent<SpriteRenderer>().DOFade(0.1f, delay).SetEase(Ease.OutSine));
        seq.Join(messy.DOLocalRotate(new Vector3(0,0,82f),delay));
        seq.AppendCallback(() => { DestroyImmediate(messy.gameObject, true); });

        Sequence seqDelay = DOTween.Sequence();
        seqDelay.AppendInterval(0.8f);
        seqDelay.AppendCallback(() => { _canFallMessy = true; });
    }


    public void OnHairAreaOutTrigger()
    {
        // Contact time restarts from zero on the next trigger, and the done flag can be set again.
        _triggerTime = -1f;
        _hasTriggerDone = false;
    }
}
