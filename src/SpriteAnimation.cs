/*
 * Plays a looping list of sprites, each held for its own duration, while isActive is true. Pause
 * stops it and ResetAndPlay restarts from the first entry.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public sealed class SpriteAnimation : MonoBehaviour
{
	public List<SpriteAnimationEntry> Frames;
	private int index;
	private float currentTime;
	private SpriteRenderer spriteRenderer;
	public bool isActive = true;

	private void Awake ()
	{
		spriteRenderer = GetComponent<SpriteRenderer> ();
	}

	public void Update ()
	{
		if (!isActive)
			return;

		currentTime += Time.deltaTime;
		// Steps at most one frame per Update and drops leftover time: with 0.133 s entries and
		// 0.05 s updates, it advances on the third update at 0.15 s.
		if (currentTime > Frames [index].Duration) {
			index++;
			currentTime = 0;

			if (index >= Frames.Count)
				index = 0;

			spriteRenderer.sprite = Frames [index].Frame;
		}
	}

	public void ResetAndPlay ()
	{
		// The shown sprite is not changed here; frame 0 is drawn only when playback wraps back to
		// it.
		index = 0;
		currentTime = 0;
		isActive = true;
	}

	public void Pause ()
	{
		isActive = false;
	}
}

[System.Serializable]
public class SpriteAnimationEntry
{
	public Sprite Frame;
	public float Duration = 0.133f;
}
