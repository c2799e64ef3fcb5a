/*
 * Runs a wall-painting panel with three bars: brush color, one replaceable pattern, and any number
 * of decorations. Patterns and decorations load as sprites from streaming assets, with an index
 * formatted into a path pattern, and each is built under the mask in the load callback. A flag
 * tracks whether the scribble tool is selected, so switching bars or closing triggers it only
 * once. On close, the wall moves under the target and all painted layers go to the Default sorting
 * layer.
 */
using UnityEngine;
using UnityEngine.UI;

public class Level2PaintColorCanvasController : BaseDesignPanel
{
    public string _formatImgPattern;
    public string _formatImgDecoration;

    public Transform _base;

    public Transform _cover;
    public Transform _mask;

    public GameObject _patternItemPrefab;

    public GameObject _decorationItemPrefab;

    public RectTransform _itemContainerColor;

    public RectTransform _itemContainerPattern;
    public RectTransform _itemContainerDecoration;

    public RenderTexturePainter _colorPainter;

    public Color[] _arrayColor;

    public Transform _wall;

    public Transform _target;

    public Particle2DSystem _changeParticle;

    public ScribbleTool _colorTool;
    /// <summary>
    /// True while the scribble tool is selected; StopColorTool reads it to decide whether to
    /// trigger the tool.
    /// </summary>
    private bool _isSelectedColorTool;

    public override void Init()
    {
        _colorTool.TriggerClickTool();
        _isSelectedColorTool = true;
        ShowColorBar();
    }

    public void ShowColorBar()
    {
        _isSelectedColorTool = true;
        SetShowBar(true, _itemContainerColor);
    }

    public void ShowPatternBar()
    {
        // StopColorTool must run before the flag is cleared, because it triggers the tool only
        // while the flag is still true.
        StopColorTool();
        _isSelectedColorTool = false;
        SetShowBar(true, _itemContainerPattern);
    }

    public void ShowDecorationBar()
    {
        StopColorTool();
        _isSelectedColorTool = false;
        SetShowBar(true, _itemContainerDecoration);
    }

    public void ChangeColor(int index)
    {
        // Index is 1-based. With five colors, 1 maps to _arrayColor[0] and 5 to _arrayColor[4]; 0,
        // negatives and 6 are ignored and the pen keeps its color.
        if (index < 1 || index > _arrayColor.Length)
        {
            return;
        }

        index--;
        _colorPainter.PenColor = _arrayColor[index];
    }

    public void ChangePattern(int index)
    {
        string spriteUrl = string.Format(_formatImgPattern, index);
        ResManager.Instance.LoadAsset(new ResManager.Asset(spriteUrl, ResManager.AssetType.Sprite, ResManager.AssetPath.StreamingAssets), obj =>
        {
            obj.cached = true;

            string patternName = "DesignPattern";

            // Only one pattern is kept: any earlier child named DesignPattern is destroyed before
            // the new one is added.
            Transform oldPattern = _mask.transform.Find(patternName);
            if (null != oldPattern)
            {
                DestroyImmediate(oldPattern.gameObject, true);
            }

            GameObject patternItem = Instantiate(_patternItemPrefab);
            patternItem.name = patternName;
            Transform patternTF = patternItem.transform;
            // The prefab's local position and scale are read before reparenting and written back
            // after, since SetParent keeps the world pose and would otherwise change the local
            // values.
            Vector3 localPosition = patternTF.localPosition;
            Vector3 localScale = patternTF.localScale;
            patternTF.SetParent(_mask);
            patternItem.GetComponent<SpriteRenderer>().sprite = obj.sprite;

            patternTF.localPosition = localPosition;
            patternTF.localScale = localScale;

            PlayChangeEffect();
        }
        );
    }

    private void PlayChangeEffect()
    {
        if (null == _changeParticle)
        {
            return;
        }
        _changeParticle.Play();
    }

    public void AddDecoration(int index)
    {
        string spriteUrl = string.Format(_formatImgDecoration, index);
        ResManager.Instance.LoadAsset(new ResManager.Asset(spriteUrl, ResManager.AssetType.Sprite, ResManager.AssetPath.StreamingAssets), obj =>
        {
            obj.cached = true;

            GameObject decorationItem = Instantiate(_decorationItemPrefab);
            Transform decorationTF = decorationItem.transform;
            // Decorations grow by 0.4 on x and y over the prefab's scale, e.g. (1, 1, 1) becomes
            // (1.4, 1.4, 1).
            Vector3 localScale = decorationTF.localScale + new Vector3(0.4f, 0.4f, 0f);
            decorationTF.SetParent(_mask);
            decorationItem.GetComponent<SpriteRenderer>().sprite = obj.sprite;

            // Each decoration lands at a random spot with x in [-1.8, 1.8], y in [-0.4, 0.4] and z
            // 0. Earlier decorations are kept, so repeated calls accumulate.
            decorationTF.localPosition = new Vector3(Random.Range(-1.8f, 1.8f), Random.Range(-0.4f, 0.4f));
            decorationTF.localScale = localScale;
        }
        );
    }

    public void SaveWall()
    {
        // Moves the wall under the target, centered and shrunk to 0.75 on x and y.
        _wall.SetParent(_target);
        _wall.localPosition = new Vector3(0f, 0f);
        _wall.localScale = new Vector3(0.75f, 0.75f, 1f);
    }

    private void StopColorTool()
    {
        if (_isSelectedColorTool)
            _colorTool.TriggerClickTool();
    }

    protected override void ActionPreClose()
    {
        StopColorTool();
    }

    protected override void ActionInClose()
    {
        SaveWall();
        _base.GetComponent<RenderTexturePainter>().SortingLayerName = "Default";
        _cover.GetComponent<SpriteRenderer>().sortingLayerName = "Default";
        // Every child of the mask, pattern and decorations alike, must carry a SpriteRenderer, or
        // the loop fails on a null renderer.
        int childCount = _mask.childCount;
        for (int i = 0; i < childCount; i++)
        {
            var childRenderer = _mask.GetChild(i).GetComponent<SpriteRenderer>();
            childRenderer.sortingLayerName = "Default";
        }
        _isMissionDone = true;
    }

}
