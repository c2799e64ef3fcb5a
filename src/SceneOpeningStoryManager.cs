/*
 * Runs the opening story scene. Once loading is gone, it clears the map's saved zoom point, drops
 * the ad show and remove handlers, and starts the comic one frame later. ToNextScene loads the map
 * scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class SceneOpeningStoryManager : GameSceneManager {
	
	[Space]
	public OpeningStoryStoryController _storyController;
	
	[Space]
	public LockItemHandler _lockItemHandler;
	
	protected override void Init() {
	}
	
	protected override void OnLoadingRemoved() {
		bool showInterstitial = false;
		EnterModule(GameManager.ScreenName("noncore_story"), showInterstitial);
		
		// Show banner when showReward
		GameManager.Instance.ShowAdBannerRect(_storyController.GetComponent<Canvas>());
		
		// Reset every time showing map scene
		GameManager.Instance.FromLevelPos = Vector2.zero;
		
		StartCoroutine(StartGame());
	}
	
	public IEnumerator StartGame() {
		
		// Clear callback
		PluginManager.Instance.OnAdsShowHandler -= AdsShowHandler;
		PluginManager.Instance.OnAdsRemoveHandler -= AdsRemoveHandler;
		
		yield return new WaitForEndOfFrame();
		
		_storyController.PlayComic();
	}
	
	protected override void ToNextScene() {
		Loading loading = Instantiate(Resources.Load<Loading>("LoadingCustom"));
		loading._nextSceneName = "SceneMap";
	}
}
