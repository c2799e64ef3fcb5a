/*
 * Runs the level map scene. Init records the map layer's starting position and scale, prepares the
 * spots, hides the entry hotspots and restores a saved zoom. Once loading is gone, StartGame shows
 * the UI, zooms back out and animates the spots in. Choosing an entry through GotoScene chains
 * three steps: the role walks to the spot, the camera zooms in on it, and ChangeScene loads the
 * level or opens the shop. GameManager.FromLevelPos holds the zoom point between visits; a zero
 * value means no zoom.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class SceneMapManager : GameSceneManager {
	
	private delegate void AnimCallback();
	
	[Space]
	public MapCanvasController _canvasController;
	public MapViewController _viewController;
	
	public enum MAP_ENTRY_TYPE {
		/// <summary>
		/// LEVEL_1 to LEVEL_8 are 0 to 7 and are cast straight to spot indices. SHOP (20) and NONE
		/// (100) lie past the eight spots, so RoleWalkToSpot calls back at once with no walk.
		/// </summary>
		LEVEL_1 = 0,
		LEVEL_2,
		LEVEL_3,
		LEVEL_4,
		LEVEL_5,
		LEVEL_6,
		LEVEL_7,
		LEVEL_8,
		SHOP = 20,
		NONE = 100
	}
	
	[Space]
	public MapBtnArea[] _listEntry;
	
	public GameObject _mapLayer;
	
	private Vector3 _mapLayerPos;
	private float _mapLayerScale;

	public SpriteRenderer _background;
	
	public RectTransform _btnShop;
	public RectTransform _btnMoreGame;
	
	public LockItemHandler _lockItemHandler;
	
	protected override void Init() {
		_canvasController.SetUIBtnShow(false);
		
		// The starting position and scale saved here are the "zoomed out" reference used by
		// FocusBack and by the zoom toggle in FocusToEntry.
		_mapLayerPos = _mapLayer.transform.localPosition;
		_mapLayerScale = _mapLayer.transform.localScale.x;
		
		// All Entry show after loading finish
		_viewController.Init();
		
		// Hide all hotspot
		HideTriggerArea();
		
		CheckHideShop();
		
		// Restore scene focus
		if (GameManager.Instance.FromLevelPos != Vector2.zero) {
			// Without animation, the map reopens zoomed on the entry the player left from;
			// StartGame then eases it back out.
			FocusToEntry(GameManager.Instance.FromLevelPos, ()=>{}, false);
		}
	}
	protected override void OnLoadingRemoved() {
		bool showInterstitial = false;
		EnterModule(GameManager.ScreenName("map"), showInterstitial);
		
		GameManager.Instance.ShowAdBannerRect(_canvasController.GetComponent<Canvas>());
		
		StartCoroutine(StartGame());
	}
	
	public IEnumerator StartGame() {
		
		// Waiting to the end of the frame lets Init's instant zoom apply before FocusBack starts.
		yield return new WaitForEndOfFrame();
		
		// Show UI
		_canvasController.SetUIBtnShow(true);

		//Restore map scene focus
		if (GameManager.Instance.FromLevelPos != Vector2.zero) {
			// FocusBack stores the layer position in FromLevelPos, and the line below then clears
			// it to zero.
			FocusBack();
		}
		
		_viewController.ShowAllSpot(()=>{
		});
		
		// To clear focus position state
		GameManager.Instance.FromLevelPos = Vector2.zero;
	}
	
	private void HideTriggerArea() {
		int level = GameManager.Instance.UnlockLevelIndex;
		
		for (int i = 0; i < _listEntry.Length; i++) {
			MapBtnArea trigger = _listEntry[i];

			// Hide
			float alpha = 0f;
			Color colorMask = trigger.GetComponent<Image>().color;
			trigger.GetComponent<Image>().color = new Color(colorMask.r, colorMask.g, colorMask.b, alpha);
		}
	}
	
	/// <summary>
	/// Shows the block view for the whole walk, zoom and scene change, so no second entry can start
	/// on top of this one.
	/// </summary>
	public void GotoScene(MAP_ENTRY_TYPE entryType, Vector2 toPos, AudioClip vo) { 
		ShowBlockView();
		
		PlayVo(vo);
		
		RoleWalkToEntry(entryType, ()=>{
			FocusToEntry(new Vector2(toPos.x, toPos.y), ()=>{
				StartCoroutine(ChangeScene(entryType));
			});
		});
	}
	
	IEnumerator ChangeScene(MAP_ENTRY_TYPE entryType) {
		
		// The one-second pause lets the player see the zoomed view before the loading prefab
		// replaces the scene.
		yield return new WaitForSeconds(1f);
		GameManager.IsFromMap = true;
		if (entryType == MAP_ENTRY_TYPE.LEVEL_1) {
			Loading loading = Instantiate(Resources.Load<Loading>("LoadingCustom"));
			loading._nextSceneName = "SceneLevel1";
		} else if (entryType == MAP_ENTRY_TYPE.LEVEL_2) {
			Loading loading = Instantiate(Resources.Load<Loading>("LoadingCustom"));
			loading._nextSceneName = "SceneLevel2";
		} else if (entryType == MAP_ENTRY_TYPE.LEVEL_3) {
			Loading loading = Instantiate(Resources.Load<Loading>("LoadingCustom"));
			loading._nextSceneName = "SceneLevel3";
		} else if (entryType == MAP_ENTRY_TYPE.LEVEL_4) {
			Loading loading = Instantiate(Resources.Load<Loading>("LoadingCustom"));
			loading._nextSceneName = "SceneLevel4";
		} else if (entryType == MAP_ENTRY_TYPE.LEVEL_5) {
			Loading loading = Instantiate(Resources.Load<Loading>("LoadingCustom"));
			loading._nextSceneName = "SceneLevel5";
		} else if (entryType == MAP_ENTRY_TYPE.LEVEL_6) {
			Loading loading = Instantiate(Resources.Load<Loading>("LoadingCustom"));
			loading._nextSceneName = "SceneLevel6";
		} else if (entryType == MAP_ENTRY_TYPE.LEVEL_7) {
			Loading loading = Instantiate(Resources.Load<Loading>("LoadingCustom"));
			loading._nextSceneName = "SceneLevel7";
		} else if (entryType == MAP_ENTRY_TYPE.LEVEL_8) {
			Loading loading = Instantiate(Resources.Load<Loading>("LoadingCustom"));
			loading._nextSceneName = "SceneLevel8";
		} else if (entryType == MAP_ENTRY_TYPE.SHOP) {
			// The shop leaves the map in place, so the block view is lifted and the camera zooms
			// back out instead of loading a scene.
			ShowShop();
			HideBlockView();
			
			// Restore focus position
			FocusBack();

			// Clear focus state
			GameManager.Instance.FromLevelPos = Vector2.zero;
		} else {
			HideBlockView();
			
			// Restore focus position
			FocusBack();
			
			// Clear focus state
			GameManager.Instance.FromLevelPos = Vector2.zero;
		}
	}
	
	private void PlayVo(AudioClip vo) {
		if (null != vo) {
			AudioManager.Instance.PlaySoundEffect(vo, 1f, 0f);
		}
	}
	
	private void FocusBack() {
		ShowBlockView();
		FocusToEntry(new Vector2(_mapLayerPos.x, _mapLayerPos.y), ()=>{
			
			HideBlockView();
		});
		
	}

	private void RoleWalkToEntry(MAP_ENTRY_TYPE entryType, CallbackType.CallbackV callback) {
		_viewController.RoleWalkToSpot((int)entryType, callback);
	}
	
	private void FocusToEntry(Vector2 toPos, AnimCallback callback, bool useAnim = true) {
		// Save level position for back next time
		GameManager.Instance.FromLevelPos = toPos;
		
		float itemTime = 1f;
		float scale;
		// Zoom toggles: at the saved starting scale it zooms to 1.5, and at any other scale it
		// returns to 1.
		if (_mapLayer.transform.localScale.x == _mapLayerScale) {
			scale = 1.5f;
		} else {
			scale = 1f;
		}
		
		// The layer moves opposite to the target, scaled, so the target point ends up at the
		// center.
		float newX = - toPos.x * scale;
		float newY = - toPos.y * scale;

		// Show no boundary background side
		if (scale > 1f) {
			float remain = scale - 1f;
			Vector2 bgSize = new Vector2(768 , 1024);
			// Clamping keeps the 768x1024 background (100 pixels per unit) covering the view. At
			// scale 1.5, remain is 0.5, so limitX = 7.68/2*0.5 = 1.92 and limitY = 2.56. For a
			// target (3, 1), newX = -4.5 is clamped to -1.92, and newY = -1.5 is kept.
			float limitX = bgSize.x / 100f / 2 * remain;
			float limitY = bgSize.y / 100f / 2 * remain;
			if (newX > limitX) {
				newX = limitX;
			}
			if (newX < -limitX) {
				newX = -limitX;
			}
			if (newY > limitY) {
				newY = limitY;
			}
			if (newY < -limitY) {
				newY = -limitY;
			}
		}
		
		Sequence mySequence = DOTween.Sequence();
		
		if (useAnim) {
			// Move to new position
			mySequence.PrependInterval(0.1f);
			// After a 0.1 s delay, move and scale run together over one second.
			mySequence.Append(_mapLayer.transform.DOLocalMove(new Vector3(newX, newY, _mapLayerPos.z), itemTime).SetEase(Ease.Linear));
			mySequence.Join(_mapLayer.transform.DOScale(new Vector3(scale, scale, 1f), itemTime).SetEase(Ease.Linear));
		} else {
			mySequence.AppendCallback(()=>{
				// Even the instant jump goes through the sequence, so it applies on DOTween's next
				// update and not right away.
				_mapLayer.transform.localPosition = new Vector3(newX, newY, _mapLayerPos.z);
				_mapLayer.transform.localScale = new Vector3(scale, scale, 1f);
			});
		}
		
		mySequence.AppendCallback(()=>{
			callback();
		});
		
		
	}
	
	private void CheckHideShop() {
		// With no-ads bought or every item unlocked, the shop and more-game buttons slide down and
		// the banner area is dropped; the shop button is removed only when everything is unlocked.
		if (UnlockManager.Instance.IsNoAdsUnlocked() || _lockItemHandler.IsAllUnlock()) {
			_btnShop.DOAnchorPosY(-105f, 0.5f).SetEase(Ease.Linear);
			_btnMoreGame.DOLocalMoveY(-111f, 0.5f).SetEase(Ease.Linear);
			GameManager.Instance.RemoveAdBannerRect(_canvasController.GetComponent<Canvas>());
		}
		
		if (_lockItemHandler.IsAllUnlock()) {
			_btnShop.gameObject.SetActive(false);
		}
	}
	
	public override void ShowShop() {
		AudioManager.Instance.PlaySoundEffect(ResPath.SFX_BOTTOM_CLICK, 1f, 0f);
		
		ShowBaseShop((UnlockManager.IAP_TYPE iapType)=>{
			// Call back
			_lockItemHandler.IapUnlock(iapType, (GameObject[] arrayLockItem)=>{
				// After each purchase the unlock state is rechecked, so the buttons can move as
				// soon as it changes.
				CheckHideShop();
			});
		}, null);
	}
}
