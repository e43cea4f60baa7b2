using System;
using UnityEngine;
using Xunit;

public class XsuiTests : IDisposable
{
	public XsuiTests()
	{
		EngineLoop.Reset();
	}

	public void Dispose()
	{
		EngineLoop.Reset();
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	// An emoticon in random mode: SetEmotion switches its state to Show, the Show state turns
	// itself off after its time, and its disable message hides the emoticon image.
	[Fact]
	public void EmoticonShowStateHidesItselfAndTheImage()
	{
		GameObject root = new GameObject("Emoticon");
		root.SetActive(false);
		UIEmoticon emoticon = root.AddComponent<UIEmoticon>();
		emoticon.imgEmotion = Child(root, "img").AddComponent<UISprite>();
		GameObject stateObject = Child(root, "State");
		emoticon.state = stateObject.AddComponent<XSUIState>();
		GameObject none = Child(stateObject, "None");
		GameObject show = Child(stateObject, "Show");
		show.AddComponent<AutoDeactiveTime>().time = 0.5f;
		UIButtonActivateMessage message = show.AddComponent<UIButtonActivateMessage>();
		message.target = root;
		message.functionName = "OnDisableShowState";
		emoticon.randomEmoticon = true;
		emoticon.minChangeTime = emoticon.maxChangeTime = 100f;
		emoticon.emotion = EEmoticon.ANGRY;

		root.SetActive(true);
		Assert.True(show.activeSelf);
		Assert.False(none.activeSelf);
		Assert.Same(show, emoticon.state.GetActive());
		Assert.Equal("feel_angry", emoticon.imgEmotion.spriteName);
		Assert.True(emoticon.imgEmotion.gameObject.activeSelf);

		EngineLoop.RunFrames(30);
		Assert.False(show.activeSelf);
		Assert.Null(emoticon.state.GetActive());
		Assert.False(emoticon.imgEmotion.gameObject.activeSelf);
	}

	// SetActive shows one child only and returns it; an unknown name (or "") hides them all;
	// enableActive is the child shown when the state object is enabled again.
	[Fact]
	public void StateShowsOneChildAndRestoresEnableActive()
	{
		GameObject root = new GameObject("State");
		XSUIState state = root.AddComponent<XSUIState>();
		GameObject a = Child(root, "A");
		GameObject b = Child(root, "B");

		Assert.Same(b, state.SetActive("B"));
		Assert.False(a.activeSelf);
		Assert.True(b.activeSelf);

		Assert.Null(state.SetActive(""));
		Assert.False(a.activeSelf || b.activeSelf);
		Assert.Null(state.GetActive());

		state.enableActive = a;
		root.SetActive(false);
		root.SetActive(true);
		Assert.Same(a, state.GetActive());
		Assert.False(b.activeSelf);
	}

	// The bar stops full when the target is past the maximum and reports its arrival, so the
	// receiver can start the next level from the leftover.
	[Fact]
	public void AnimatedSliderStopsFullAndReports()
	{
		GameObject go = new GameObject("slider");
		go.AddComponent<UISlider>();
		XSUIAnimatedSlider slider = go.AddComponent<XSUIAnimatedSlider>();
		SliderReceiver receiver = new GameObject("receiver").AddComponent<SliderReceiver>();
		slider.eventReceiver = receiver.gameObject;
		slider.functionName = "OnArrived";

		slider.Setup(80, 100, 130);
		Assert.Equal(0.8f, slider.slider.sliderValue, 3);
		slider.Play();
		Assert.True(EngineLoop.RunUntil(() => receiver.arrivals == 1, 60));
		Assert.Equal(1f, slider.slider.sliderValue, 3);
		Assert.False(slider.enable);

		slider.Setup(0, 100, 30);
		slider.Play();
		Assert.True(EngineLoop.RunUntil(() => receiver.arrivals == 2, 60));
		Assert.Equal(0.3f, slider.slider.sliderValue, 3);
	}
}

public class SliderReceiver : MonoBehaviour
{
	public int arrivals;

	void OnArrived(XSUIAnimatedSlider slider)
	{
		arrivals++;
	}
}
