/*
 * Drives the level 5 scene: the unlock check, the order of the stages, the reaction to mission
 * progress, and the final reward. Once loading is done, a level that is still locked gets its lock
 * overlay and the mini shop, and StartGame waits until a purchase or video unlock calls it.
 * StartGame enters the stage chosen by _startStep and chains story scenes, model moves and benches
 * through callbacks. OnMissionMilestone and OnAllMissionDone move the level on from the makeup
 * stage to dress-up and then to the ending and reward. The _hasStart flag keeps the unlock paths
 * from starting the game a second time.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class SceneLevel5Manager : GameSceneManager
{
    public enum START_STEP
    {
        CALENDAR,
        CLEAN,
        MAKEUP,
        DRESSUP,
        ENDING,
    }
    [Space]
    public Level5CanvasController _canvasController;
    public Level5MakeupController _makeupController;
    public Level5ViewController _viewController;
    public Level5StoryController _storyController;
    public MissionProgressController _missionController;
    /// <summary>
    /// The stage StartGame enters, so a run can begin at a later stage. The default plays the full
    /// story.
    /// </summary>
    public START_STEP _startStep = START_STEP.CALENDAR;
	public GameObject _prefabRewardCanvas;

	[Space]
	public LockItemHandler _lockItemHandler;
	public RectTransform _btnShop;
	public RectTransform _btnMoreGame;
	private bool _hasStart = false;

    /// <summary>
    /// Hides the UI buttons until the first stage shows them.
    /// </summary>
    protected override void Init()
    {
        
		CheckHideShop();
        _canvasController.SetUIBtnShow(false);
        _canvasController.Init();
    }

    protected override void OnLoadingRemoved()
    {
        bool showInterstitial =  false;
        EnterModule(GameManager.ScreenName("noncore_level5"), showInterstitial);
        
        GameManager.Instance.ShowAdBannerRect(_canvasController.GetComponent<Canvas>());

        // While this check is false, the level stays locked. The game is started later from
        // OnVideoCallback or UnlockActions instead of here.
        if(!UnlockManager.Instance.IsLevelSceneUnlockedByVideo("SceneLevel5"))
		{
			_lockItemHandler.SetLevelLockActive (true);
            UnlockLevel();
            return;
        }

        StartCoroutine(StartGame());
    }

    /// <summary>
    /// _hasStart is set before the one-frame wait, so an unlock callback that arrives meanwhile
    /// does not start a second run. _startStep never changes here, so only the matching branch does
    /// anything.
    /// </summary>
    public IEnumerator StartGame()
    {
		_hasStart = true;
        yield return new WaitForEndOfFrame();
        
        // calendar
        if(_startStep == START_STEP.CALENDAR)
        {
            // Full path: the calendar, then the intro, then the model slides in, and only then do
            // the UI buttons and the clean bench appear.
            _storyController.PlayCalendar(()=> {
                _storyController.PlayIntro(()=> {
                    _viewController.ModelMoveIn(()=> {
                        _canvasController.SetUIBtnShow(true);
                        _canvasController.ShowCleanBench();
                    });
                });
            });
            yield return 0;
        }
        
        // clean
        if(_startStep == START_STEP.CLEAN)
        {
            // Later stages skip the story by turning off the story controller.
            _storyController.gameObject.SetActive(false);
            
            _viewController.ModelMoveIn(()=> {
                _canvasController.SetUIBtnShow(true);
                _canvasController.ShowCleanBench();
            });
            yield return 0;
        }
        
        // makeup
        if(_startStep == START_STEP.MAKEUP)
        {
            _storyController.gameObject.SetActive(false);
            // Presets the mission counter to 5 before the makeup bench opens.
            _missionController._currentMissionDone = 5;

            _viewController.ModelMoveIn(()=> {
                _canvasController.SetUIBtnShow(true);
                _makeupController.SetBenchShow(true);
            });
            yield return 0;
        }

        // dress up
        if(_startStep == START_STEP.DRESSUP)
        {
            _storyController.gameObject.SetActive(false);
            // Presets the counter to 6, the same count at which OnMissionMilestone switches to
            // dress-up, and then runs that switch's pose change and bench.
            _missionController._currentMissionDone = 6;
            
            _viewController.ModelMoveIn(()=> {
                _canvasController.SetUIBtnShow(true);
                _viewController.ChangeModelHalf(false, ()=>
                {
                    _canvasController.ShowDreesupBench();
                });
            });
            yield return 0;
        }

        // ending
        if(_startStep == START_STEP.ENDING)
        {
            // Goes straight to the ending story and the reward, with no model move-in.
            _storyController.PlayEnding(()=> 
            {
                ShowReward();
            });
            yield return 0;
        }
    }

    /// <summary>
    /// Only a count of 6 does anything. It closes the makeup bench and, after 1s, moves the model
    /// to the whole-body pose before the dress-up bench opens.
    /// </summary>
    public void OnMissionMilestone(int missionDone)
    {
        
        if(missionDone == 6)
        {
            _makeupController.SetBenchShow(false);

            Sequence mySequence = DOTween.Sequence();
            mySequence.AppendInterval(1f);
            mySequence.AppendCallback(()=>
            {
                _viewController.ChangeModelHalf(false, ()=>
                {
                    _canvasController.ShowDreesupBench();
                });
            });
            return;
        }
    }

    /// <summary>
    /// Records level 5 as passed and 6 as current. Timeline: at 0s the bench hides, at 0.7s the
    /// model starts its 0.5s move out, and at 1.3s the ending plays.
    /// </summary>
    public void OnAllMissionDone()
    {
        GameManager.Instance.PassLevelIndex = 5;
        GameManager.Instance.CurrentLevelIndex = 6;

        _canvasController.SetUIBtnShow(false);

        Sequence mySequence = DOTween.Sequence();

        mySequence.AppendCallback(()=> {
            _canvasController.SetShowBench(false);
        });
        
        mySequence.AppendInterval(0.7f);

        mySequence.AppendCallback(()=> {
            _viewController.ModelMoveOut(()=> 
            {
            });
        });

        mySequence.AppendInterval(0.6f);

        mySequence.AppendCallback(()=> {
            // Turns the story controller back on, since stages after the calendar turn it off in
            // StartGame.
            _storyController.gameObject.SetActive(true);
            _storyController.PlayEnding(()=> 
            {
                ShowReward();
            });
        });
    }

    public void ShowReward()
    {
        GameObject rewardGO = Instantiate(_prefabRewardCanvas);
        RewardCanvasController rewardController = rewardGO.GetComponent<RewardCanvasController>();
    }

	/// <summary>
	/// Hides the shop button once every lock item is unlocked. It runs at Init and again after each
	/// purchase.
	/// </summary>
	private void CheckHideShop()
	{
		if(_lockItemHandler.IsAllUnlock())
		{
			_btnShop.gameObject.SetActive (false);
		}
	}

	// -----------------------------------------------------
	// Unlock functions
	// -----------------------------------------------------
	public override void ShowShop()
	{
		AudioManager.Instance.PlaySoundEffect(ResPath.SFX_BOTTOM_CLICK);
		ShowBaseShop(OnIAPCallback, null);
	}

	private void OnIAPCallback(UnlockManager.IAP_TYPE iapType)
	{
		_lockItemHandler.IapUnlock (iapType, (arrayLockItem) =>
		{
			CheckHideShop();
		});
	}

	private void UnlockActions(UnlockManager.IAP_TYPE iapType, GameObject[] arrayLockItem)
	{
		CheckHideShop();

        // A null array still refreshes the shop button above before this return.
        if(arrayLockItem == null)
		{
			return;
		}

		// Only level or full-version purchases unlock items here. Element 0 is handled as the
		// level lock: it is hidden and the game starts if it has not yet. Every later element
		// loses its lock and becomes draggable.
		if(iapType == UnlockManager.IAP_TYPE.LEVELS || iapType == UnlockManager.IAP_TYPE.FULL_VERSION)
		{
			for(int i = 0; i < arrayLockItem.Length; i++)
			{
				GameObject itemGO = arrayLockItem[i];
				if(i == 0)
				{
					if(!_hasStart)
					{
						itemGO.SetActive(false);
						StartCoroutine(StartGame());
					}
				}
				else
				{
					UGUIDrag item = itemGO.GetComponent<UGUIDrag>();
					if(null != item)
					{
						item.SetItemLock (null);
						item.IsCanDrag = true;
					}
				}
			}
		}
		return;
    }

	public void UnlockLevel()
	{
        AudioManager.Instance.PlaySoundEffect(ResPath.SFX_BOTTOM_CLICK);
        ShowMiniShop(ShopController.MINI_SHOP_TYPE.LEVELS, "SceneLevel5", OnLevelIAPCallback, OnVideoUnlockCallback, OnCloseShop);
	}

	private void OnLevelIAPCallback(UnlockManager.IAP_TYPE iapType)
	{
		_lockItemHandler.IapUnlock (iapType, (arrayLockItem) =>
		{
			UnlockActions(iapType, arrayLockItem);
		});
	}

	private void OnVideoUnlockCallback(bool isUnlocked)
	{
		// Does nothing unless the video unlock went through.
		if(!isUnlocked)
			return;
		
        _lockItemHandler.VideoUnlockScene(OnVideoCallback);
	}
	
	private void OnCloseShop()
	{
		CloseLockSceneView();
	}

	/// <summary>
	/// Uses the same _hasStart guard as UnlockActions, so whichever unlock path comes first starts
	/// the game only once.
	/// </summary>
	private void OnVideoCallback(GameObject lockItem)
	{
		if(!_hasStart)
		{
			lockItem.SetActive(false);
			StartCoroutine(StartGame());
		}
	}
}
