using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Paints pen-texture stamps or vector strokes at screen points onto its RenderTexture, or erases
/// them (IsEraser). Nothing is rendered here: Stamps keeps every painted and erased point in order,
/// which is what the canvas would show.
/// </summary>
public class RenderTexturePainter : MonoBehaviour {
  public struct Stamp {
    public Vector3 position;
    public float scale;
    public bool isEraser;
    // A vector stroke point (joined to the one before in its stroke) or a pen-texture stamp.
    public bool isVector;
    public Color color;
    // Strokes are counted up by EndDraw.
    public int stroke;
  }

  public Texture _penTexture;
  public float _brushScale = 1.0f;
  public bool _isUseVectorGraphic;
  // Shows the whole source texture, as if every part of it had been revealed.
  public bool _isShowSource;

  [SerializeField]
  private Color _penColor = Color.white;
  [SerializeField]
  private string _sortingLayerName = "Default";

  // Inited painters, to find the one whose CanvasMat ClickDraw is handed.
  static List<RenderTexturePainter> _initedPainters = new List<RenderTexturePainter> ();
  List<Stamp> _stamps = new List<Stamp> ();
  int _stroke;

  public List<Stamp> Stamps { get { return _stamps; } }
  public bool IsInited { get; private set; }
  public bool IsEraser { get; set; }
  public float CanvasAlpha { get; set; } = 1.0f;
  public Material CanvasMat { get; private set; }
  public RenderTexture RenderTexture { get; private set; }
  // Revealed where the painter erases in the Replace modes.
  public Texture2D SourceTexture { get; set; }

  public Color PenColor {
    get { return _penColor; }
    set { _penColor = value; }
  }

  public string SortingLayerName {
    get { return _sortingLayerName; }
    set {
      _sortingLayerName = value;
      Renderer canvasRenderer = GetComponent<Renderer> ();
      if (null != canvasRenderer) {
        canvasRenderer.sortingLayerName = value;
      }
    }
  }

  public void Init () {
    if (IsInited)
      return;
    RenderTexture = new RenderTexture (Screen.width, Screen.height, 0);
    CanvasMat = new Material (Shader.Find ("Sprites/Default"));
    CanvasAlpha = 1.0f;
    IsInited = true;
    _initedPainters.Add (this);
  }

  /// <summary>
  /// Paints (or erases) at a screen point, joined to the stroke so far; isSingleStamp stamps the
  /// pen once there and ends the stroke.
  /// </summary>
  public void Drawing (Vector3 screenPos, Camera camera = null, bool isSingleStamp = false) {
    if (!IsInited)
      return;
    AddStamp (screenPos, _brushScale, _isUseVectorGraphic && !isSingleStamp);
    if (isSingleStamp) {
      EndDraw ();
    }
  }

  public void EndDraw () {
    _stroke++;
  }

  /// <summary>
  /// With the CanvasMat of another painter, copies that painter's canvas onto this one (the temp
  /// painter merged into the main one). Without, stamps the pen once at the point.
  /// </summary>
  public void ClickDraw (Vector3 screenPos, Camera camera, RenderTexture target, float brushScale, Material mat = null) {
    if (!IsInited)
      return;
    RenderTexturePainter source = _initedPainters.Find (p => null != p && null != mat && p.CanvasMat == mat);
    if (null != source && source != this) {
      _stamps.AddRange (source._stamps);
    } else {
      AddStamp (screenPos, brushScale, false);
    }
    EndDraw ();
  }

  // Starts the painter over: blank canvas, source hidden, fully shown.
  public void ResetPainter () {
    ResetCanvas ();
    CanvasAlpha = 1.0f;
  }

  public void ResetCanvas () {
    _stamps.Clear ();
    _isShowSource = false;
  }

  public void ClearCanvas () {
    _stamps.Clear ();
  }

  public void Dispose () {
    _stamps.Clear ();
    RenderTexture = null;
    CanvasMat = null;
    IsInited = false;
    _initedPainters.Remove (this);
  }

  void OnDestroy () {
    _initedPainters.Remove (this);
  }

  void AddStamp (Vector3 screenPos, float scale, bool isVector) {
    _stamps.Add (new Stamp { position = screenPos, scale = scale, isEraser = IsEraser, isVector = isVector, color = _penColor, stroke = _stroke });
  }
}
