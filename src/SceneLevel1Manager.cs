/*
 * Runs level one. At setup it hides the UI buttons, and also the shop button once all items are
 * unlocked. After the loading screen goes, it records the module entry, shows a banner ad and
 * starts StartGame, which picks the starting point from _startStep and chains the story, model and
 * canvas controllers through callbacks. OnAllMissionDone records progress, walks the model out and
 * plays the ending, which leads to the reward canvas. Shop and mini-shop purchases go through
 * LockItemHandler, whose callbacks re-check the shop button or unlock items.
 */
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLevel1Manager : GameSceneManager
{
	public enum START_STEP
	{
		COMIC,
		CHANGE_CLOTH,
		MAKEUP,
		ENDING
	}

	/// <summary>
	/// Defaults to starting at the cloth change, so the comic is skipped.
	/// </summary>
	public START_STEP _startStep = START_STEP.CHANGE_CLOTH;

	[Space]
	public Level1CanvasController _canvasController;

	public Level1ViewController _viewController;

	public Level1StoryController _storyController;

	public GameObject _prefabRewardCanvas;

	public MissionProgressController _missionController;

	[Space]
	public LockItemHandler _lockItemHandler;

	public RectTransform _btnShop;

	public RectTransform _btnMoreGame;

	[Space]
	public SpriteRenderer _eyebrow;

	public SpriteRenderer _eyeshadow;

	public SpriteRenderer _blusher;

	protected override void Init()
	{
		this.CheckHideShop();
		_canvasController.SetUIBtnShow(false);
		_canvasController.Init();
	}

	protected override void OnLoadingRemoved()
	{
		bool glanceEntry = false;
		EnterModule(GameManager.ScreenName("noncore_level1"), glanceEntry);
		GameManager.Instance.ShowAdBannerRect(this._canvasController.GetComponent<Canvas>());
		StartCoroutine(StartGame());
	}

	public IEnumerator StartGame()
	{
		yield return new WaitForEndOfFrame();
		// The branches are separate ifs, but _startStep holds one value, so only one of them
		// matches; each yield just ends the coroutine a frame later.
		if (_startStep == START_STEP.COMIC)
		{
			_storyController.PlayComic(delegate
			{
				_viewController.ModelWalkIn(1f, delegate
				{
					_canvasController.SetUIBtnShow(true);
					_canvasController.ShowClothBench();
				});
			});
			yield return 0;
		}
		if (_startStep == START_STEP.CHANGE_CLOTH)
		{
			_storyController.gameObject.SetActive(false);
			_viewController.ModelWalkIn(1f, delegate
			{
				_canvasController.SetUIBtnShow(true);
				_canvasController.ShowClothBench();
			});
			yield return 0;
		}
		if (_startStep == START_STEP.MAKEUP)
		{
			// Marks one mission as done, and the walk-in callback applies the work outfit and half
			// view directly, so makeup can start without the cloth drop.
			_missionController._currentMissionDone = 1;
			_storyController.gameObject.SetActive(false);
			_canvasController.SetUIBtnShow(true);
			_viewController.ModelWalkIn(0.1f, delegate
			{
				_canvasController.ShowMakeupBench();
				_viewController.ChangeWorkCloth();
				_viewController.ChangeModelHalf(true);
			});
			yield return 0;
		}
		if (_startStep == START_STEP.ENDING)
		{
			// The ending path leaves the story object active because PlayEnding deactivates it
			// when it finishes.
			_storyController.PlayEnding(delegate
			{
				ShowReward();
			});
			yield return 0;
		}
	}

	public void OnAllMissionDone()
	{
		// Records level 1 as passed and sets level 2 as current before the ending plays.
		GameManager.Instance.PassLevelIndex = 1;
		GameManager.Instance.CurrentLevelIndex = 2;
		_canvasController.SetUIBtnShow(false);
		_canvasController.SetShowBench(false);
		_viewController.ModelWalkOut(1.2f, delegate
		{
			// Reactivated here because both the comic and the non-comic start paths leave it
			// hidden.
			_storyController.gameObject.SetActive(true);
			_storyController.PlayEnding(delegate
			{
				ShowReward();
			});
		});
	}

	public void ShowReward()
	{
		UnityEngine.Object.Instantiate<GameObject>(_prefabRewardCanvas).GetComponent<RewardCanvasController>();
	}

	private void CheckHideShop()
	{
		if (this._lockItemHandler.IsAllUnlock())
		{
			this._btnShop.gameObject.SetActive(false);
		}
	}

	public override void ShowShop()
	{
		AudioManager.Instance.PlaySoundEffect(ResPath.SFX_BOTTOM_CLICK, 1f, 0f);
		// A purchase here only refreshes the shop button; unlocking the items is left to
		// LockItemHandler.
		base.ShowBaseShop(delegate(UnlockManager.IAP_TYPE iapType)
		{
			this._lockItemHandler.IapUnlock(iapType, delegate(GameObject[] arrayLockItem)
			{
				this.CheckHideShop();
			});
		}, null);
	}

	private void UnlockActions(UnlockManager.IAP_TYPE iapType, GameObject[] arrayLockItem)
	{
		this.CheckHideShop();
		if (arrayLockItem == null)
		{
			return;
		}
		// Only LEVELS and FULL_VERSION purchases unlock items; any other type stops after the shop
		// button check.
		if (iapType != UnlockManager.IAP_TYPE.LEVELS)
		{
			if (iapType != UnlockManager.IAP_TYPE.FULL_VERSION)
			{
				return;
			}
		}
		for (int i = 0; i < arrayLockItem.Length; i++)
		{
			GameObject gameObject = arrayLockItem[i];
			// Index 0 is left as it is; with three items, items 1 and 2 have their lock cleared
			// and become draggable.
			if (i != 0)
			{
				UGUIDrag component = gameObject.GetComponent<UGUIDrag>();
				if (null != component)
				{
					component.SetItemLock(null);
					component.IsCanDrag = true;
				}
			}
		}
	}

	public void UnlockLevel()
	{
		AudioManager.Instance.PlaySoundEffect(ResPath.SFX_BOTTOM_CLICK, 1f, 0f);
		base.ShowMiniShop(ShopController.MINI_SHOP_TYPE.LEVELS, "SceneLevel1", delegate(UnlockManager.IAP_TYPE iapType)
		{
			this._lockItemHandler.IapUnlock(iapType, delegate(GameObject[] arrayLockItem)
			{
				this.UnlockActions(iapType, arrayLockItem);
			});
		}, delegate(bool isUnlocked)
		{
			// A watched video unlocks the scene only when the result is true; the per-item
			// callback does nothing.
			if (!isUnlocked)
			{
				return;
			}
			this._lockItemHandler.VideoUnlockScene(delegate(GameObject lockItem)
			{
			});
		}, null);
	}
}
