/*
 * Runs the level 8 scene, whose start is the story played by the story controller. Loading either
 * starts it at once, if the level was unlocked by video, or shows the lock and mini shop, whose
 * purchase or video callbacks start it later. Finishing all missions sets the level indices and
 * loads the map scene through a loading screen instead of showing a reward canvas.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SceneLevel8Manager : GameSceneManager
{
    public enum START_STEP
    {
        START
    }

    [Space]
    [SerializeField]
    public Level8CanvasController _canvasController;
    [SerializeField]
    public Level8StoryController _storyController;

    [SerializeField]
    public START_STEP _startStep = START_STEP.START;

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
    /// Becomes true when StartGame begins; the unlock callbacks check it so the story starts at
    /// most once.
    /// </summary>
    private bool _hasStart;

    protected override void Init()
    {
        CheckHideShop();
        // The UI buttons stay hidden from the start; nothing else in this manager shows them.
        _canvasController.SetUIBtnShow(false);
    }

    protected override void OnLoadingRemoved()
    {
        EnterModule(GameManager.ScreenName("noncore_level8"), false);
        GameManager.Instance.ShowAdBannerRect(_canvasController.GetComponent<Canvas>());

        // The level name "SceneLevel8" is the same key that is passed to ShowMiniShop in
        // UnlockLevel.
        if (UnlockManager.Instance.IsLevelSceneUnlockedByVideo("SceneLevel8"))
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
        // Set before the yield so an unlock arriving in the same frame cannot start a second
        // story.
        _hasStart = true;
        yield return new WaitForEndOfFrame();

        if (_startStep == START_STEP.START)
        {
            // START is the only step, so StartGame always plays the story opening.
            _storyController.PlayStart(() =>
            {
                
            });
            yield return 0;
        }
    }

    public void OnMissionMilestone(int missionDone)
    {
        
    }

    public void OnAllMissionDone()
    {
        // Marks level 8 passed and makes level 9 current before leaving the scene.
        GameManager.Instance.PassLevelIndex = 8;
        GameManager.Instance.CurrentLevelIndex = 9;
        ShowReward();
    }

    public void ShowReward()
    {
        // Loads the "LoadingCustom" prefab from Resources and sets its next scene to "SceneMap".
        Loading loading = Instantiate(Resources.Load<Loading>("LoadingCustom"));
        loading._nextSceneName = "SceneMap";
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

        // Only LEVELS and FULL_VERSION purchases release items. Element 0 is the level lock,
        // hidden when the story starts, and later elements get their UGUIDrag unlocked and made
        // draggable.
        if (iapType == UnlockManager.IAP_TYPE.LEVELS || iapType == UnlockManager.IAP_TYPE.FULL_VERSION)
        {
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

        ShowMiniShop(ShopController.MINI_SHOP_TYPE.LEVELS, "SceneLevel8",
        (UnlockManager.IAP_TYPE iapType) =>
        {
            _lockItemHandler.IapUnlock(iapType, (arrayLockItem) =>
            {
                UnlockActions(iapType, arrayLockItem);
            });
        },
        (bool isUnlocked) =>
        {
            if (isUnlocked)
            {
                // A successful video hides the returned lock item and starts the story if it is
                // not already running.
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
