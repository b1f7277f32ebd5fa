using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	public class StartTests
	{
		[Fact]
		public void EntryPointTakesTheShardAddressFromTheHiReply()
		{
			using (GameFixture game = new GameFixture())
			{
				string shard = game.Server.BaseUrl + "index.php";
				Assert.True(Engine.RunUntil(() => HTTPNetworkCommunicator.Instance().serverAddress == shard, 20f));
			}
		}
	}
}
