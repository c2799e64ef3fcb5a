/*
 * Runs the level-3 scene around the story controller. Once loading is removed, it logs the screen,
 * places the ad banner, and either starts the story or shows the level lock with a mini shop.
 * StartGame picks PlayTalk or PlayWithMan from _startStep, and the story's done callback records
 * the level as passed and spawns the reward canvas. Purchases and video unlocks lead back to
 * StartGame, guarded by _hasStart so an unlock after the story began does not restart it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Spine.Unity;
using DG.Tweening;


public class SceneLevel3Manager : GameSceneManager
{
    [Space]
    //UI
    public Level3CanvasController _canvasController;
    public Level3StoryController _storyController;

    public START_STEP _startStep;
    public enum START_STEP
    {
        START,
        WITH_MAN
    }


    public GameObject _prefabRewardCanvas;

    [Space]
    //锁定的游戏关卡和元素
    public LockItemHandler _lockItemHandler;

    public RectTransform _btnShop;
    public RectTransform _btnMoreGame;

    /// <summary>
    /// Set as soon as StartGame begins; unlock callbacks check it and start the story only if it
    /// has not started yet.
    /// </summary>
    bool _hasStart = false;

    /// <summary>
    /// Hides the in-game UI buttons until StartGame shows them, and hides the shop button if
    /// everything is already unlocked.
    /// </summary>
    protected override void Init()
    {
        CheckHideShop();

        _canvasController.SetUIBtnShow(false);
    }

    protected override void OnLoadingRemoved()
    {
        //statistical
        bool showInterstitial = false;
        EnterModule(GameManager.ScreenName("noncore_level3"), showInterstitial);

        //添加banner位置
        GameManager.Instance.ShowAdBannerRect(_canvasController.GetComponent<Canvas>());

        //是否有锁定解锁
        if (!UnlockManager.Instance.IsLevelSceneUnlockedByVideo("SceneLevel3"))
        {
            // The level is locked, so its lock is shown and the unlock mini shop opens instead of
            // the story.
            _lockItemHandler.SetLevelLockActive(true);

            UnlockLevel();
        }
        else
        {
            StartCoroutine(StartGame());
        }          
    }

    /// <summary>
    /// Only one of the two story entry points runs, chosen by _startStep; both pass
    /// OnAllMissionDone as the done callback.
    /// </summary>
    public IEnumerator StartGame()
    {
        _hasStart = true;

        //先yield，确保Grid内的垂直位置复原
        yield return new WaitForEndOfFrame();

        _canvasController.SetUIBtnShow(true);

        if (_startStep == START_STEP.START)
        {
            _storyController.PlayTalk(() => {
                OnAllMissionDone();
            });

            yield return 0;
        }

        if (_startStep == START_STEP.WITH_MAN)
        {
            _storyController.PlayWithMan(() => {
                OnAllMissionDone();
            });
            yield return 0;
        }
    }

    public void OnAllMissionDone()
    {
        // Marks level 3 as passed and level 4 as current before showing the reward.
        GameManager.Instance.PassLevelIndex = 3;
        GameManager.Instance.CurrentLevelIndex = 4;

        _canvasController.SetUIBtnShow(false);

        ShowReward();
    }

    public void ShowReward()
    {
        // Spawns a fresh reward canvas from the prefab on each call.
        Instantiate(_prefabRewardCanvas).GetComponent<RewardCanvasController>();
    }

    private void CheckHideShop()
    {
        // Once every lock item is unlocked there is nothing left to buy, so the shop button is
        // hidden.
        if (_lockItemHandler.IsAllUnlock())
        {
            _btnShop.gameObject.SetActive(false);
        }
    }

    public override void ShowShop()
    {
        AudioManager.Instance.PlaySoundEffect(ResPath.SFX_BOTTOM_CLICK);

        // After a purchase from the full shop, only the shop button is rechecked; the story is not
        // started from here.
        ShowBaseShop((UnlockManager.IAP_TYPE iapType) =>
        {
            _lockItemHandler.IapUnlock(iapType, (GameObject[] arrayLockItem) =>
            {
                CheckHideShop();
            });
        });
    }

    /// <summary>
    /// For LEVELS or FULL_VERSION purchases, item 0 of arrayLockItem is treated as the level lock:
    /// it is hidden and the story started unless already running. Every later item with a UGUIDrag
    /// is made draggable again. Other IAP types only recheck the shop button.
    /// </summary>
    void UnlockActions(UnlockManager.IAP_TYPE iapType, GameObject[] arrayLockItem)
    {
        CheckHideShop();

        if (arrayLockItem == null)
        {
            return;
        }
        if (iapType == UnlockManager.IAP_TYPE.LEVELS || iapType == UnlockManager.IAP_TYPE.FULL_VERSION)
        {
            //批量解锁，木门
            for (int i = 0; i < arrayLockItem.Length; i++)
            {
                GameObject lockItem = arrayLockItem[i];

                //第一个为position lock
                if (i == 0)
                {
                    if (!_hasStart)
                    {
                        lockItem.SetActive(false);
                        StartCoroutine(StartGame());
                    }
                }
                else
                {
                    //右侧的model选项
                    UGUIDrag uguiDrag = lockItem.GetComponent<UGUIDrag>();
                    if (null != uguiDrag)
                    {
                        uguiDrag.SetItemLock(null);
                        uguiDrag.IsCanDrag = true;
                    }
                }
            } //eof foreach
        }
    }

    //解锁当前关卡, 木门
    public void UnlockLevel()
    {
        AudioManager.Instance.PlaySoundEffect(ResPath.SFX_BOTTOM_CLICK);
        // Three callbacks: a purchase result routed to UnlockActions; a video result that, on
        // success, hides the scene lock and starts the story if it has not started; and a close
        // action.
        ShowMiniShop(ShopController.MINI_SHOP_TYPE.LEVELS, "SceneLevel3", (UnlockManager.IAP_TYPE iapType) =>
        {
            _lockItemHandler.IapUnlock(iapType, (GameObject[] arrayLockItem) =>
            {
                UnlockActions(iapType, arrayLockItem);
            });
        }, (bool isUnlocked) =>
        {
            if (!isUnlocked)
                return;

            _lockItemHandler.VideoUnlockScene((GameObject lockItem) =>
            {
                if (!_hasStart)
                {
                    lockItem.SetActive(false);
                    StartCoroutine(StartGame());
                }
            });
        }, () =>
        {
            CloseLockSceneView();
        });
    }

}
