/*
 * Runs the level-4 scene on top of GameSceneManager. Init hides the shop button once everything is
 * unlocked and hides the UI buttons. After loading, a locked scene shows the lock and the mini
 * shop; an unlocked one starts the game. StartGame either plays the intro, whose callback hides
 * the story and starts the music player, or goes straight to that state. Both unlock paths,
 * purchase through UnlockActions and video through VideoUnlockScene, start the game only while
 * _hasStart is false. Finishing all missions records progression and instantiates the reward
 * canvas.
 */
using UnityEngine;
using System.Collections;

public class SceneLevel4Manager : GameSceneManager 
{
    /// <summary>
    /// Chooses which StartGame branch runs.
    /// </summary>
    public enum START_STEP
    {
        INTRO = 0,
        PIANO,
    }

    [Space]
    public Level4StoryController _storyController;
    public Level4CanvasController _canvasController;
    public Level4ViewController _viewController;
    public MusicPlayer _musicPlayer;
    public START_STEP _startStep;

    public GameObject _prefabRewardCanvas;

    [Space]
    public LockItemHandler _lockItemHandler;
    public RectTransform _btnShop;
    public RectTransform _btnMoreGame;

    /// <summary>
    /// Set at the start of StartGame so that a later unlock callback does not start the game a
    /// second time.
    /// </summary>
    private bool _hasStart;

    protected override void Init()
    {
        CheckHideShop();

        _canvasController.SetUIBtnShow(false);
    }

    protected override void OnLoadingRemoved()
    {
        bool showInterstitial = false;
        EnterModule(GameManager.ScreenName("noncore_level4"), showInterstitial);
        GameManager.Instance.ShowAdBannerRect(_canvasController.GetComponent<Canvas>());

        // Locked branch: the game starts later, only from an unlock callback.
        if (false == UnlockManager.Instance.IsLevelSceneUnlockedByVideo("SceneLevel4"))
        {
            _lockItemHandler.SetLevelLockActive(true);
            UnlockLevel();
        }
        else
        {
            StartCoroutine(StartGame());
        }
    }

    public IEnumerator StartGame()
    {
        _hasStart = true;
        // Waits until the end of the current frame before starting the story or the piano.
        yield return new WaitForEndOfFrame();
        if (START_STEP.INTRO == _startStep)
        {
            // The completion callback reaches the same state as the PIANO branch: story hidden,
            // buttons shown, music player initialised.
            _storyController.PlayIntro(() =>
            {
                _storyController.gameObject.SetActive(false);
                _canvasController.SetUIBtnShow(true);
                _musicPlayer.InitData();
            });
            yield return 0;
        }

        // A separate if, but since _startStep does not change, only one branch runs.
        if (_startStep == START_STEP.PIANO)
        {
            _storyController.gameObject.SetActive(false);
            _canvasController.SetUIBtnShow(true);
            _musicPlayer.InitData();
            yield return 0;
        }
    }

    public void OnMissionMilestone(int missionDone)
    {
    }

    public void OnAllMissionDone()
    {
        // Marks level 4 as passed and moves the current level to 5 before the reward appears.
        GameManager.Instance.PassLevelIndex = 4;
        GameManager.Instance.CurrentLevelIndex = 5;
        ShowReward();
    }

    public void ShowReward()
    {
        GameObject goReward = Instantiate<GameObject>(_prefabRewardCanvas);
        RewardCanvasController controller = goReward.GetComponent<RewardCanvasController>();
    }

    private void CheckHideShop()
    {
        // Also called after purchases, so the shop button disappears once everything is unlocked.
        if (_lockItemHandler.IsAllUnlock())
        {
            _btnShop.gameObject.SetActive(false);
        }
    }

    public override void ShowShop()
    {
        AudioManager.Instance.PlaySoundEffect(ResPath.SFX_BOTTOM_CLICK);

        // A purchase in the full shop only rechecks the shop button; it does not start the game.
        ShowBaseShop
        (
            (UnlockManager.IAP_TYPE iapType) =>
            {
                _lockItemHandler.IapUnlock
                (
                    iapType,
                    (GameObject[] arrayLockItem) =>
                    {
                        CheckHideShop();
                    }
                );
            }
           , null
        );
    }

    private void UnlockActions(UnlockManager.IAP_TYPE iapType, GameObject[] arrayLockItem)
    {
        CheckHideShop();

        // A null array still updates the shop button but touches no items.
        if (null == arrayLockItem)
        {
            return;
        }

        // Only LEVELS and FULL_VERSION purchases affect items. Item 0 is treated as the scene
        // lock; the rest become draggable with their lock cleared.
        if (UnlockManager.IAP_TYPE.LEVELS == iapType || UnlockManager.IAP_TYPE.FULL_VERSION == iapType)
        {
            for (int i = 0; i < arrayLockItem.Length; ++i)
            {
                GameObject lockItem = arrayLockItem[i];

                if (i == 0)
                {
                    // Starts the game only if neither the load path nor an earlier unlock has
                    // already done so.
                    if (false == _hasStart)
                    {
                        lockItem.SetActive(false);
                        StartCoroutine(StartGame());
                    }
                }
                else
                {
                    UGUIDrag uguiDrag = lockItem.GetComponent<UGUIDrag>();
                    if (null != uguiDrag)
                    {
                        uguiDrag.SetItemLock(null);
                        uguiDrag.IsCanDrag = true;
                    }
                }
            }
        }
    }

    public void UnlockLevel()
    {
        AudioManager.Instance.PlaySoundEffect(ResPath.SFX_BOTTOM_CLICK);
        ShowMiniShop
        (
            ShopController.MINI_SHOP_TYPE.LEVELS, "SceneLevel4"
            , (UnlockManager.IAP_TYPE iapType) =>
             {
                 _lockItemHandler.IapUnlock
                 (
                     iapType
                     , (GameObject[] arrayLockItems) =>
                     {
                         UnlockActions(iapType, arrayLockItems);
                     }
                 );
             }
            , (bool isUnlocked) =>
             {
                 // Nothing happens unless the video reports the scene unlocked.
                 if (isUnlocked == false)
                     return;

                 _lockItemHandler.VideoUnlockScene
                 (
                     (GameObject lockItem) =>
                     {
                         if (false == _hasStart)
                         {
                             lockItem.SetActive(false);
                             StartCoroutine(StartGame());
                         }
                     }
                 );
             }
            ,() =>
            {
                // Closing the mini shop closes the lock view.
                CloseLockSceneView();
            }
         );
    }
}
