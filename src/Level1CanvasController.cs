/*
 * Runs the level-1 dressing screen. It shows either the cloth bench or the makeup bench and slides
 * its tools in. It swaps the bench for a tool's item bar, and it opens the lip design panel over
 * the view canvas. Bench and bar state such as _bench, _benchBarMoveTime, SetShowBench and
 * SetShowBar is inherited from BaseUICanvas. Every time the bench is shown or hidden, the mission
 * controller is asked to put done marks on finished makeup tools.
 */
using UnityEngine;
using DG.Tweening;


public class Level1CanvasController : BaseUICanvas
{
    /// <summary>
    /// This is the duration of each tool's slide-in, and half of it is used as each tool tween's
    /// start delay.
    /// </summary>
    private float _benchBarItemMoveTime = 0.4F;

    public RectTransform _viewCanvas;
    public MissionProgressController _missionController;

    public RectTransform[] _arrayClothTool;
    public RectTransform[] _arrayMakeupTool;

    public ToolEyebrow _toolEyebrow;
    public ToolEyeshadow _toolEyeshadow;
    public ToolBlusher _toolBlusher;

    public RectTransform _itemContainerEyebrow;
    public RectTransform _itemContainerEyeshadow;
    public RectTransform _itemContainerBlusher;

    public GameObject _clothTool;
    public GameObject _makeupTool;

    // Use this for initialization
    void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}

    public void Init()
    {
        _clothTool.SetActive(false);
        _makeupTool.SetActive(false);
    }

    private void InitTool()
    {
        // Passing null clears each paint tool's unique paint texture. This runs only after the
        // makeup tools finish entering.
        this._toolEyebrow.UpdateUniquePaintTexture(null);
        this._toolEyeshadow.UpdateUniquePaintTexture(null);
        this._toolBlusher.UpdateUniquePaintTexture(null);
    }


    public void ShowClothBench()
    {
        _clothTool.SetActive(true);

        // Sets the bench background to 200 high to fit the cloth tools before the bench is shown;
        // the makeup bench uses 770.
        RectTransform background = _bench.Find("Background").GetComponent<RectTransform>();
        Vector2 size = background.sizeDelta;
        size.y = 200;
        background.sizeDelta = size;

        SetShowBench(true);

        float startX = -185.0F;
        Sequence seq = DOTween.Sequence();
        // Join lines every tool tween up with the start of the last added item, so all tools slide
        // together in parallel rather than one after another, each with the same delay (0.2 s for
        // the default 0.4 s move time).
        seq.AppendInterval(this._benchBarMoveTime - 0.1f);

        float intervalDelay = this._benchBarItemMoveTime /2;
        for (int i = 0; i < this._arrayClothTool.Length; i++)
        {
            RectTransform toolItem = this._arrayClothTool[i];
            toolItem.gameObject.SetActive(true);
            // This plays the enter sound at once for each tool, on top of the OnStart sound when
            // its tween begins, so each cloth tool triggers the sound twice.
            AudioManager.Instance.PlaySoundEffect(ResPath.SFX_TOOL_ENTER, 1.0F, 0);
            // From() slides each tool in from anchored X −185 to its laid-out X.
            seq.Join(toolItem.DOAnchorPosX(startX, this._benchBarItemMoveTime).From().SetEase(Ease.OutBack).SetDelay(intervalDelay).OnStart(
                ()=>{
                    AudioManager.Instance.PlaySoundEffect(ResPath.SFX_TOOL_ENTER, 1.0F, 0);
                }));
        }
    }

    public void ShowMakeupBench()
    {
        _makeupTool.SetActive(true);

        RectTransform background = _bench.Find("Background").GetComponent<RectTransform>();
        Vector2 size = background.sizeDelta;
        size.y = 770;
        background.sizeDelta = size;

        SetShowBench(true);

        float startX = -185.0F;
        Sequence seq = DOTween.Sequence();
        seq.AppendInterval(this._benchBarMoveTime - 0.1f);
        float intervalDelay = this._benchBarItemMoveTime /2;
        for (int i = 0; i < this._arrayMakeupTool.Length; i++)
        {
            RectTransform toolItem = this._arrayMakeupTool[i];
            toolItem.gameObject.SetActive(true);
            seq.Join(toolItem.DOAnchorPosX(startX, this._benchBarItemMoveTime).From().SetEase(Ease.OutBack).SetDelay(intervalDelay).OnStart(
                () =>
                {
                    AudioManager.Instance.PlaySoundEffect(ResPath.SFX_TOOL_ENTER, 1.0F, 0);
                }));

        }

        // This callback is appended after the joined tools, so the paint textures are cleared only
        // when the sequence reaches its end.
        seq.AppendCallback(() =>
        {
            this.InitTool();

        });
    }



    protected override void TriggerSetShowBench(bool isShow)
    {
        base.TriggerSetShowBench(isShow);

        // Every makeup tool whose name the mission controller has recorded as done gets a done
        // mark. CheckShowDoneMark skips tools that already carry one, so repeated bench toggles
        // add nothing.
        for (int i = 0; i < this._arrayMakeupTool.Length; i++)
        {
            RectTransform toolItem = this._arrayMakeupTool[i];

            this._missionController.CheckShowDoneMark(toolItem.gameObject);
        }
    }

    protected override void HideSidebarCallbackAction()
    {
        // Hiding the side item bar brings the bench back.
        SetShowBench(true);
    }





    public void ShowEyebrowBar()
    {
        // This shows the bench, then hides it, and opens the eyebrow item bar only after the hide
        // finishes. The eyeshadow and blusher methods use the same nested-callback chain with
        // their own containers.
        SetShowBenchWithCallback(true, () =>
        { SetShowBenchWithCallback(false, () => { SetShowBar(true, _itemContainerEyebrow); }); });
    }

    public void ShowEyeshadowBar()
    {
        SetShowBenchWithCallback(true, () => { SetShowBenchWithCallback(false, () => { SetShowBar(true, _itemContainerEyeshadow); }); });
    }

    public void ShowBlusherBar()
    {
        SetShowBenchWithCallback(true, () => { SetShowBenchWithCallback(false, () => { SetShowBar(true, _itemContainerBlusher); }); });
    }


    public void ShowDesignLip()
    {
        // Loads the lip design panel and points its _target at the view canvas, where the finished
        // lip is reparented when the panel closes.
        Level1DesignCanvasController designCanvasController = Instantiate<Level1DesignCanvasController>(Resources.Load<Level1DesignCanvasController>("Level1/Design/LipDesignCanvas"));
        designCanvasController._target = this._viewCanvas;
    }


	
}
