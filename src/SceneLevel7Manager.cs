/*
 * Runs the level 7 scene, a piano level with the same lock flow as the other level managers. If
 * the level was unlocked by video it starts at once; otherwise the lock and mini shop appear, and
 * a later purchase or video unlock starts it. Starting shows the UI buttons and initialises the
 * music player. Finishing all missions plays the done effect, records the level as passed and
 * spawns the reward canvas.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SceneLevel7Manager : GameSceneManager
{
    public enum START_STEP
    {
        PIANO,
    }

    [Space]
    [SerializeField]
    public Level7CanvasController _canvasController;
    [SerializeField]
    public Level7ViewController _viewController;
    [SerializeField]
    public MusicPlayer _musicPlayer;

    [SerializeField]
    public START_STEP _startStep = START_STEP.PIANO;

    [SerializeField]
    public GameObject _prefabRewardCanvas;

    [Space]
    [SerializeField]
    public LockItemHandler _lockItemHandler;
    [SerializeField]
    public RectTransform _btnShop;
    [SerializeField]
    public RectTransform _btnMoreGame;
    [SerializeField]
    public AudioClip _doneEffect;

    /// <summary>
    /// Guards against StartGame running twice when more than one unlock path fires.
    /// </summary>
    private bool _hasStart;

    protected override void Init()
    {
        CheckHideShop();
        // The buttons stay hidden here and are shown only once StartGame reaches the PIANO step.
        _canvasController.SetUIBtnShow(false);
    }

    protected override void OnLoadingRemoved()
    {
        EnterModule(GameManager.ScreenName("noncore_level7"), false);
        GameManager.Instance.ShowAdBannerRect(_canvasController.GetComponent<Canvas>());

        // The check is made by the scene name "SceneLevel7", which must match the name passed to
        // ShowMiniShop below.
        if (UnlockManager.Instance.IsLevelSceneUnlockedByVideo("SceneLevel7"))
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
        // Waits until the end of the frame; _hasStart is already true, so a callback firing
        // meanwhile will not start the level again.
        yield return new WaitForEndOfFrame();

        if (_startStep == START_STEP.PIANO)
        {
            _canvasController.SetUIBtnShow(true);
            // The music player is set up only after the level is unlocked and started, not during
            // Init.
            _musicPlayer.InitData();
            yield return 0;
        }
    }

    public void OnMissionMilestone(int missionDone)
    {
        
    }

    public void OnAllMissionDone()
    {
        GameManager.Instance.PassLevelIndex = 7;
        // Records level 7 as passed, plays the completion sound, then makes level 8 current.
        AudioManager.Instance.PlaySoundEffect(_doneEffect);
        GameManager.Instance.CurrentLevelIndex = 8;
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
                // A purchase through the full shop only hides the shop button once everything is
                // unlocked.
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
            // Index 0 is treated as the level lock. Every later item with a UGUIDrag has its lock
            // cleared and dragging enabled; items without one are left unchanged.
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

        ShowMiniShop(ShopController.MINI_SHOP_TYPE.LEVELS, "SceneLevel7",
        (UnlockManager.IAP_TYPE iapType) =>
        {
            _lockItemHandler.IapUnlock(iapType, (arrayLockItem) =>
            {
                UnlockActions(iapType, arrayLockItem);
            });
        },
        (bool isUnlocked) =>
        {
            // A false result leaves the level locked; a true result hides the returned lock item
            // and starts the game once.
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
