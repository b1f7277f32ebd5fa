using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Net;
using System.Net.Sockets;
using GameServer;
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

		static GameObject Panel(string field)
		{
			return (GameObject)Host.Scenes.Get(UnityEngine.Object.FindObjectOfType(typeof(Preloader)), field);
		}

		[Fact]
		public void TheErrorPanelsShowAndReconnectReachesTheVillageOnceTheServerAnswers()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			using (GameFixture game = new GameFixture("http://127.0.0.1:" + port + "/"))
			{
				game.RunUntil(() => Panel("_unreachableServerErrorPanel").activeSelf);
				// Still unreachable at reconnect: the reloaded preloader shows the panel again.
				game.Tap("ServerConnectionErrorWindow.ReconnectButton");
				game.RunUntil(() => Panel("_unreachableServerErrorPanel").activeSelf);
				StandInServer later = StandInServer.Start(port, Path.Combine(Host.Program.FindRoot(), "Resources"));
				try
				{
					game.Tap("ServerConnectionErrorWindow.ReconnectButton");
					game.JoinTheWar();
					Assert.NotNull(later.State.Find(UserData.Instance.UserId));

					// No internet at the next start; reconnect once it is back signs in again.
					Application.internetReachability = NetworkReachability.NotReachable;
					game.Start();
					game.RunUntil(() => Panel("_noInternetConnectionErrorPanel").activeSelf);
					Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
					game.Tap("NoInternetConnectionErrorWindow.ReconnectButton");
					game.RunUntil(() => SceneBuilder.IsBuildFinished && Application.loadedLevelName == "GameScene");

					// The server asks for a newer client.
					lock (later.Sync) later.State.MinClientVersion = 19;
					game.Start();
					game.RunUntil(() => Panel("_updateIsRequiredPanel").activeSelf);
					Assert.False(Panel("_joinTheWarButton").activeSelf);
				}
				finally
				{
					Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
					later.Stop();
				}
			}
		}

		[Fact]
		public void TheBundlesDownloadWhileTheProgressBarMoves()
		{
			using (GameFixture game = new GameFixture())
			{
				Preloader preloader = (Preloader)UnityEngine.Object.FindObjectOfType(typeof(Preloader));
				UnityEngine.UI.Slider bar = (UnityEngine.UI.Slider)Host.Scenes.Get(preloader, "_progressSlider");
				GameObject join = Panel("_joinTheWarButton");
				List<float> values = new List<float>();
				game.RunUntil(() => { values.Add(bar.value); return join.activeSelf; });
				Assert.Equal(0f, values[0]);
				Assert.True(values.Max() > 0f);
				Assert.Equal(1f, Bundles.BundlesManager.Instance.progress);
				foreach (string name in Bundles.BundlesList.currentBundlesCollection.Keys)
					Assert.True(File.Exists(Path.Combine(game.Persistent, "bundles", name + ".1")), name);
				Assert.Equal(3, Bundles.BundlesList.currentBundlesCollection.Count);
			}
		}
	}
}
