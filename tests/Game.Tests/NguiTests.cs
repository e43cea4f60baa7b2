/*
 * Tints a sprite and its child label red through one color tween on their root, with ignoreAlpha
 * set, and runs frames until the tween disables itself; each widget must keep its own alpha, and
 * the finish callback must reach the root's receiver once.
 */
using UnityEngine;
using Xunit;

public class NguiTests
{
	class Receiver : MonoBehaviour
	{
		public int finished;

		void OnTintDone(UITweener tween)
		{
			finished++;
		}
	}

	[Fact]
	public void TweenColorChildrenWithIgnoreAlphaTintsEveryWidgetButKeepsItsAlpha()
	{
		EngineLoop.Reset();
		GameObject root = new GameObject("root");
		GameObject spriteGo = new GameObject("sprite");
		spriteGo.transform.parent = root.transform;
		UISprite sprite = spriteGo.AddComponent<UISprite>();
		sprite.alpha = 0.5f;
		GameObject labelGo = new GameObject("label");
		labelGo.transform.parent = spriteGo.transform;
		UILabel label = labelGo.AddComponent<UILabel>();
		label.alpha = 0.25f;
		Receiver receiver = root.AddComponent<Receiver>();

		TweenColorChildren tween = TweenColorChildren.Begin(root, 0.5f, Color.red);
		// Set before any frame runs, so the alphas 0.5 and 0.25 survive while red's alpha of 1 is
		// dropped.
		tween.ignoreAlpha = true;
		tween.eventReceiver = root;
		tween.callWhenFinished = "OnTintDone";

		Assert.True(EngineLoop.RunUntil(() => !tween.enabled, 100));
		Assert.Equal(new Color(1f, 0f, 0f, 0.5f), sprite.color);
		Assert.Equal(new Color(1f, 0f, 0f, 0.25f), label.color);
		Assert.Equal(1, receiver.finished);
	}
}
