/*
 * Flies a bat across the level when LevelController raises BatTriggered. It plays its sound, bobs
 * between y and y + 1, and moves left to x = -50. StopBat makes it ignore triggers until StartBat.
 * A character restart cancels the flight and parks the bat at x = -50 at its first height.
 */
using Assets.Scripts;
using Assets.Scripts.Controllers;
using UnityEngine;

public class BatController : MonoBehaviour
{
	private float _initialY;
	private bool _disabled;
	private AudioSource _audioSource;

	private void OnEnable()
	{
		// 0 means not yet captured, so the height is taken on the first enable.
		if (_initialY == 0)
		{
			_initialY = transform.position.y;
		}
		QuadaLia.Instance.LevelController.BatTriggered += MoveBats;
		QuadaLia.StopBat += StopBat;
		QuadaLia.StartBat += StartBat;
		_disabled = false;
		Assets.Scripts.Controllers.CharacterController.CharacterRestarted += CharacterControllerOnCharacterRestarted;
		_audioSource = GetComponent<AudioSource>();
	}

	private void StartBat()
	{
		_disabled = false;
	}

	private void StopBat()
	{
		_disabled = true;
	}

	private void CharacterControllerOnCharacterRestarted()
	{
		LeanTween.cancel(gameObject);
		_audioSource.Stop();		
		transform.position = new Vector3(-50, _initialY);
	}

	private void OnDisable()
	{
		LeanTween.cancel(gameObject);
		if (_audioSource != null)
		{
			_audioSource.Stop();
		}
		Assets.Scripts.Controllers.CharacterController.CharacterRestarted -= CharacterControllerOnCharacterRestarted;
		if (QuadaLia.Instance != null && QuadaLia.Instance.LevelController != null)
		{
			QuadaLia.Instance.LevelController.BatTriggered -= MoveBats;
		}
		QuadaLia.StopBat -= StopBat;
		QuadaLia.StartBat -= StartBat;
	}

	private void MoveBats(float x, float y)
	{
		if (_disabled)
		{
			return;
		}
		_audioSource.Play();
		LeanTween.cancel(gameObject);
		// Bobs between y and y + 1, 0.2 s each way, until cancelled.
		LeanTween.moveY(gameObject, y + 1, 0.2f).setFrom(y).setLoopPingPong();
		var distance = x + 70;
		// Speed is 10 units per second: it starts 20 units ahead of the trigger, so from x = 30
		// the distance is 100 and the flight lasts 10 s.
		LeanTween.moveX(gameObject, -50, distance / 10).setFrom(x + 20);
	}
}
