/*
 * Runs the level 6 scene. After loading, it starts the story at once if the level was unlocked by
 * video; otherwise it shows the level lock and the mini shop. StartGame picks the entry step from
 * _startStep and hands off to the story controller. Shop and video callbacks start the game only
 * while _hasStart is false. Finishing all missions records the level as passed and spawns the
 * reward canvas.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SceneLevel6Manager : GameSceneManager
{
    public enum START_STEP
    {
        COMIC,
        ROAD,
        ROSE
    }

    [Space]
    [SerializeField]
    public Level6CanvasController _canvasController;
    [SerializeField]
    public Level6ViewController _viewController;
    [SerializeField]
    public Level6StoryController _storyController;

    /// <summary>
    /// ROAD by default. COMIC plays the comic and then the road, and ROSE skips the story and opens
    /// the puzzle.
    /// </summary>
    [SerializeField]
    public START_STEP _startStep = START_STEP.ROAD;

    [SerializeField]
    public GameObject _prefabRewardCanvas;

    [Space]
    [SerializeField]
    public LockItemHandler _lockItemHandler;
    [SerializeField]
    public RectTransform _btnShop;
    [SerializeField]
    public RectTransform _btnMoreGame;
    /// <summary>
    /// Set at the top of StartGame; the unlock callbacks check it so a started level is not started
    /// twice.
    /// </summary>
    private bool _hasStart;

    protected override void Init()
    {
        CheckHideShop();
        // The UI buttons stay hidden from the start of the scene.
        _canvasController.SetUIBtnShow(false);
    }

    protected override void OnLoadingRemoved()
    {
        EnterModule(GameManager.ScreenName("noncore_level6"), false);
        GameManager.Instance.ShowAdBannerRect(_canvasController.GetComponent<Canvas>());

        if (UnlockManager.Instance.IsLevelSceneUnlockedByVideo("SceneLevel6"))
        {
            StartCoroutine(StartGame());
        }
        else
        {
            _lockItemHandler.SetLevelLockActive(true);
            UnlockLevel();
        }
    }

    public IEnumerator StartGame()
    {
        _hasStart = true;
        // _hasStart is set before this first yield, so a callback that arrives during the wait
        // already sees the level as started.
        yield return new WaitForEndOfFrame();

        // The steps are checked one after another, but _startStep holds one value, so only one
        // branch runs.
        if (_startStep == START_STEP.COMIC)
        {
            _storyController.PlayComic(() =>
            {
                _storyController.PlayRoad(() => { });
            });
            yield return 0;
        }

        if (_startStep == START_STEP.ROAD)
        {
            _storyController.PlayRoad(() => { });
            yield return 0;
        }

        if (_startStep == START_STEP.ROSE)
        {
            _storyController.gameObject.SetActive(false);
            _storyController.ShowPuzzleGame();
            yield return 0;
        }
    }

    public void OnMissionMilestone(int missionDone)
    {
        
    }

    public void OnAllMissionDone()
    {
        // Marks level 6 passed and makes level 7 current before the reward appears.
        GameManager.Instance.PassLevelIndex = 6;
        GameManager.Instance.CurrentLevelIndex = 7;
        ShowReward();
    }

    public void ShowReward()
    {
        var rewardObj = Instantiate(_prefabRewardCanvas);
        RewardCanvasController reward = rewardObj.GetComponent<RewardCanvasController>();
    }

#region block shop
    private void CheckHideShop()
    {
        if (_lockItemHandler.IsAllUnlock())
        {
            _btnShop.gameObject.SetActive(false);
        }
    }

    public override void ShowShop()
    {
        AudioManager.Instance.PlaySoundEffect(ResPath.SFX_BOTTOM_CLICK);

        ShowBaseShop(
        (UnlockManager.IAP_TYPE iapType) =>
        {
            _lockItemHandler.IapUnlock(iapType, (arrayLockItem) =>
            {
                CheckHideShop();
            });
        });
    }

    private void UnlockActions(UnlockManager.IAP_TYPE iapType, GameObject[] arrayLockItem)
    {
        CheckHideShop();

        if(arrayLockItem == null)
        {
            return;
        }

        if (iapType == UnlockManager.IAP_TYPE.LEVELS || iapType == UnlockManager.IAP_TYPE.FULL_VERSION)
        {
            // Element 0 is the level lock and the rest are draggable items. With three elements,
            // element 0 is hidden and the game started if not yet running, and elements 1 and 2
            // lose their lock and become draggable.
            int max = arrayLockItem.Length;
            for (int i = 0; i < max; i++)
            {
                GameObject lockItem = arrayLockItem[i];

                if (i == 0)
                {
                    if (_hasStart == false)
                    {
                        lockItem.SetActive(false);
                        StartCoroutine(StartGame());
                    }
                }
                else
                {
                    UGUIDrag drag = lockItem.GetComponent<UGUIDrag>();
                    if (null != drag)
                    {
                        drag.SetItemLock(null);
                        drag.IsCanDrag = true;
                    }
                }
            }
        }
    }

    public void UnlockLevel()
    {
        AudioManager.Instance.PlaySoundEffect(ResPath.SFX_BOTTOM_CLICK);

        ShowMiniShop(ShopController.MINI_SHOP_TYPE.LEVELS, "SceneLevel6",
        (UnlockManager.IAP_TYPE iapType) =>
        {
            _lockItemHandler.IapUnlock(iapType, (arrayLockItem) =>
            {
                UnlockActions(iapType, arrayLockItem);
            });
        },
        (bool isUnlocked) =>
        {
            // Only a true result unlocks the scene by video; the returned lock item is hidden and
            // the game started unless it is already running.
            if (isUnlocked)
            {
                _lockItemHandler.VideoUnlockScene((lockItem) =>
                {
                    if (_hasStart == false)
                    {
                        lockItem.SetActive(false);
                        StartCoroutine(StartGame());
                    }
                });
            }
        },
        () =>
        {
            CloseLockSceneView();
        });
    }
    #endregion
}
