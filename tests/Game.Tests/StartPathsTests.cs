using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class StartPathsTests
	{
		[Fact]
		public void ASoundBeforeTheServersSoundListArrivesLetsTheListInstall()
		{
			using (GameFixture game = new GameFixture())
			{
				// Plays before bin/sounds.json arrives: the default is cached under the faction's key.
				Sounds.Building_Wall();
				Dictionary<string, string[]> cfg = (Dictionary<string, string[]>)Host.Scenes.Get(SingletonMonoBehaviour<Sounds>.Instance, "soundsCfgData");
				Assert.Contains(cfg.Values, v => v[0] == "Sound/SFX/BUILDINGS/PIRATE/building_invisible_tower_intro");
				game.RunUntil(() => cfg.ContainsKey("UiOnClick_ninja"));
				Assert.DoesNotContain(Engine.Exceptions, e => e is ArgumentException && e.StackTrace.Contains("installSoundsConfiguration"));
				Assert.Equal("Sound/SFX/BUILDINGS/PIRATE/building_invisible_tower_intro", cfg["Building_Wall_pirate"][0]);
				Assert.Equal("Sound/SFX/BUILDINGS/PIRATE/building_invisible_tower_intro", cfg["Building_Trap_ninja"][0]);
			}
		}
	}
}
