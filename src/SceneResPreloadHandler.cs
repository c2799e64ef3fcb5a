/*
 * Loads either one asset or an array of assets through ResManager and applies them to this object.
 * A sprite goes to an Image or SpriteRenderer, and a texture replaces a main texture in the Spine
 * skeleton's first atlas asset. Each replaced texture is remembered so that OnDestroy can put it
 * back. In array mode, asset i replaces material i, and the callback fires once every load has
 * returned.
 */
using UnityEngine;
using Spine.Unity;

public class SceneResPreloadHandler : MonoBehaviour {
	public ResManager.Asset _asset;

	/// <summary>
	/// Holds the texture displaced by the latest swap; in array mode it is moved into the list
	/// straight away.
	/// </summary>
	private Texture _spineBackupMainTexture;

	public ResManager.Asset[] _arrayAsset;
	private System.Collections.Generic.List<Texture> _arraySpineBackupMainTexture = new System.Collections.Generic.List<Texture>();
	private int _spineLoadIndex;
	private int _totalSpineLoadIndex;

	void Start () {
	}

	void Update () {
	}

	public void DoPreloadRes(CallbackType.CallbackB isPreloadedCallback = null) {
		// When the array has entries it takes precedence, and _asset is not loaded.
		if (null != _arrayAsset && _arrayAsset.Length > 0) {
			DoArraySpineImage(isPreloadedCallback);
			return;
		}

		ResManager.Instance.LoadAsset(_asset, delegate(ResManager.Asset obj) {
			// A missing sprite or texture is only logged; the callback still receives true.
			bool isSuccess = true;
			if (GetComponent<UnityEngine.UI.Image>()) {
				UnityEngine.UI.Image image = GetComponent<UnityEngine.UI.Image>();
				if (null != obj.sprite) {
					obj.cached = true;
					image.sprite = obj.sprite;
				} else {
					Debug.Log("SceneResPreloadHandler DoPreloadRes sprite fail [" + obj.url + "]");
				}
			}
			if (GetComponent<SpriteRenderer>()) {
				SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
				if (null != obj.sprite) {
					obj.cached = true;
					spriteRenderer.sprite = obj.sprite;
				} else {
					Debug.Log("SceneResPreloadHandler DoPreloadRes sprite fail [" + obj.url + "]");
				}
			}
			if (GetComponent<SkeletonGraphic>() || GetComponent<SkeletonAnimation>()) {
				if (null != obj.texture) {
					obj.cached = true;
					// The single texture replaces material 0 of the first atlas asset.
					UpdateSpineTexture (obj.texture, false);
				} else {
					Debug.Log("SceneResPreloadHandler DoPreloadRes texture fail [" + obj.url + "]");
				}
			}

			if (isPreloadedCallback != null) {
				isPreloadedCallback (isSuccess);
			}
		});
	}

	private void DoArraySpineImage(CallbackType.CallbackB isPreloadedCallback = null) {
		// One backup slot a page, so each original goes back onto its own material.
		_arraySpineBackupMainTexture.Clear ();
		_arraySpineBackupMainTexture.AddRange (new Texture[_arrayAsset.Length]);
		_spineLoadIndex = 0;
		_totalSpineLoadIndex = _arrayAsset.Length;
		for (int a = 0; a < _arrayAsset.Length; a++) {
			// A per-iteration copy, because the for variable is shared by every closure.
			int index = a;
			ResManager.Asset asset = _arrayAsset [a];
			ResManager.Instance.LoadAsset (asset, delegate(ResManager.Asset obj) {
				bool isSuccess = true;
				if (GetComponent<SkeletonGraphic> () || GetComponent<SkeletonAnimation> ()) {
					if (null != obj.texture) {
						obj.cached = true;
						UpdateArraySpineTexture (index, obj.texture, false);
						_arraySpineBackupMainTexture [index] = _spineBackupMainTexture;
						_spineBackupMainTexture = null;
					}
				}
				// Every finished load is counted, found or not, so the callback fires once all
				// assets are done.
				_spineLoadIndex += 1;

				// With three assets, only the third returning load fires the callback.
				if ((isPreloadedCallback != null) && _totalSpineLoadIndex == _spineLoadIndex) {
					isPreloadedCallback (isSuccess);
				}
			});
		}	
	}
	private void UpdateArraySpineTexture(int index, Texture texture, bool isReset) {
		if (null == texture) {
			return;
		}
		SkeletonDataAsset skeletonData = null;
		if (GetComponent<SkeletonGraphic> ()) {
			skeletonData = GetComponent<SkeletonGraphic> ().SkeletonDataAsset;
			GetComponent<SkeletonGraphic> ().SetAllDirty ();
		} else if (GetComponent<SkeletonAnimation> ()) {
			skeletonData = GetComponent<SkeletonAnimation> ().SkeletonDataAsset;
		}

		if (null == skeletonData) {
			return;
		}
		if (!isReset) {
			// The original is saved before the overwrite; the material list must have more than
			// index entries.
			_spineBackupMainTexture = skeletonData.atlasAssets [0].materials [index].mainTexture;
		}
		skeletonData.atlasAssets [0].materials [index].mainTexture = texture;
		if (isReset) {
			_spineBackupMainTexture = null;
		}
	}

	private void UpdateSpineTexture(Texture texture, bool isReset) {
		if (null == texture) {
			return;
		}
		SkeletonDataAsset skeletonData = null;
		if (GetComponent<SkeletonGraphic>()) {
			skeletonData = GetComponent<SkeletonGraphic>().SkeletonDataAsset;
			GetComponent<SkeletonGraphic>().SetAllDirty ();
		} else if (GetComponent<SkeletonAnimation>()) {
			skeletonData = GetComponent<SkeletonAnimation>().SkeletonDataAsset;
		}

		if (null == skeletonData) {
			return;
		}
		if (!isReset) {
			_spineBackupMainTexture = skeletonData.atlasAssets [0].materials [0].mainTexture;
		}
		skeletonData.atlasAssets [0].materials [0].mainTexture = texture;
		if (isReset) {
			_spineBackupMainTexture = null;
		}
	}

	/// <summary>
	/// Disposes the array assets and then the single asset, if one is set.
	/// </summary>
	public void RemoveCachedRes() {
		if (null != _arrayAsset) {
			foreach (ResManager.Asset asset in _arrayAsset)
				ResManager.Instance.DisposeAsset (asset);
		}
		if(null == _asset) {
			return;
		}
		ResManager.Instance.DisposeAsset (_asset);
	}

	void OnDestroy() {
		// Null list entries, left by loads without a texture, are skipped by the null check in
		// UpdateArraySpineTexture.
		if (_arraySpineBackupMainTexture.Count > 0) {
			for (int a = 0; a < _arraySpineBackupMainTexture.Count; a++) {
				UpdateArraySpineTexture (a, _arraySpineBackupMainTexture [a], true);
			}
			return;
		}
		// If no swap happened, the backup is null and the call returns at once.
		UpdateSpineTexture (_spineBackupMainTexture, true);
	}
}
