/*
 * Each click punch-scales the object for 0.75 seconds and plays sound at its position. The stored
 * tween id lets a repeat click cancel the running punch first.
 */
using Tiger.Audio;
using Tiger.Util;
using UnityEngine;

public class ClickablePlaySound : MonoBehaviour
{
	public AudioEvent sound;
	public AudioSource audioSourcePrefab;
	
	private void OnMouseDown()
	{
		PunchAndPlaySound();
	}

	int _tween = 0;
	private void PunchAndPlaySound()
	{
		LeanTween.cancel(_tween);
		transform.localScale = Constants.V3.one;
		_tween = LeanTween.scale(gameObject, Constants.V3.one*1.5f, 0.75f).setEase(LeanTweenType.punch).id;
		sound.PlayAtPoint(transform.position, audioSourcePrefab, 0f);
	}
}
