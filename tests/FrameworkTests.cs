/*
 * Checks two small pieces: the tutorial Trigger's conditions just inside and just past their
 * bounds, and MovingText reusing the same TextMesh after its text has finished.
 */
using System.Linq;
using Assets.Scripts.Tutorial;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;

public class FrameworkTests
{
	[Fact]
	public void TutorialTriggersFireOnlyPastTheirBounds()
	{
		// Every case uses Amount1 2, Amount2 5 and a 10 × 10 rectangle at the origin; only
		// position, time and death count vary.
		bool Check(TriggerType type, float x, float y, float t, int death) =>
			new Trigger { Type = type, Amount1 = 2, Amount2 = 5, Rect = new Rect(0, 0, 10, 10) }.Check(x, y, t, death);

		// Duration fires only past Amount1: at 2 seconds it does not, at 2.1 it does.
		Assert.Equal(new[] { false, true }, new[] { Check(TriggerType.Duration, 0, 0, 2, 0), Check(TriggerType.Duration, 0, 0, 2.1f, 0) });
		// Past the time while still short of the distance.
		Assert.Equal(new[] { true, false, false }, new[] { Check(TriggerType.DurationAndDistance, 4, 0, 3, 0),
			Check(TriggerType.DurationAndDistance, 5, 0, 3, 0), Check(TriggerType.DurationAndDistance, 4, 0, 2, 0) });
		// Time and deaths are ignored; x = 2 is not past Amount1, x = 3 is.
		Assert.Equal(new[] { false, true }, new[] { Check(TriggerType.HorizontalDistance, 2, 0, 9, 9), Check(TriggerType.HorizontalDistance, 3, 0, 0, 0) });
		// Fires only when x is past 2 and y stays below 5.
		Assert.Equal(new[] { true, false, false }, new[] { Check(TriggerType.HorizontalVerticalDistance, 3, 4, 0, 0),
			Check(TriggerType.HorizontalVerticalDistance, 3, 5, 0, 0), Check(TriggerType.HorizontalVerticalDistance, 2, 4, 0, 0) });
		// Only a point strictly inside the rectangle fires; its edges at 0 and 10 and the point at
		// 11 do not.
		Assert.Equal(new[] { true, false, false, false }, new[] { Check(TriggerType.DistanceRect, 5, 5, 0, 0),
			Check(TriggerType.DistanceRect, 0, 5, 0, 0), Check(TriggerType.DistanceRect, 5, 10, 0, 0), Check(TriggerType.DistanceRect, 11, 5, 0, 0) });
		// Fires once deaths reach Amount1, 2, and stays fired for more.
		Assert.Equal(new[] { false, true, true }, new[] { Check(TriggerType.Death, 9, 9, 9, 1), Check(TriggerType.Death, 0, 0, 0, 2), Check(TriggerType.Death, 0, 0, 0, 3) });
	}

	[Fact]
	public void MovingTextReusesItsRecycledTextMesh()
	{
		TestGame.Boot();
		Assert.True(GameHost.RunUntil(() => TestGame.Logged("Starting level 1")));
		var movingText = new GameObject("MovingText");
		movingText.AddComponent<MovingText>();
		// The snapshot lets the text's own TextMesh be picked out as the one new object.
		TextMesh[] before = Object.FindObjectsOfType<TextMesh>();

		MovingText.Move(Vector2.zero, Color.yellow, "+1", 0.5f);
		Engine.Step();
		TextMesh first = Object.FindObjectsOfType<TextMesh>().Except(before).Single();
		Assert.Equal("+1", first.text);
		Engine.RunSeconds(1f);
		// After a second, past the 0.5-second duration, the text is hidden rather than destroyed.
		Assert.False(first.gameObject.activeSelf);

		MovingText.Move(new Vector2(3, 0), Color.yellow, "+2", 0.5f);
		Engine.Step();
		TextMesh second = Object.FindObjectsOfType<TextMesh>().Except(before).Single();
		// The second text reuses the same TextMesh, with its text and colour replaced.
		Assert.Same(first, second);
		Assert.Equal("+2", second.text);
		Assert.Equal(Color.yellow, second.color);
	}
}
