/*
 * Runs the level 2 scene. After the loading screen is removed, a locked level shows the lock and a
 * mini shop. Otherwise StartGame plays the story from _startStep through nested story callbacks,
 * ending at the tool bench. OnAllMissionDone hides the bench, plays the ending and spawns the
 * reward canvas. Purchase and video unlocks come back through the lock item handler, and _hasStart
 * keeps a second unlock from starting the game again.
 */
using System.Collections;
using UnityEngine;

public class SceneLevel2Manager : GameSceneManager {
	/// <summary>
	/// Sets where StartGame begins; each later value skips the story parts before it.
	/// </summary>
	public enum START_STEP {
		ON_STREET,
		IN_HOUSE,
		CLEAN,
		ENDING
	}

	[Space]
	public Level2CanvasController _canvasController;
	public Level2ViewController _viewController;
	public Level2StoryController _storyController;
	public START_STEP _startStep = START_STEP.ON_STREET;
	public GameObject _prefabRewardCanvas;
	[Space]
	public LockItemHandler _lockItemHandler;
	public RectTransform _btnShop;
	public RectTransform _btnMoreGame;

	/// <summary>
	/// Set as soon as StartGame begins; the unlock callbacks check it before starting the game.
	/// </summary>
	private bool _hasStart = false;

	protected override void Init () {
		CheckHideShop ();
		_canvasController.SetUIBtnShow (false);
	}

	protected override void OnLoadingRemoved () {
		EnterModule (GameManager.ScreenName ("noncore_level2"), false);
		GameManager.Instance.ShowAdBannerRect (_canvasController.GetComponent<Canvas> ());
		// When the level is locked, the lock overlay stays up until a purchase or a video unlock
		// starts the game.
		if (!UnlockManager.Instance.IsLevelSceneUnlockedByVideo ("SceneLevel2")) {
			_lockItemHandler.SetLevelLockActive(true);
			UnlockLevel ();
		} else {
			StartCoroutine (StartGame ());
		}
	}

	public IEnumerator StartGame () {
		_hasStart = true;
		// Only the branch matching _startStep runs, since nothing here changes it; each yield just
		// pauses one frame.
		yield return new WaitForEndOfFrame ();
		if (START_STEP.ON_STREET == _startStep) {
			// Street, then house, then the buttons and tool bench, each started in the previous
			// step's completion callback.
			_storyController.PlayOnStreet (delegate {
				_storyController.PlayInHouse (delegate {
					_canvasController.SetUIBtnShow (true);
					_canvasController.ShowToolBench ();
				});
			});
			yield return 0;
		}
		if (START_STEP.IN_HOUSE == _startStep) {
			_storyController.PlayInHouse (delegate {
				_canvasController.SetUIBtnShow (true);
				_canvasController.ShowToolBench ();
			});
			yield return 0;
		}
		if (START_STEP.CLEAN == _startStep) {
			_storyController.gameObject.SetActive (false);
			_canvasController.SetUIBtnShow (true);
			_canvasController.ShowToolBench ();
			yield return 0;
		}
		if (START_STEP.ENDING == _startStep) {
			_storyController.PlayEnding (delegate {
				ShowReward ();
			});
			yield return 0;
		}
	}

	public void OnAllMissionDone () {
		GameManager.Instance.PassLevelIndex = 2;
		GameManager.Instance.CurrentLevelIndex = 3;
		_canvasController.SetUIBtnShow (false);
		// The story object is re-enabled only after the bench hides, since a CLEAN start
		// deactivates it.
		_canvasController.SetShowBenchWithCallback (false, delegate {
			_storyController.gameObject.SetActive (true);
			_storyController.PlayEnding (delegate {
				ShowReward ();
			});
		});
	}

	public void ShowReward () {
		GameObject t_rewardObj = Instantiate (_prefabRewardCanvas);
		RewardCanvasController t_rewardCanvasController = t_rewardObj.GetComponent<RewardCanvasController> ();
	}

	private void CheckHideShop () {
		if (_lockItemHandler.IsAllUnlock()) {
			_btnShop.gameObject.SetActive (false);
		}
	}

	public override void ShowShop () {
		AudioManager.Instance.PlaySoundEffect(ResPath.SFX_BOTTOM_CLICK);
		ShowBaseShop (delegate (UnlockManager.IAP_TYPE iapType) {
			_lockItemHandler.IapUnlock (iapType, delegate (GameObject[] arrayLockItem) {
				CheckHideShop ();
			});
		}, null);
	}

	/// <summary>
	/// For level or full-version purchases, element 0 is the scene lock, which is hidden before the
	/// game starts unless it has already started; each later element gets its drag lock cleared and
	/// dragging enabled.
	/// </summary>
	private void UnlockActions (UnlockManager.IAP_TYPE iapType, GameObject[] arrayLockItem) {
		CheckHideShop ();
		if (null == arrayLockItem) {
			return;
		}
		if (iapType == UnlockManager.IAP_TYPE.LEVELS || (iapType == UnlockManager.IAP_TYPE.FULL_VERSION)) {
			for (int i = 0 ; i < arrayLockItem.Length ; i ++) {
				GameObject sLockItem = arrayLockItem [i];
				if (0 == i) {
					if (!_hasStart) {
						sLockItem.SetActive (false);
						StartCoroutine (StartGame ());
					}
				} else {
					UGUIDrag t_uguiDrag = sLockItem.GetComponent<UGUIDrag> ();
					if (null != t_uguiDrag) {
						t_uguiDrag.SetItemLock (null);
						t_uguiDrag.IsCanDrag = true;
					}
				}
			}
		}
	}

	public void UnlockLevel () {
		ShowMiniShop (ShopController.MINI_SHOP_TYPE.LEVELS, "SceneLevel2", delegate (UnlockManager.IAP_TYPE iapType) {
			_lockItemHandler.IapUnlock (iapType, delegate (GameObject[] arrayLockItem) {
				UnlockActions (iapType, arrayLockItem);
			});
		}, delegate(bool isUnlocked) {
			if (!isUnlocked) {
				return;
			}
			// A video unlock hands back only the scene lock, which hides before the game starts.
			_lockItemHandler.VideoUnlockScene (delegate (GameObject lockItem) {
				if (!_hasStart) {
					lockItem.SetActive (false);
					StartCoroutine (StartGame ());
				}
			});
		}, delegate () {
			CloseLockSceneView ();
		});
	}
}
