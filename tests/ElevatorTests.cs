using System.Linq;
using UnityEngine;
using Xunit;

public class ElevatorTests
{
	internal static Character StartForestLevel()
	{
		Run.Start();
		Run.JoinAndCloseTitle(1);
		Run.Wait(5f);
		for (int i = 0; i < 4; i++) Run.Press("A_1");
		Run.Wait(8f);
		return NetworkManager.staticManager.localCharacterList[0];
	}

	// Job 14: a player in the bottom elevator presses Y as the doors open, rides to the partner
	// and gets off there with a push of the stick.
	[Fact]
	public void RiderEndsAtThePartnerElevatorAndGetsOff()
	{
		Character c = StartForestLevel();
		Elevator bottom = Object.FindObjectsOfType<Elevator>().OrderBy(e => e.transform.position.y).First();
		Elevator top = bottom.partner;
		Assert.True(top.transform.position.y > bottom.transform.position.y);
		c.rootRigidbody2D.position = (Vector2)bottom.transform.position + new Vector2(0f, -1f);
		Run.Wait(1f);
		Assert.Equal(Elevator.eElevatorState.WaitingForPassengers, bottom.state);
		Run.Press("Y_1");
		Assert.Equal(c.transitElevator, bottom);
		Run.Wait(6f);
		Assert.Equal(top, c.transitElevator);
		Assert.True((c.rootRigidbody2D.position - top.transitPosition).magnitude < 0.01f);
		Assert.True(Mathf.Abs(c.rootRigidbody2D.position.y - (top.transform.position.y - 0.75f)) < 0.01f);

		Input.SetAxis("L_XAxis_1", 1f);
		Run.Wait(0.5f);
		Input.SetAxis("L_XAxis_1", 0f);
		Assert.Null(c.transitElevator);
		Assert.False(c.rootRigidbody2D.isKinematic);
		Assert.True(c.rootRigidbody2D.position.y > top.transform.position.y - 3f);
	}

	// RespawnAll during a ride clears the rider's elevator: off the car and no longer kinematic.
	[Fact]
	public void RespawnAllTakesARiderOffTheElevator()
	{
		Character c = StartForestLevel();
		Elevator bottom = Object.FindObjectsOfType<Elevator>().OrderBy(e => e.transform.position.y).First();
		c.rootRigidbody2D.position = (Vector2)bottom.transform.position + new Vector2(0f, -1f);
		Run.Wait(1f);
		Run.Press("Y_1");
		Run.Wait(1f);
		NetworkManager.staticManager.RespawnAll();
		Assert.Null(c.transitElevator);
		Assert.False(c.rootRigidbody2D.isKinematic);
	}

	// Job 14: the hint over a player at an elevator stays up while the elevator waits for
	// passengers; it was boinked out as soon as it was in, and so flickered in and out.
	[Fact]
	public void ElevatorHintStaysWhileTheElevatorWaits()
	{
		Character c = StartForestLevel();
		Elevator bottom = Object.FindObjectsOfType<Elevator>().OrderBy(e => e.transform.position.y).First();
		c.rootRigidbody2D.position = (Vector2)bottom.transform.position + new Vector2(0f, -1f);
		Run.Wait(1f);
		Transform hint = c.transform.parent.GetComponentInChildren<FrobIndicator>().transform;
		for (int i = 0; i < 60; i++)
		{
			Engine.Frame();
			Assert.Equal(Elevator.eElevatorState.WaitingForPassengers, bottom.state);
			Assert.True(hint.localScale.x > 0.9f);
		}
	}

	// Job 15: a held key of the block's type opens it when the holder shoots it; a wrong key
	// only shows the hint.
	[Fact]
	public void HeldKeyOpensItsBlockAndAWrongKeyDoesNot()
	{
		Character c = StartForestLevel();
		GameObject keyPrefab = LevelAssembler.staticReference.exploreModePrefab.GetComponent<LevelAssemblerRuleSetMaze>().keyPrefabs[1];
		GameObject key = (GameObject)Object.Instantiate(keyPrefab, (Vector3)c.rootRigidbody2D.position, Quaternion.identity);
		Run.Wait(0.2f);
		Assert.Contains(SelectivelyDestructibleBlock.eTriggerType.Fire, c.m_heldKeys);

		SelectivelyDestructibleBlock fire = MakeLock(1), ice = MakeLock(0);
		fire.GetComponent<DamagableComponent>().Damage(1f, c.gameObject);
		ice.GetComponent<DamagableComponent>().Damage(1f, c.gameObject);
		Run.Wait(1f);
		Assert.False(fire.GetComponent<Collider2D>().enabled);
		Assert.False(fire.GetComponent<SpriteRenderer>().enabled);
		Assert.True(ice.GetComponent<Collider2D>().enabled);
		Assert.True(ice.m_hint.material.color.a > 0.5f);
	}

	// Job 15: in the adventure level three keys picked up leave it running; the fourth starts the
	// celebration and the level closes, the base scene loading again.
	[Fact]
	public void FourthKeyClosesTheAdventureLevel()
	{
		Run.Start();
		Run.Wait(1f);
		Run.Press("Back_1");
		Run.JoinAndCloseTitle(1);
		LevelTests.WaitForMaze();
		Character c = NetworkManager.staticManager.localCharacterList[0];
		LevelAssemblerRuleSetMaze maze = Object.FindObjectOfType<LevelAssemblerRuleSetMaze>();
		for (int i = 0; i < 4; i++)
		{
			Object.Instantiate(maze.keyPrefabs[i], (Vector3)c.rootRigidbody2D.position, Quaternion.identity);
			Run.Wait(i < 3 ? 0.2f : 1.5f);
			if (i == 2) { Run.Wait(3f); Assert.NotNull(Object.FindObjectOfType<LevelAssemblerRuleSetMaze>()); }
		}
		Assert.Null(Object.FindObjectOfType<LevelAssemblerRuleSetMaze>());
		Assert.NotNull(GameObject.Find("splashAnchor"));
	}

	static SelectivelyDestructibleBlock MakeLock(int index)
	{
		GameObject prefab = LevelAssembler.staticReference.exploreModePrefab.GetComponent<LevelAssemblerRuleSetMaze>().lockPrefabs[index];
		GameObject g = (GameObject)Object.Instantiate(prefab, new Vector3(500f + index * 5f, 500f, 0f), Quaternion.identity);
		Run.Wait(0.05f);
		return g.GetComponent<SelectivelyDestructibleBlock>();
	}
}
