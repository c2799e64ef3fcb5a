using System;
using UnityEngine;

/// <summary>
/// The scene's lock objects (a scene object named "LockItemHandler"). Element 0 of _arrayLockItem
/// is the level lock overlay, the rest are locked items (with UGUIDrag) that the levels purchase
/// unlocks. What is unlocked comes from UnlockManager; this only hands the objects back.
/// </summary>
public class LockItemHandler : MonoBehaviour
{
    public GameObject[] _arrayLockItem;

    void Start()
    {
        // A levels purchase made earlier keeps the items unlocked on every entry.
        if (UnlockManager.Instance.IsPurchased(UnlockManager.IAP_TYPE.LEVELS)
            || UnlockManager.Instance.IsPurchased(UnlockManager.IAP_TYPE.FULL_VERSION))
        {
            UnlockDragItems();
        }
    }

    /// <summary>
    /// Everything is unlocked only when nothing is left to buy: the full version, or every other
    /// product.
    /// </summary>
    public bool IsAllUnlock()
    {
        UnlockManager unlockManager = UnlockManager.Instance;
        if (unlockManager.IsPurchased(UnlockManager.IAP_TYPE.FULL_VERSION))
            return true;

        return unlockManager.IsPurchased(UnlockManager.IAP_TYPE.LEVELS)
            && unlockManager.IsPurchased(UnlockManager.IAP_TYPE.DECORATIONS)
            && unlockManager.IsPurchased(UnlockManager.IAP_TYPE.NO_ADS);
    }

    /// <summary>
    /// Shows or hides the level lock overlay (element 0).
    /// </summary>
    public void SetLevelLockActive(bool isActive)
    {
        GameObject levelLock = GetLevelLock();
        if (null != levelLock)
            levelLock.SetActive(isActive);
    }

    /// <summary>
    /// After a purchase: hands back the lock objects for the caller to open (element 0 the level
    /// lock). A purchase that was not recorded as paid hands back null.
    /// </summary>
    public void IapUnlock(UnlockManager.IAP_TYPE iapType, Action<GameObject[]> callback)
    {
        GameObject[] arrayLockItem = null;
        if (UnlockManager.Instance.IsPurchased(iapType))
        {
            arrayLockItem = (null != _arrayLockItem) ? _arrayLockItem : new GameObject[0];
        }

        if (null != callback)
            callback(arrayLockItem);
    }

    /// <summary>
    /// After a watched video that unlocked this level: hands back the level lock (element 0) for
    /// the caller to hide before it starts the level.
    /// </summary>
    public void VideoUnlockScene(Action<GameObject> callback)
    {
        GameObject levelLock = GetLevelLock();
        if (null == levelLock)
        {
            Debug.LogWarning("LockItemHandler: no level lock (element 0) in this scene");
            return;
        }

        if (null != callback)
            callback(levelLock);
    }

    /// <summary>
    /// Removes a sidebar item's "ItemLock" child at once, so the item is selectable. The head item
    /// of an unlock plays the unlock sound if it is in view; callback (may be null) runs after.
    /// </summary>
    public void VideoUnlock(GameObject item, Action callback, bool isLooked, bool isHead)
    {
        if (null != item)
        {
            Transform itemLock = item.transform.Find("ItemLock");
            if (null != itemLock)
            {
                // Immediate, so the item's lock check no longer finds it.
                DestroyImmediate(itemLock.gameObject);
            }

            if (isHead && isLooked)
                AudioManager.Instance.PlaySoundEffect(ResPath.SFX_UNLOCK);
        }

        if (null != callback)
            callback();
    }

    private GameObject GetLevelLock()
    {
        if (null == _arrayLockItem || _arrayLockItem.Length == 0)
            return null;
        return _arrayLockItem[0];
    }

    private void UnlockDragItems()
    {
        if (null == _arrayLockItem)
            return;

        for (int i = 1; i < _arrayLockItem.Length; i++)
        {
            if (null == _arrayLockItem[i])
                continue;

            UGUIDrag drag = _arrayLockItem[i].GetComponent<UGUIDrag>();
            if (null != drag)
            {
                drag.SetItemLock(null);
                drag.IsCanDrag = true;
            }
        }
    }
}
