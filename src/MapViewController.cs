using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Positions the character on the map, walks it between spots and plays the spot reveal animations.
/// </summary>
public class MapViewController : MonoBehaviour {
	/// <summary>
	/// Static so it survives scene reloads; -1 means not yet recorded, and it is set only once.
	/// </summary>
	private static int _lastLevelIndex = -1;

	public Transform _spots;
	
	List<Transform> _listSpot = new List<Transform>();
	
	public Transform _role;
	private int _roleStandingEntry;
	public Vector2 _offsetRoleToSpot = Vector2.zero;
	
	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void Init() {
		InitArraySpot();
		UpdateRolePos();
	}
	
	void InitArraySpot() {
		_listSpot.Clear();
		// Expects children named Spot1 to Spot8 under _spots; a missing one fails on the next
		// line.
		for (int i = 1; i < 9; i++) {
			Transform spot = _spots.Find("Spot" + i);
			spot.gameObject.SetActive(false);
			_listSpot.Add(spot);
		}
		
		// Calculate offset
		_offsetRoleToSpot.x = _role.localPosition.x - _listSpot[0].localPosition.x;
		// Offset from the first spot is reused for every spot, so all spots share one standing
		// position relative to the character.
		_offsetRoleToSpot.y = _role.localPosition.y - _listSpot[0].localPosition.y;
		
		if (_lastLevelIndex == -1) {
			_lastLevelIndex = GameManager.Instance.CurrentLevelIndex;
		}
	}
	
	// First time enter entry scene
	void UpdateRolePos() {
		// MapRoleIndex must be 0 to 7 or the list lookup throws.
		_roleStandingEntry = GameManager.Instance.MapRoleIndex;
		
		Transform spot = _listSpot[_roleStandingEntry];
		float posX = spot.localPosition.x + _offsetRoleToSpot.x;
		float posY = spot.localPosition.y + _offsetRoleToSpot.y;
		_role.localPosition = new Vector3(posX, posY, 0);
		
		// Hidden here and shown later by ShowAllSpot so it can animate in.
		_role.gameObject.SetActive(false);
	}
	
	/**
	 * Anim
	 */
	public void ShowAllSpot(CallbackType.CallbackV callback = null) {
		// Prepare delay time
		float durationItem = 0.15f;

		// All spot show
		Sequence mySequence = DOTween.Sequence();
		// Each spot pops in after the previous one, each step 0.01s shorter: 0.15, 0.14, ... 0.08s
		// for eight spots.
		mySequence.AppendInterval(0.2f);
		for (int i = 0; i < _listSpot.Count; i++) {
			Transform spot = _listSpot[i];
			mySequence.AppendCallback(() => {
				spot.gameObject.SetActive(true);
			});
			mySequence.Append(spot.DOScale(0f, durationItem).From().SetEase(Ease.OutBack).OnStart(()=>{
				AudioManager.Instance.PlaySoundEffect(ResPath.SFX_TOOLBAR_ENTER, 1f, 0f);
			}));
			durationItem -= 0.01f;
		}
		
		// Role enter
		mySequence.AppendCallback(() => {
			_role.gameObject.SetActive(true);
		});
		float roleOriPosY = _role.localPosition.y;
		// Drops in from one unit above its current height, using the duration left after the spot
		// loop (0.07s for eight spots).
		mySequence.Append(_role.DOLocalMoveY(roleOriPosY + 1f, durationItem).From().SetEase(Ease.OutBack).OnStart(()=>{
			AudioManager.Instance.PlaySoundEffect(ResPath.SFX_TOOLBAR_ENTER, 1f, 0f);
		}));
		
		// A level index above the one first recorded plays an unlock pop on that level's spot,
		// which is at list index level minus one. After level 8 the index is 9, past the last
		// spot: there is no spot to unlock then.
		if (GameManager.Instance.CurrentLevelIndex > _lastLevelIndex && GameManager.Instance.CurrentLevelIndex <= _listSpot.Count) {
			mySequence.AppendInterval(0.3f);
			mySequence.AppendCallback(()=>{
				// Unlock new scene
				Transform spot = _listSpot[GameManager.Instance.CurrentLevelIndex - 1];
				Tween unlockTween = spot.DOScale(0f, 0.6f).From().SetEase(Ease.OutBack).OnStart(()=>{
					AudioManager.Instance.PlaySoundEffect(ResPath.SFX_UNLOCK, 1f, 0f);
					
					// Set style
					spot.Find("StateOn").GetComponent<SpriteRenderer>().enabled = true;
					spot.Find("StateOff").GetComponent<SpriteRenderer>().enabled = false;
				});
				
			});
		}
	}
	
	public void RoleWalkToSpot(int spotIndex, CallbackType.CallbackV callback = null) {
		// An index past the spots, such as SHOP (20) or NONE (100), skips walking and calls back
		// at once.
		if (spotIndex >= _listSpot.Count) {
			if (callback != null) {
				callback();
			}
			return;
		}
		
		// Saved before the walk starts, so the stored index is the target even if the walk is
		// interrupted.
		GameManager.Instance.MapRoleIndex = spotIndex;
		
		float posZ = _role.localPosition.z;
		
		float moveTime = 0.5f; // Half second an item
		Transform spot = _listSpot[spotIndex];
		
		// Do animation of number 
		Transform number = spot.Find("Number");
		float spotNumberY = number.localPosition.y;
		Sequence mySequenceNumber = DOTween.Sequence();
		// Bounces the number up 0.3 three times in yoyo, then snaps it back to its stored height.
		mySequenceNumber.Append(number.DOLocalMoveY(0.3f, 0.15f).SetRelative().SetLoops(3, LoopType.Yoyo));
		mySequenceNumber.Append(number.DOLocalMoveY(spotNumberY, 0.15f));
		
		Sequence mySequence = DOTween.Sequence();
		
		// Walks through every spot in between, one half-second linear hop per spot.
		if (_roleStandingEntry > spotIndex) {
			// Minus, Go back
			for (int i = _roleStandingEntry - 1; i >= spotIndex; i--) {
				Transform spotItem = _listSpot[i];
				
				float posX = spotItem.localPosition.x + _offsetRoleToSpot.x;
				float posY = spotItem.localPosition.y + _offsetRoleToSpot.y;
				
				mySequence.Append(_role.DOLocalMove(new Vector3(posX, posY, posZ), moveTime).SetEase(Ease.Linear));
				
			}
		} else if (_roleStandingEntry < spotIndex) {
			// Plus, Go forward
			for (int i = _roleStandingEntry + 1; i <= spotIndex; i++) {
				Transform spotItem = _listSpot[i];
				
				float posX = spotItem.localPosition.x + _offsetRoleToSpot.x;
				float posY = spotItem.localPosition.y + _offsetRoleToSpot.y;
				
				mySequence.Append(_role.DOLocalMove(new Vector3(posX, posY, posZ), moveTime).SetEase(Ease.Linear));
			}
		}
		
		// With no hops this callback fires at once, so walking to the current spot still
		// continues.
		mySequence.AppendCallback(()=>{
			_roleStandingEntry = spotIndex;
			
			// Do an other action in other place
			if (callback != null) {
				callback();
			}
		});
		
	}
}
