/*
 * Drives the scene state machine and the AutoHide timer through the engine's frame loop.
 * RecordingState writes every enter, leave and update into one static list that all instances
 * share. The constructor resets the menu game and clears that list before each test, and parallel
 * execution is turned off for the assembly because the log and the game state are static.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A state that records when it is entered and left.</summary>
public class RecordingState : SceneState
{
	/// <summary>
	/// Every instance in every test writes here, so the list has to be cleared before each test,
	/// and tests must not run at the same time.
	/// </summary>
	public static List<string> log = new List<string>();
	public override void OnEnter() { log.Add("enter " + name); }
	public override void OnLeave() { log.Add("leave " + name); }
	/// <summary>
	/// The state logs itself before the base update runs, so a parent's entry comes before its
	/// current child's: "update Root" and then "update B".
	/// </summary>
	public override void OnUpdate() { log.Add("update " + name); base.OnUpdate(); }
	public BaseState Current { get { return mStateCurrent; } }
}

/// <summary>The menu's state machine and a timed component, through the frame loop.</summary>
public class EngineTests
{
	/// <summary>
	/// xUnit builds a new instance for each test, so this reset runs before every test.
	/// </summary>
	public EngineTests()
	{
		MenuGame.Fresh();
		RecordingState.log.Clear();
	}

	[Fact]
	public void ChangeToStateLeavesTheOldStateAndToStateLastGoesBack()
	{
		var root = new GameObject("Root").AddComponent<RecordingState>();
		var a = root.AddChild<RecordingState>(new GameObject("A"));
		var b = root.AddChild<RecordingState>(new GameObject("B"));
		Engine.Frame();

		// A is entered twice before B. The ToStateLast calls below go back to A and then to null,
		// so the history holds only one A.
		root.ChangeToState(a);
		root.ChangeToState(a);
		root.ChangeToState(b);
		RecordingState.log.Clear();
		root.OnUpdate();
		Assert.Equal(new[] { "update Root", "update B" }, RecordingState.log);

		RecordingState.log.Clear();
		root.ToStateLast();
		Assert.Same(a, root.Current);
		root.ToStateLast();
		Assert.Null(root.Current);
		// Going back past the first state leaves A and enters nothing in its place.
		Assert.Equal(new[] { "leave B", "enter A", "leave A" }, RecordingState.log);
	}

	[Fact]
	public void AddChildReusesTheComponentOnThePanel()
	{
		var panel = new GameObject("Panel");
		var placed = panel.AddComponent<RecordingState>();
		var root = new GameObject("Root").AddComponent<RecordingState>();
		// AddChild returns the component already on the panel, and no second one is added.
		Assert.Same(placed, root.AddChild<RecordingState>(panel));
		Assert.Single(panel.GetComponents<RecordingState>());
	}

	[Fact]
	public void AutoHideHidesItsObjectAfterItsLifeTimeOnTheGameClock()
	{
		var go = new GameObject("Tip");
		go.AddComponent<AutoHide>().m_lifeTime = 1f;
		Engine.Seconds(0.9f);
		Assert.True(go.activeSelf);
		// With timeScale at 0 a second passes without counting toward the life time. The hide
		// comes only when the counted time reaches 1.1 s, which is past the 1 s life time.
		Time.timeScale = 0f;
		Engine.Seconds(1f);
		Assert.True(go.activeSelf);
		Time.timeScale = 1f;
		Engine.Seconds(0.2f);
		Assert.False(go.activeSelf);
	}
}
