/*
 * Runs the home scene. Init hides the UI buttons and resets the canvas. When the loading screen is
 * removed, the scene reports the screen, shows the block view and starts StartGame. StartGame
 * plays the role and title animations, then reveals the buttons and removes the block view once
 * the play button has grown. CheckHideShop slides the bottom buttons and drops the banner rect
 * when no-ads or every item is unlocked, and it hides the shop button when every item is unlocked.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;


public class SceneHomeManager : GameSceneManager
{
    [Space]
    public HomeCanvasController _canvasController;

    [Space]
    public LockItemHandler _lockItemHandler;

    // unlock shop
    public RectTransform _btnShop;

    public Transform _btnMoreGame;

    [Space]
    public RectTransform[] _bottomBtns;

    /// <summary>
    /// The field is static, so it survives scene reloads within the process and the ad position is
    /// set only on the first home entry.
    /// </summary>
    private static bool _firstInHome = true;

   
    protected override void Init()
    {
        this._canvasController.SetUIBtnShow(false);
        this._canvasController.Init();

        if (_firstInHome)
        {
            _firstInHome = false;
            PluginManager.Instance.adsPlugin.SetPosition(2720, 167);
        }
      
    }

    protected override void OnLoadingRemoved()
    {
        
        // Interstitials are turned off when no-ads is unlocked or the game runs in the editor.
        bool _isIntersitialAvailable = true;
        if (UnlockManager.Instance.IsNoAdsUnlocked() || Application.isEditor)
        {
            _isIntersitialAvailable = false;
        }
        this.EnterModule(GameManager.ScreenName("home"), _isIntersitialAvailable);
        GameManager.Instance.ShowAdBannerRect(this._canvasController.GetComponent<Canvas>());
        
        // motion of level
		GameManager.Instance.FromLevelPos = Vector2.zero;

        // This is paired with HideBlockView in the play-button callback, so the view stays up
        // through the whole entrance sequence.
        this.ShowBlockView();

        this.StartCoroutine(this.StartGame());

    }

    public IEnumerator StartGame()
    {
        // The animations start only after the current frame has finished rendering.
        yield return new WaitForEndOfFrame();

        // The role animation runs on its own; the title callback drives everything that follows.
        this._canvasController.PlayRoleAnim();
        this._canvasController.PlayTitleAnim(() =>
        {
            this.StartCoroutine(this.UpdateMoreGamePos());

            this.StartCoroutine(this.PlayOnEnterEffectByDelay(1.0F));       

            this._canvasController.SetUIBtnShow(true);
            this._canvasController.PlayBtnPlayAnim(() =>
            {
                this.HideBlockView();
            });
        });
    }

    protected override void ToNextScene()
    {
        Loading loading = Instantiate<Loading>(Resources.Load<Loading>("LoadingCustom"));
        loading._nextSceneName = "SceneOpeningStory";
    }



    private IEnumerator UpdateMoreGamePos()
    {
        // Waits 0.02 s before checking the shop state.
        yield return new WaitForSeconds(0.02F);
        this.CheckHideShop();
    }

    private void CheckHideShop()
    {
        // Over 0.5 s with a linear ease, the bottom buttons slide to anchored Y 48 and the
        // more-game button to local Y −4.7, and the canvas stops reserving banner space.
        if (UnlockManager.Instance.IsNoAdsUnlocked() || this._lockItemHandler.IsAllUnlock())
        {
            for (int _i = 0; _i < this._bottomBtns.Length; _i++)
            {
                RectTransform _btn = this._bottomBtns[_i];
                _btn.DOAnchorPosY(48.0F, 0.5F).SetEase(Ease.Linear);
            }
            _btnMoreGame.DOLocalMoveY(-4.7F, 0.5F).SetEase(Ease.Linear);

            GameManager.Instance.RemoveAdBannerRect(this._canvasController.GetComponent<Canvas>());
        }

        if (this._lockItemHandler.IsAllUnlock())
        {
            this._btnShop.gameObject.SetActive(false);

        }
    }

    public override void ShowShop()
    {
        AudioManager.Instance.PlaySoundEffect(ResPath.SFX_BOTTOM_CLICK, 1.0F, 0);

        // The handler is looked up by name in the scene at click time. After a purchase unlocks
        // items, CheckHideShop runs again so the layout follows the new unlock state.
        LockItemHandler _lockHandler = GameObject.Find("LockItemHandler").GetComponent<LockItemHandler>();
        this.ShowBaseShop((UnlockManager.IAP_TYPE iapType) =>
        {
            _lockHandler.IapUnlock(iapType, (GameObject[] arrayLockItem) =>
            {
                this.CheckHideShop();
            });
        }, null);
    }

    public void OnClickResetGame()
    {
        AudioManager.Instance.PlaySoundEffect(ResPath.SFX_BOTTOM_CLICK, 1.0F, 0);

        GameManager.Instance.Reset();
    }
}
