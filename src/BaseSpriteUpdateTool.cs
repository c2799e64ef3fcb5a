/*
 * Shows an image loaded through ResManager on a SpriteRenderer, with the file name built from
 * _formatImage, and can play a sparkle particle effect beside it. OnClickSidebarItem starts the
 * effect coroutine and the load together, then raises OnTriggerChangeDone with the index. The last
 * loaded asset stays cached until a different one replaces it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BaseSpriteUpdateTool : MonoBehaviour {
	public SpriteRenderer _target;
	private ResManager.Asset _lastAsset;
	public Transform _changeEffectParent;

	[SerializeField]
	protected CallbackType.UnityEventI _onTriggerChangeDone = new CallbackType.UnityEventI();
	public CallbackType.UnityEventI OnTriggerChangeDone {
		get { 
			return _onTriggerChangeDone; 
		}
	}

	/// <summary>
	/// For example, index 3 gives "3.png".
	/// </summary>
	public string _formatImage = "{0}.png";

	void Start () {
	}

	void Update () {
	}

	public void OnClickSidebarItem(int index) {
		StartCoroutine (PlayChangeEffect ());
		UpdateToolSprite (index, delegate(int doneIndex) {
			OnTriggerChangeDone.Invoke(doneIndex);
		});
	}

	public IEnumerator PlayChangeEffect() {
		if (null != _changeEffectParent) {
			ResourceRequest request = Resources.LoadAsync<Particle2DSystem> ("Particle/selection_sparkle");
			yield return request;

			if (request.isDone) {
				Particle2DSystem particle = Particle2DSystem.Instantiate (request.asset as Particle2DSystem);
				if (particle) {
					Vector3 scale = particle.transform.localScale;
					particle.transform.SetParent (_changeEffectParent);
					particle.transform.localPosition = Vector3.zero;
					particle.transform.localScale = scale;
					yield return new WaitForSeconds (0.1f);
					particle.Play ();
					// The particle object is destroyed three seconds after it starts playing.
					yield return new WaitForSeconds (3);
					GameObject.DestroyImmediate (particle.gameObject, true);
				}
			}
 		}
	}

	public void UpdateToolSprite(string key, CallbackType.CallbackI callback = null) {
		string url = string.Format (_formatImage, key);
		// The string overload always reports index 0 to its callback.
		UpdateToolSpriteByUrl (url, 0, callback);
	}
	public void UpdateToolSprite(int index, CallbackType.CallbackI callback = null) {
		string url = string.Format (_formatImage, index);
		UpdateToolSpriteByUrl (url, index, callback);
	}

	public void UpdateToolSpriteByUrl(string url, int index, CallbackType.CallbackI callback = null) {
		ResManager.Asset asset = new ResManager.Asset (url, ResManager.AssetType.Sprite, ResManager.AssetPath.StreamingAssets, false);
		ResManager.Instance.LoadAsset (asset, delegate(ResManager.Asset obj) {
			if (null != obj.sprite) {
				// The previous asset is released only when a different asset object arrives; its
				// cached flag is cleared before disposal.
				if(null != _lastAsset && _lastAsset != obj) {
					_lastAsset.cached = false;
					ResManager.Instance.DisposeAsset(_lastAsset);
				}
				obj.cached = true;
				_lastAsset = obj;
				_target.enabled = true;
				_target.sprite = obj.sprite;
			} else {
				// A failed load hides the renderer, but the callback still runs.
				_target.enabled = false;
			}
			if(callback != null) {
				callback(index);
			}
		});
	}
}
