using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayerTests
{
	/// <summary>Pad 1's player, standing on the home floor.</summary>
	internal static Character Join(params int[] pads)
	{
		Run.Start();
		Run.JoinAndCloseTitle(pads.Length > 0 ? pads : new[] { 1 });
		return Object.FindObjectsOfType<Character>().First(c => c.localPlayerIndex == 1);
	}

	/// <summary>A copy of a level prefab (Scene.Prefabs) at a position.</summary>
	internal static GameObject Spawn(string prefab, Vector3 at)
	{
		GameObject g = (GameObject)Object.Instantiate(Scene.Prefabs.Find(prefab).gameObject, at, Quaternion.identity);
		DamageFlash flash = g.GetComponent<DamageFlash>();
		if (flash && flash.recursiveFadeExceptions == null) flash.recursiveFadeExceptions = new List<GameObject>();
		return g;
	}

	// Job 6: the stick walks right; A leaves the ground when standing, not again in the air.
	[Fact]
	public void WalkMovesRightAndJumpNeedsTheGround()
	{
		Character c = Join();
		Rigidbody2D body = c.rootRigidbody2D;
		float x = body.position.x, y = body.position.y;
		Input.SetAxis("L_XAxis_1", 1f);
		Run.Wait(0.3f);
		Input.SetAxis("L_XAxis_1", 0f);
		Assert.True(body.position.x > x + 0.5f);
		Run.Wait(0.5f);

		Run.Press("A_1");
		Run.Wait(0.15f);
		Assert.True(body.position.y > y + 0.5f);
		float vy = body.velocity.y;
		Run.Press("A_1");
		Assert.True(body.velocity.y < vy);
		Run.Wait(2f);
		Assert.Equal(y, body.position.y, 1);
	}

	// Job 10: the player's name plate shows its name and gunbucks, and hides while the player
	// slides (faster than 5 units a second).
	[Fact]
	public void NamePlateShowsGunbucksUnlessMovingFast()
	{
		Character c = Join();
		string plate = c.name + "\n$" + c.GetComponent<UIVending>().GetGunbucks();
		Assert.Contains(plate, GUI.LastPassTexts);
		Input.SetAxis("L_XAxis_1", 1f);
		Run.Wait(0.2f);
		Run.Press("X_1");
		Input.SetAxis("L_XAxis_1", 0f);
		Assert.DoesNotContain(plate, GUI.LastPassTexts);
	}

	// Job 7: a shot at an enemy in front costs a round and takes its health.
	[Fact]
	public void FiringAtAnEnemyLowersItsHealthAndTheAmmo()
	{
		Character c = Join();
		Gun gun = c.GetComponent<Gun>();
		int rounds = gun.GetBulletsInMag();
		DamagableComponent enemy = Spawn("Enemy", c.transform.position + new Vector3(4f, 0f, 0f)).GetComponent<DamagableComponent>();
		Run.Wait(0.1f);
		float health = enemy.health;
		Input.SetAxis("Triggers_1", -1f);
		Run.Wait(0.05f);
		Input.SetAxis("Triggers_1", 0f);
		Assert.Equal(rounds - 1, gun.GetBulletsInMag());
		Assert.Equal(rounds - 1, c.bulletCount);
		Assert.True(enemy.health < health);
	}

	// Job 8: at 0 health the player is a half-faded ghost that flies (its partner lives on);
	// healed to the threshold, A respawns it; RespawnAll revives and heals a ghost.
	[Fact]
	public void KilledPlayerIsAGhostAndRespawns()
	{
		Character c = Join(1, 2);
		GameObject enemy = Spawn("Enemy", c.transform.position + new Vector3(-8f, 0f, 0f));
		Run.Wait(0.1f);
		DamagableComponent health = c.GetComponent<DamagableComponent>();
		health.Damage(4f, enemy);
		Assert.True(c.isGhost);
		Assert.Equal(12, c.gameObject.layer);
		Assert.Equal(0.5f, c.transform.Find("newTorso").GetComponent<SpriteRenderer>().material.color.a);
		float y = c.rootRigidbody2D.position.y;
		Input.SetAxis("L_YAxis_1", 1f);
		Run.Wait(0.5f);
		Input.SetAxis("L_YAxis_1", 0f);
		Assert.True(c.rootRigidbody2D.position.y > y + 1f);

		health.Heal(1f, enemy);
		Assert.True(c.isAllowedToRespawn);
		Run.Press("A_1");
		Assert.False(c.isGhost);
		Assert.Equal(8, c.gameObject.layer);

		health.Damage(4f, enemy);
		Assert.True(c.isGhost);
		NetworkManager.staticManager.RespawnAll();
		Assert.False(c.isGhost);
		Assert.Equal(4f, health.health);
	}

	// Character.LoadCharacter on a .gbc file in the save folder: a missing file leaves the
	// character as it was (it threw); gun properties or wearables as the last section end the
	// read (it read past the end); a fractional damage is kept (cut to a whole number); completed
	// quests with no wearables section still run their unlocks (the forest's: the vending machine).
	[Fact]
	public void SaveFileLoadsIntoTheCharacter()
	{
		Character c = Join();
		string bud = Path.Combine(Path.GetDirectoryName(SaveGame.sInstance.m_saveFileName), "bud");
		c.LoadCharacter(bud);
		File.WriteAllText(bud + ".gbc", "wearables\nTopHat\n");
		Assert.Equal(new List<string> { "TopHat" }, c.GetSerializationDataFromSave(bud).wearables);
		string gun = "gun properties\n0\n1.5\n1\n1.5\n10\n0.25\n0.1\n0\n0\n0\n";
		File.WriteAllText(bud + ".gbc", "currency\n7\n" + gun);
		c.LoadCharacter(bud);
		Assert.Equal(1.5f, c.GetComponent<Gun>().GetGunProperties(Loot.eLootTypes.BulletDamage));
		Assert.Equal(10, c.maxBulletCount);
		Assert.False(Object.FindObjectOfType<FrobVendor>().isUnlocked);
		File.WriteAllText(bud + ".gbc", gun + "completed quests\nq_forest\n");
		c.LoadCharacter(bud);
		Run.Wait(5f);
		Assert.True(Object.FindObjectOfType<FrobVendor>().isUnlocked);
	}

	// Job 7 / Gun:291-299: the spread offset (radians) keyed the burst by its int part, always 0,
	// so every bullet flew straight along the aim whatever spread was bought.
	[Fact]
	public void SpreadScattersTheShots()
	{
		Character c = Join();
		Gun gun = c.GetComponent<Gun>();
		c.RequestGunCreation(0, 16, 0, 4, 16, 0); // damage 4, rate 2: a spread of 64 degrees
		Assert.Equal(64f, gun.GetGunProperties(Loot.eLootTypes.Accuracy));
		HashSet<float> angles = new HashSet<float>();
		Input.SetAxis("Triggers_1", -1f);
		for (int i = 0; i < 60; i++)
		{
			Engine.Frame();
			foreach (FadeAndDestroy t in Object.FindObjectsOfType<FadeAndDestroy>().Where(t => t.name.StartsWith("Tracer")))
				angles.Add(Mathf.Round(t.transform.rotation.eulerAngles.z * 100f));
		}
		Input.SetAxis("Triggers_1", 0f);
		Assert.True(angles.Count > 1);
	}
}
