using System.IO;
using SimpleJSON;
using UnityEngine;
using Xunit;

public class StartTests
{
	// Job 1: a new save holds 5 gunbucks, and a second SaveGame loads what the first wrote.
	[Fact]
	public void NewSaveHoldsFiveGunbucksAndLoadsBack()
	{
		Run.Start();
		SaveGame first = new SaveGame();
		Assert.True(File.Exists(first.m_saveFileName));
		Assert.Equal(5, first.m_saveData[SaveGame.kGunbucksKey].AsInt);
		first.m_saveData[SaveGame.kGunbucksKey] = "12";
		SaveGame.DoSave();

		SaveGame second = new SaveGame();
		Assert.Equal(12, second.m_saveData[SaveGame.kGunbucksKey].AsInt);
	}

	// Job 1: the start runs NetworkManager.Start to its end: the status UI on, and the title music
	// (the fanfare, then the title loop).
	[Fact]
	public void StartInitialisesTheTitle()
	{
		Run.Start();
		Run.Wait(4f);
		Assert.NotNull(SaveGame.sInstance);
		Assert.NotNull(UIGameStatus.staticReference);
		Assert.NotNull(QuestManager.staticReference);
		Assert.True(UIGameStatus.staticReference.isEnabled);
		AudioSource music = GameObject.Find("ContextMusic").GetComponent<AudioSource>();
		Assert.Equal("title", music.clip.name);
		Assert.True(music.isPlaying);
	}

	// Job 2: a pad joins, confirms and starts; its player spawns at the spawner, tracked.
	[Fact]
	public void JoinedPadSpawnsAPlayerAtTheSpawner()
	{
		Run.Start();
		Run.JoinAndCloseTitle(1, 2);
		Assert.Equal(2, Scene.Manager.localCharacterList.Count);
		Character c = Scene.Manager.localCharacterList[0];
		Vector3 spawner = Scene.Manager.spawner.transform.position;
		Assert.InRange(c.transform.position.x, spawner.x - 10f, spawner.x + 10f);
		Assert.InRange(c.transform.position.y, spawner.y - 1.5f, spawner.y + 3f);
		Assert.Contains(c.transform.parent, TrackedObjects());
		Assert.Contains(1, Scene.Manager.m_registeredPlayers);
	}

	// Job 2: a new pad's A drops a player in mid-level, wearing a camo.
	[Fact]
	public void NewPadDropsInMidLevelWithACamo()
	{
		ElevatorTests.StartForestLevel();
		Run.Press("A_1");
		Run.Wait(3f);
		Run.Press("A_2");
		Run.Wait(0.5f);
		Assert.Equal(2, Scene.Manager.localCharacterList.Count);
		Assert.NotNull(Scene.Manager.localCharacterList[1].m_currentCamo);
	}

	static System.Collections.Generic.List<Transform> TrackedObjects()
	{
		var field = typeof(TrackingCamera).GetField("transformsToTrack", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
		return (System.Collections.Generic.List<Transform>)field.GetValue(TrackingCamera.mainCamera);
	}

	// Job 2: backing out with B unregisters the pad, so Start spawns nobody for it.
	[Fact]
	public void BackedOutPadIsNotRegistered()
	{
		Run.Start();
		Run.Wait(1f);
		Run.Press("A_1");
		Run.Press("B_1");
		Run.Wait(0.5f);
		Assert.Empty(Scene.Manager.m_registeredPlayers);
	}

	// Job 2: Back with nobody registered flips story and explore mode.
	[Fact]
	public void BackFlipsTheGameModeWhileNobodyIsRegistered()
	{
		Run.Start();
		Run.Wait(1f);
		Run.Press("Back_1");
		Assert.False(Scene.Manager.m_isStoryMode);
		Run.Press("A_1");
		Run.Press("A_1");
		Run.Press("Back_1");
		Assert.False(Scene.Manager.m_isStoryMode);
	}

	// Job 2: F12 removes the local players, whole.
	[Fact]
	public void F12RemovesTheLocalPlayers()
	{
		Run.Start();
		Run.JoinAndCloseTitle(1);
		Input.PressKey(KeyCode.F12);
		Run.Wait(0.1f);
		Assert.Empty(Scene.Manager.localCharacterList);
		Assert.Null(GameObject.Find(Scene.Manager.playerPrefab.name + "(Clone)"));
	}
}
