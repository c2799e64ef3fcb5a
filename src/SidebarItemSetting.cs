/*
 * Builds a sidebar of toggle items from a prefab, loads each item's icon asynchronously, and sizes
 * the container once the last load finishes. InitItem creates the items and wires each toggle.
 * Selecting an item either opens a shop for a locked item or enlarges the item and raises
 * OnClickEvent with its index. AddLock places a lock overlay on some items when they are created,
 * and CheckLock later finds that overlay by name and wires shop callbacks that unlock through
 * LockItemHandler. Start must have found that handler before any of those callbacks run.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SidebarItemSetting : MonoBehaviour {
	/// <summary>
	/// Used as a string.Format pattern, with the item index as argument {0}, to build each icon's
	/// resource path.
	/// </summary>
	public string _iconFormat;
	public int _itemCount = 0;
	/// <summary>
	/// When true, item 0 is a reset button loaded from _pathBtnReset and indexes start at 0;
	/// otherwise indexes start at 1.
	/// </summary>
	public bool _isNeedReset = false;
	public bool _isHorizontal = false;

	public Vector3 _itemScale = Vector3.one;
	public Vector3 _itemPosOffset = Vector3.zero;
	public GameObject _itemPrefab;
	public string _pathBtnReset = "Button/reset_item";

	[System.Serializable]
	public class SidebarItemClickEvent : UnityEvent<int> {}

	[Header("Click Item Callback")]
	[SerializeField]
	private SidebarItemClickEvent _onClick = new SidebarItemClickEvent();
	public SidebarItemClickEvent OnClickEvent {
		get { return _onClick; }
	}
	/// <summary>
	/// Raises the event directly with any index, without the lock check that toggle selection goes
	/// through.
	/// </summary>
	public void ItemClick (int index) {
		_onClick.Invoke (index);
	}

	/// <summary>
	/// Prefix of each item's unlock key, which has the form "{_lockKey}_SidebarItem_{index}".
	/// </summary>
	public string _lockKey;
	public Sprite _lockSprite;
	public Vector3 _lockOffset = Vector3.zero;
	public Vector3 _lockScale = Vector3.one;

	private LockItemHandler _lockItemHandler;

	// Using for calculating toggle position only
	private float _containerDefaultX = 300f;
	private float _containerGapX = 200f;

	/// <summary>
	/// Holds the items in creation order; InitItem refills it, and the purchase callback walks it.
	/// </summary>
	private System.Collections.Generic.List<RectTransform> _listItem = new System.Collections.Generic.List<RectTransform>();

	// Use this for initialization
	void Start () {
		// Finds the handler by object name, so an object named LockItemHandler must exist when
		// Start runs.
		_lockItemHandler = GameObject.Find ("LockItemHandler").GetComponent<LockItemHandler> ();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Only even indexes from 2 up can get a lock. For indexes 1 to 5, only 2 and 4 qualify, and
	/// only if they are not already unlocked by video and a lock sprite is set.
	/// </summary>
	private void AddLock (RectTransform item, int index) {
		if (index == 0)
			return;

		if (index % 2 != 0)
			return;

		string key = string.Format ("{0}_SidebarItem_{1}", _lockKey, index);

		if (UnlockManager.Instance.IsDecorationsUnlockedByVideo (key))
			return;

		if (null == _lockSprite)
			return;

		// The name must stay "ItemLock", because CheckLock looks for a direct child with this
		// name.
		GameObject gObj = new GameObject ("ItemLock");
		gObj.AddComponent<UnityEngine.UI.Image> ();
		gObj.GetComponent<RectTransform> ().SetParent (item);
		gObj.GetComponent<RectTransform> ().localScale = _lockScale;
		gObj.GetComponent<RectTransform> ().localPosition = new Vector3 (0, 0, 0) + _lockOffset;
		gObj.GetComponent<UnityEngine.UI.Image> ().sprite = _lockSprite;
		gObj.GetComponent<UnityEngine.UI.Image> ().SetNativeSize ();
	}

	/// <summary>
	/// Returns false when the item has no lock overlay, so selection goes ahead. Otherwise it opens
	/// the "ShopSimple" shop for this item's key and returns true, which stops the selection.
	/// </summary>
	private bool CheckLock (RectTransform item, int index) {
		if (null == item.Find ("ItemLock"))
			return false;

		string key = string.Format ("{0}_SidebarItem_{1}", _lockKey, index);
		ShopController shopController = Object.Instantiate (Resources.Load<ShopController> ("ShopSimple"));
		shopController.MiniShopType = ShopController.MINI_SHOP_TYPE.DECORATIONS;
		shopController.VideoLockKey = key;
		shopController.IapCallback = (UnlockManager.IAP_TYPE iapType) => {
			_lockItemHandler.IapUnlock (iapType, (GameObject[] arrayLockItem) => {
				if (iapType == UnlockManager.IAP_TYPE.DECORATIONS 
					|| iapType == UnlockManager.IAP_TYPE.FULL_VERSION) {
					if (null == _listItem || _listItem.Count == 0)
						return;

					// size adds up item extents and gaps along the axis, and an item counts as
					// seen when its far edge lies inside the visible window. For example, with x
					// at -150, a width of 400, and items 100 wide with a gap of 10, item 0 ends at
					// 100 and is not seen, while item 1 ends at 210, which is inside 150 to 550,
					// so it is seen.
					float size = 0;
					float gap = 0;
					if (_isHorizontal) {
						HorizontalLayoutGroup hlGroup = GetComponent<HorizontalLayoutGroup> ();
						gap = hlGroup.spacing;
					} else {
						VerticalLayoutGroup vlGroup = GetComponent<VerticalLayoutGroup> ();
						gap = vlGroup.spacing;
					}

					RectTransform container = GetComponent<RectTransform> ().parent.GetComponent<RectTransform> ();
					// The object three levels up gives the visible window size, so the hierarchy
					// depth must stay as it is.
					RectTransform visibleContainer = GetComponent<RectTransform> ().parent.parent.parent.GetComponent<RectTransform> ();

					for (int i = 0; i < _listItem.Count; i++) {
						bool isHead = false;
						bool isLooked = false;

						if (0 == i)
							isHead = true;

						RectTransform lockItem = _listItem [i];
						if (_isHorizontal) {
							size += lockItem.sizeDelta.x;
							// Horizontal scrolling moves the container to a negative x, so the
							// value is negated here, while the vertical case uses y as it is.
							if (-container.anchoredPosition.x < size) {
								if (-container.anchoredPosition.x + visibleContainer.sizeDelta.x > size) {
									isLooked = true;
								}
							}
						} else {
							size += lockItem.sizeDelta.y;
							if (container.anchoredPosition.y < size) {
								if (container.anchoredPosition.y + visibleContainer.sizeDelta.y > size) {
									isLooked = true;
								}
							}
						}

						size += gap;
						_lockItemHandler.VideoUnlock (lockItem.gameObject, null, isLooked, isHead);
					}
				}
			});
		};

		// A successful video unlock frees only this item, treated as both seen and head.
		shopController.VideoLockCallback = (bool isUnlocked) => {
			if (!isUnlocked)
				return;
			_lockItemHandler.VideoUnlock (item.gameObject, null, true, true);
		};

		return true;
	}

	public delegate void SidebarInitDoneCallback ();
	public void InitItem (SidebarInitDoneCallback callback = null) {
		_listItem.Clear ();

		// Set position
		RectTransform containerRT = gameObject.GetComponent<RectTransform> ();
		containerRT.localPosition += new Vector3 (_containerDefaultX + _containerGapX * 0, 0, 0);

		// Get spacing
		float gapX = 0;
		float gapY = 0;
		// When the layout group controls both child width and height, item sizes are left to the
		// layout and only the checker is resized.
		bool isControlSize = false;
		if (_isHorizontal) {
			HorizontalLayoutGroup hlGroup = containerRT.GetComponent<HorizontalLayoutGroup> ();
			gapX = hlGroup.spacing;
			if (hlGroup.childControlWidth && hlGroup.childControlHeight)
				isControlSize = true;
		} else {
			VerticalLayoutGroup vlGroup = containerRT.GetComponent<VerticalLayoutGroup> ();
			gapY = vlGroup.spacing;
			if (vlGroup.childControlWidth && vlGroup.childControlHeight)
				isControlSize = true;
		}

		// Check item
		SidebarItemSetting setting = containerRT.GetComponent<SidebarItemSetting> ();
		string pathReset = setting._pathBtnReset;
		bool isNeedReset = setting._isNeedReset;
		// A prefab set on the SidebarItemSetting found on this object overrides this instance's
		// _itemPrefab.
		GameObject itemPrefab = _itemPrefab;
		if (null != setting._itemPrefab) {
			itemPrefab = setting._itemPrefab;
		}

		string iconFormat = setting._iconFormat;
		Vector3 itemScale = setting._itemScale;
		Vector3 itemPosOffset = setting._itemPosOffset;

		int count = setting._itemCount;
		if (isNeedReset)
			count += 1;

		int loadedItemCount = 0;
		Vector2 containerSize = Vector2.zero;
		for (int i = 0; i < count; i++) {
			GameObject itemObj = Object.Instantiate (itemPrefab);

			// Copies i because the lambdas capture variables, and the shared loop variable would
			// hold count by the time they run. With _itemCount 3 and no reset, i values 0 to 2
			// become indexes 1 to 3.
			int index = i;
			if (!isNeedReset)
				index += 1;

			RectTransform itemRT = itemObj.GetComponent<RectTransform> ();
			_listItem.Add (itemRT);

			itemObj.GetComponent<Toggle> ().onValueChanged.AddListener((bool isOn) => {
				// Normal mode
				itemRT.localScale = Vector3.one;

				if (!isOn)
					return;

				AudioManager.Instance.PlaySoundEffect(ResPath.SFX_ITEM_SELECTION, 1f, 0f);

				// Chech lock
				if (CheckLock(itemRT, index))
					return;
					
				// Animation mode
				itemRT.localScale = Vector3.one + new Vector3 (0.2f, 0.2f, 0f); 
				setting.OnClickEvent.Invoke (index);
			});

			itemRT.SetParent (containerRT);
			itemObj.GetComponent<Toggle> ().isOn = false;
			itemObj.GetComponent<Toggle> ().group = containerRT.GetComponent<ToggleGroup> ();

			AddLock (itemRT, index);

			Vector3 localPos = itemRT.localPosition;
			itemRT.localPosition = new Vector3 (localPos.x, localPos.y, 0);
			itemRT.localScale = itemScale;

			// The prefab must have the icon as child 0 and the checker as child 1.
			RectTransform iconRT = itemRT.GetChild (0) as RectTransform;
			RectTransform checkerRT = itemRT.GetChild(1) as RectTransform;
			UnityEngine.UI.Image iconImage = iconRT.GetComponent<UnityEngine.UI.Image> ();

			string resPath = null;
			if (isNeedReset && 0 == i) {
				resPath = pathReset;
			} else {
				resPath = string.Format (iconFormat, index);
			}

			ResManager.Instance.LoadSpriteFromPrefab (resPath, iconImage, (bool isDone) => {
				Vector2 originSize = iconImage.rectTransform.sizeDelta;
				checkerRT.sizeDelta = originSize;
				if (!isControlSize)
					itemRT.sizeDelta = originSize;

				if (_isHorizontal) {
					// The sum includes a trailing gap, so three items 100 wide with a gap of 10
					// give 330. The other dimension takes the size of the last item loaded.
					containerSize.x += itemRT.sizeDelta.x + gapX;
					containerSize.y = itemRT.sizeDelta.y;
				} else {
					containerSize.x = itemRT.sizeDelta.x;
					containerSize.y += itemRT.sizeDelta.y + gapY;
				}

				iconRT.localPosition += itemPosOffset;
				checkerRT.localPosition += itemPosOffset;

				// Counts finished loads, so the size and the callback wait for the last icon.
				loadedItemCount += 1;
				// When count is 0, no load starts, so the size is never set and the callback is
				// never invoked.
				if (loadedItemCount == count) {
					containerRT.sizeDelta = containerSize;
					if (null != callback)
						callback.Invoke ();
				}
			});
		}
	}
}
