using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLevel1Manager : GameSceneManager
{
	/// <summary>
	/// This enum only selects the entry point. Setting any step other than COMIC in the inspector
	/// skips the earlier stages, which helps when testing a single stage.
	/// </summary>
	public enum START_STEP
	{
		COMIC,
		CHANGE_CLOTH,
		MAKEUP,
		ENDING
	}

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
		this._canvasController.SetUIBtnShow(false);
		this._canvasController.Init();
	}

	protected override void OnLoadingRemoved()
	{
		bool glanceEntry = false;
		this.EnterModule(GameManager.ScreenName("noncore_level1"), glanceEntry);
		GameManager.Instance.ShowAdBannerRect(this._canvasController.GetComponent<Canvas>());
		base.StartCoroutine(this.StartGame());
	}

	/// <summary>
	/// The wait lets the layout settle for one frame before any tweens read positions. Exactly one
	/// branch matches, so each yield just ends that frame.
	/// </summary>
	public IEnumerator StartGame()
	{
		yield return new WaitForEndOfFrame();
		if (this._startStep == SceneLevel1Manager.START_STEP.COMIC)
		{
			this._storyController.PlayComic(delegate
			{
				this._viewController.ModelWalkIn(1f, delegate
				{
					this._canvasController.SetUIBtnShow(true);
					this._canvasController.ShowClothBench();
				});
			});
			yield return 0;
		}
		if (this._startStep == SceneLevel1Manager.START_STEP.CHANGE_CLOTH)
		{
			this._storyController.gameObject.SetActive(false);
			this._viewController.ModelWalkIn(1f, delegate
			{
				this._canvasController.SetUIBtnShow(true);
				this._canvasController.ShowClothBench();
			});
			yield return 0;
		}
		if (this._startStep == SceneLevel1Manager.START_STEP.MAKEUP)
		{
			// Entering at MAKEUP marks the first mission done and puts on work clothes directly,
			// as if the drag had happened.
			this._missionController._currentMissionDone = 1;
			this._storyController.gameObject.SetActive(false);
			this._canvasController.SetUIBtnShow(true);
			this._viewController.ModelWalkIn(0.1f, delegate
			{
				this._canvasController.ShowMakeupBench();
				this._viewController.ChangeWorkCloth();
				this._viewController.ChangeModelHalf(true);
			});
			yield return 0;
		}
		if (this._startStep == SceneLevel1Manager.START_STEP.ENDING)
		{
			this._storyController.PlayEnding(delegate
			{
				this.ShowReward();
			});
			yield return 0;
		}
		yield break;
	}

	public void OnAllMissionDone()
	{
		// The level's progress is recorded before the ending plays, so leaving during the ending
		// keeps the pass.
		GameManager.Instance.PassLevelIndex = 1;
		GameManager.Instance.CurrentLevelIndex = 2;
		this._canvasController.SetUIBtnShow(false);
		this._canvasController.SetShowBench(false);
		this._viewController.ModelWalkOut(1.2f, delegate
		{
			this._storyController.gameObject.SetActive(true);
			this._storyController.PlayEnding(delegate
			{
				this.ShowReward();
			});
		});
	}

	public void ShowReward()
	{
		UnityEngine.Object.Instantiate<GameObject>(this._prefabRewardCanvas).GetComponent<RewardCanvasController>();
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
			// Index 0 is skipped and stays locked. Only later items become draggable.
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
			if (!isUnlocked)
			{
				return;
			}
			// The handler passed here is empty, so a video unlock does not refresh the shop
			// button.
			this._lockItemHandler.VideoUnlockScene(delegate(GameObject lockItem)
			{
			});
		}, null);
	}
}
