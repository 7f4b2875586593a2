using System;
using System.Collections.Generic;
using GameEntities;
using UnityEngine;
using Xunit;

// The widgets built as the game builds them (its prefabs, the class's own Create, a component on a label), driven by frames.
public class WidgetTests
{
	// The game's modes call ManualUpdate on their timer once a frame.
	static void Drive(UITimer timer, float seconds)
	{
		for (int i = 0; i < Mathf.RoundToInt(seconds * 60); i++)
		{
			Host.Step();
			timer.ManualUpdate();
		}
	}

	[Fact]
	public void ConfirmDialogAnswersThroughItsButtonsAndEscape()
	{
		GameHarness.Boot();
		UIConfirm dialog = UIConfirm.Instance;
		Assert.NotNull(dialog);
		var answers = new List<bool>();

		Generator.UI.Confirm(answers.Add, "Buy", "Sure?", "Yes", "Cancel");
		Assert.True(dialog.Visibility && !UIManager.instance.AllowListeners);
		Assert.False(UIManager.Tap("confirm_ok"));
		GameHarness.Tap("confirm_no");
		Assert.False(dialog.Visibility || !UIManager.instance.AllowListeners);
		Generator.UI.Confirm(answers.Add, "Buy", "Sure?", "Yes", "Cancel");
		GameHarness.Tap("confirm_yes");
		Generator.UI.Confirm(answers.Add, "Exit?", "Sure?", "Yes", "No");
		GameHarness.Key(KeyCode.Escape);
		Assert.Equal(new[] { false, true, false }, answers);
		Assert.False(dialog.Visibility);

		// A message with a picture: only the OK-only button, and the plain action runs once.
		int closed = 0;
		float width = dialog.background.localScale.x;
		Texture2D screenshot = new Texture2D(4, 4);
		Generator.UI.Confirm(() => closed++, "Level 2 Unlocked!", screenshot, Vector2.zero, "OK");
		Assert.True(dialog.image.renderer.material.mainTexture == screenshot && dialog.background.localScale.x == 0.18f);
		Assert.False(UIManager.Tap("confirm_yes"));
		GameHarness.Tap("confirm_ok");
		Assert.Equal(1, closed);

		// A multi answer replaces the others and takes the picture away: 2 for OK, as for a controller's
		// Select; once hidden, the dialog answers no further press.
		var multi = new List<int>();
		Generator.UI.Confirm(answers.Add, "Pick", "", "Yes", "No");
		dialog.SetMultiEventDelegate(multi.Add);
		Assert.Equal(width, dialog.background.localScale.x);
		GameHarness.Tap("confirm_yes");
		Generator.UI.Confirm(answers.Add, "Pick", "", "Yes", "No");
		dialog.SetMultiEventDelegate(multi.Add);
		GameHarness.Key(KeyCode.JoystickButton0);
		GameHarness.Key(KeyCode.JoystickButton0);
		Assert.Equal(new[] { 2, 2 }, multi);
		Assert.Equal(3, answers.Count);

		// The info box shows its text, runs the action a frame later and goes away.
		int ran = 0;
		Generator.UI.Info("Restoring purchases", () => ran++);
		Assert.True(UIConfirmInfo.Instance.Visibility && UIConfirmInfo.Instance.bodyText.Text == "Restoring purchases");
		GameHarness.Frames(2);
		Assert.False(ran != 1 || UIConfirmInfo.Instance.Visibility);
	}

	[Fact]
	public void CountDownCompletesOnceAndIsRemovedByCancelOrALoad()
	{
		GameHarness.Boot();
		int done = 0;
		// Before any countdown, a cancel has nothing to do.
		UICountDown.CancelTimer();
		UICountDown.Create(2f, () => done++, EZScreenPlacement.HORIZONTAL_ALIGN.SCREEN_LEFT, EZScreenPlacement.VERTICAL_ALIGN.SCREEN_BOTTOM);
		UICountDown countDown = UICountDown.Instance;
		EZScreenPlacement place = countDown.GetComponent<EZScreenPlacement>();
		SpriteText text = countDown.GetComponent<SpriteText>();
		Assert.True(place.relativeTo.horizontal == EZScreenPlacement.HORIZONTAL_ALIGN.SCREEN_LEFT && text.anchor == SpriteText.Anchor_Pos.Lower_Left && place.screenPos.y == 10f);

		GameHarness.Seconds(1f);
		Assert.Equal("1", text.Text);
		Assert.InRange(countDown.GetTimeLeft(), 0.9f, 1.1f);
		GameHarness.Seconds(1.1f);
		Assert.True(done == 1 && countDown == null);

		UICountDown.Create(30f, () => done++);
		countDown = UICountDown.Instance;
		UICountDown.CancelTimer();
		GameHarness.Frames(2);
		Assert.True(done == 2 && countDown == null);

		// A mode change (a load) removes it without completing it.
		UICountDown.Create(30f, () => done++);
		countDown = UICountDown.Instance;
		GameHarness.Machine.Mode = new GameModeMainMenu(LevelInfo.Current, ChampionshipInfo.Current);
		GameHarness.Frames(2);
		Assert.True(done == 2 && countDown == null);
	}

	[Fact]
	public void TimersCountToTheirTargetAndStop()
	{
		Host.Reset();
		UITimerCountDown down = new GameObject("timer", typeof(SpriteText), typeof(UITimerCountDown)).GetComponent<UITimerCountDown>();
		var events = new List<UITimerEventEnum>();
		down.AddDelegate(events.Add);
		down.StartTimer(5);
		Assert.Equal(new[] { UITimerEventEnum.Started }, events);
		Drive(down, 1.5f);
		Assert.Equal("00:03", down.TimerText.Text);
		down.Add(10);
		Drive(down, 0.1f);
		Assert.Equal("00:13", down.TimerText.Text);
		// Taking time away never leaves less than min seconds from now.
		down.Subtract(20, 2);
		Assert.Equal(3, down.TargetTime);
		Drive(down, 3f);
		Assert.True(down.Stopped && down.State == UITimerEventEnum.Stopped);
		Assert.Equal(new[] { UITimerEventEnum.Started, UITimerEventEnum.Stopped }, events);
		Assert.Equal("00:00", down.TimerText.Text);

		UITimerCountUp up = new GameObject("lap", typeof(SpriteText), typeof(UITimerCountUp)).GetComponent<UITimerCountUp>();
		SpriteText upText = up.GetComponent<SpriteText>();
		up.StartTimer(3);
		Assert.False(up.Stopped);
		Drive(up, 1.5f);
		Assert.StartsWith("01:", upText.Text);
		Assert.InRange(up.CurrentTime, 1.4f, 1.6f);
		Drive(up, 2f);
		Assert.True(up.Stopped);
	}

	[Fact]
	public void CountersRollToTheirTargetAndReportOnce()
	{
		Host.Reset();
		UINumber number = new GameObject("power", typeof(SpriteText), typeof(UINumber)).GetComponent<UINumber>();
		SpriteText numberText = number.GetComponent<SpriteText>();
		number.SetNumber(350);
		GameHarness.Frames(1);
		Assert.Equal("350", numberText.Text);
		int numberDone = 0;
		number.numberFinished = () => numberDone++;
		number.Number = 100;
		GameHarness.Frames(3);
		Assert.InRange(int.Parse(numberText.Text), 101, 349);
		GameHarness.Seconds(0.5f);
		Assert.True(numberText.Text == "100" && numberDone == 1);
		// A few units up, each frame's step is below 1 and still counts.
		number.Number = 105;
		GameHarness.Seconds(0.5f);
		Assert.Equal("105", numberText.Text);

		UICashCustom cash = new GameObject("winnings", typeof(SpriteText), typeof(UICashCustom)).GetComponent<UICashCustom>();
		SpriteText cashText = cash.GetComponent<SpriteText>();
		Assert.Equal("$0", cashText.Text);
		int cashDone = 0;
		cash.cashFinished = () => cashDone++;
		cash.SetCash(5000, 2);
		GameHarness.Seconds(0.5f);
		Assert.True(cashText.Text.StartsWith("2x $") && cashText.Text != "2x $5,000");
		GameHarness.Seconds(0.6f);
		Assert.True(cashText.Text == "2x $5,000" && cashDone == 1);
		// Finish jumps to the target in the same frame.
		cash.SetCash(8000, 1);
		cash.Finish();
		Assert.Equal("$8,000", cashText.Text);
	}
}
