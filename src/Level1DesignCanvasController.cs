/*
 * Runs the lip design panel. The player colours the lip with a scribble tool and painter, swaps in
 * a single pattern sprite, and adds any number of decoration sprites under a mask.
 * _isSelectedColorTool records whether the colour tool is on, so leaving the colour bar or closing
 * the panel toggles the tool off only when needed. On close, the lip moves onto the target,
 * shrinks, switches its renderers to the Default sorting layer, and the mission is marked done.
 */
using UnityEngine;
using DG.Tweening;
using System;


public class Level1DesignCanvasController : BaseDesignPanel
{
    public string _formatImgPattern;
    public string _formatImgDecoration;

    public Transform _mask;

    public GameObject _patternItemPrefab;
    public GameObject _decorationItemPrefab;

    public RectTransform _itemContainerColor;
    public RectTransform _itemContainerPattern;
    public RectTransform _itemContainerDecoration;

    public RenderTexturePainter _colorPainter;

    public Transform _target;

    public Transform _lip;

    public Color[] _arrayColor;

    public ScribbleTool _colorTool;
    private bool _isSelectedColorTool = false;


    public Particle2DSystem _changeParticle;




    public override void Init()
    {
        // The tool is clicked on before the flag is set, so the flag starts out matching the
        // tool's state.
        this._colorTool.TriggerClickTool();
        this._isSelectedColorTool = true;


        this.ShowColorBar();

    }

    public void ShowColorBar()
    {
        // This sets only the flag; it does not toggle the tool itself.
        this._isSelectedColorTool = true;

        SetShowBar(true, _itemContainerColor);
    }

    public void ShowPatternBar()
    {
        // The tool has to be toggled off before the flag is cleared, because StopColorTool reads
        // the flag.
        this.StopColorTool();
        this._isSelectedColorTool = false;

        SetShowBar(true, _itemContainerPattern);
    }

    public void ShowDecorationBar()
    {
        this.StopColorTool();
        this._isSelectedColorTool = false;

        SetShowBar(true, _itemContainerDecoration);
    }

    public void ChangeColor(int index)
    {
        // The index is 1-based: with 5 colours, index 3 picks _arrayColor[2], and 0 or 6 are
        // ignored.
        if (index < 1 || index > this._arrayColor.Length)
        {
            return;
        }

        index -= 1;

        this._colorPainter.PenColor = this._arrayColor[index];

    }

    public void ChangePattern(int index)
    {
        // The index is put into the pattern format string to build the sprite path.
        string spriteUrl = string.Format(this._formatImgPattern, index);
        ResManager.Instance.LoadAsset(new ResManager.Asset(spriteUrl, ResManager.AssetType.Sprite), (ResManager.Asset obj) =>
        {
            obj.cached = true;
            string patternItemName = "DesignPattern";
            Transform oldPattern = this._mask.gameObject.transform.Find(patternItemName);
            if (null != oldPattern)
            {
                // Only one pattern exists at a time. The old one is found by name and destroyed
                // immediately, so the next Find will not return it.
                DestroyImmediate(oldPattern.gameObject, true);
            }

            GameObject patternItem = Instantiate(this._patternItemPrefab);
            patternItem.name = patternItemName;


            Transform patternTf = patternItem.transform;
            // The prefab's local position and scale are saved before reparenting and restored
            // afterwards. By default SetParent keeps the world transform, which would change them.
            Vector3 pos = patternTf.localPosition;
            Vector3 scale = patternTf.localScale;

            patternTf.SetParent(this._mask);

            patternItem.GetComponent<SpriteRenderer>().sprite = obj.sprite;

            patternTf.localPosition = pos;
            patternTf.localScale = scale;

            this.PlayChangeEffect();
        });
    }

    private void PlayChangeEffect()
    {
        if (null == this._changeParticle)
        {
            return;
        }
        this._changeParticle.Play();
    }


    public void AddDecoration(int index)
    {

        string spriteUrl = string.Format(this._formatImgDecoration, index);
        ResManager.Instance.LoadAsset(new ResManager.Asset(spriteUrl, ResManager.AssetType.Sprite), (ResManager.Asset obj) =>
        {
            obj.cached = true;

            GameObject decorationItem = Instantiate(this._decorationItemPrefab);

            Transform decorationTf = decorationItem.transform;
            Vector3 scale = decorationTf.localScale;

            decorationTf.SetParent(this._mask);

            decorationItem.GetComponent<SpriteRenderer>().sprite = obj.sprite;

            // Decorations land at random: x in [−0.7, 0.9] and y in [−0.4, 0.4] in the mask's
            // local space. Each call adds one more decoration and none are removed.
            decorationTf.localPosition = new Vector3(UnityEngine.Random.Range(-0.8F, 0.8F) + 0.1F, UnityEngine.Random.Range(-0.4F, 0.4F), 0);
            decorationTf.localScale = scale;

        });

    }


    private void StopColorTool()
    {
        // TriggerClickTool toggles the tool, so it is called only when the flag says the tool is
        // on; otherwise it would switch an inactive tool on.
        if (this._isSelectedColorTool)
        {
            this._colorTool.TriggerClickTool();
        }
    }

    protected override void ActionPreClose()
    {
        this.StopColorTool();
    }

    protected override void ActionInClose()
    {
        // Any earlier "Layer" child of the target is removed before the new lip is attached.
        if(this._target.Find("Layer"))
        {
             DestroyImmediate(this._target.Find("Layer").gameObject);
        }
       

        // The lip moves under the target, centred at its origin and scaled to 0.24.
        this._lip.SetParent(this._target);
        this._lip.localPosition = new Vector3(0, 0, 0);
        this._lip.localScale = new Vector3(0.24F, 0.24F, 1.0F);
        if (_lip.Find("Default").GetComponent<SpriteRenderer>())
        {
            this._lip.Find("Default").GetComponent<SpriteRenderer>().sortingLayerName = "Default";

        }

        // The painters on the Default, Base and Cover children, and every renderer under ItemMask,
        // are moved to the Default sorting layer.
        this._lip.Find("Default").GetComponent<RenderTexturePainter>().SortingLayerName = "Default";
        this._lip.Find("Base").GetComponent<RenderTexturePainter>().SortingLayerName = "Default";
        this._lip.Find("Cover").GetComponent<RenderTexturePainter>().SortingLayerName = "Default";
        Transform itemMask = this._lip.Find("ItemMask");
        for (int i = 0, length = itemMask.childCount; i < length; i++)
        {
            SpriteRenderer itemRenderer = itemMask.GetChild(i).GetComponent<SpriteRenderer>();
            itemRenderer.sortingLayerName = "Default";
        }

        // This sets the inherited done flag once the lip has been handed over to the target.
        this._isMissionDone = true;
    }

}
