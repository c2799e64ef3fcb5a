/*
 * Plays the clip at a given index through AudioManager, ignoring indices past the array end.
 */
using UnityEngine;

public class SpineAudioHandler : MonoBehaviour {
	public AudioClip[] _arrayVO;

	void Start () {
	}

	void Update () {
	}

	public void PlayVO(int index = 0) {
		if (null == _arrayVO || _arrayVO.Length == 0 || index >= _arrayVO.Length) {
			return;
		}
		AudioManager.Instance.PlaySoundEffect (_arrayVO [index]);
	}
}
