/*
 * Shows floating text. A pooled TextMesh is spawned at a point, tweened to a target, faded out
 * over the last fifth of its time and then recycled. The static Move overloads all forward to the
 * single instance set in Awake, so a MovingText must be in the scene and awake before they are
 * called.
 */
using System.Collections;
using Assets.Dranolio.PanObjectPool;
using UnityEngine;

public class MovingText : MonoBehaviour 
{
    private static MovingText instance;

    [SerializeField]
	private TextMesh prefabText;

    private void Awake()
    {
        instance = this;
    }

	public static void Move(Vector2 from, Color color, string text)
	{
		// By default the text moves one unit up over one second, with no delay.
		instance.StartCoroutine(instance.MoveAsync(from , from + Vector2.up, color, text,1, 0));
	}
    public static void Move(Vector2 from, Color color, string text, float duration)
    {
        instance.StartCoroutine(instance.MoveAsync(from, from + Vector2.up, color, text, duration, 0));
    }
    public static void Move(Vector2 from, Vector2 to, Color color, string text, float duration)
    {
        instance.StartCoroutine(instance.MoveAsync(from, to, color, text, duration, 0));
    }
    public static void Move(Vector2 from, Vector2 to, Color color, string text, float duration, float delay)
    {
        instance.StartCoroutine(instance.MoveAsync(from, to, color, text, duration, delay));
    }

    private IEnumerator MoveAsync(Vector2 from,Vector2 to, Color color, string text, float duration, float delay)
	{
		if (delay > 0)
		{
			yield return new WaitForSeconds(delay);
		}
        var mesh = prefabText.Spawn();
		mesh.text = text;
		mesh.transform.position = from;
		mesh.transform.localScale = new Vector3(0.005f, 0.005f, 0.005f);

		mesh.color = color;
		LeanTween.move(mesh.gameObject, to, duration);
		// The fade covers the last 20%: a duration of 2 gives a 0.4 s fade starting at 1.6 s.
		var fadeTime = duration * 0.2f;
		LeanTween.value(mesh.gameObject, (v) =>
		{
			var c = mesh.color;
			c.a = v;
			mesh.color = c;
		}, 1f, 0f, fadeTime).setDelay(duration - fadeTime);

		yield return new WaitForSeconds(duration);
        // The mesh is recycled only after the full duration, when the move and the fade have
        // ended.
        PanObjectPoolManager.Recycle(mesh);
	}
}
