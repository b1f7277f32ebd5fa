using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class ChatTests
	{
		static T Live<T>() where T : UnityEngine.Object { return (T)UnityEngine.Object.FindObjectOfType(typeof(T)); }

		static List<ChatMessageElement> Rows(ChatPage page) { return (List<ChatMessageElement>)Host.Scenes.Get(page, "_elements"); }

		static void Type(ChatPage page, string text) { ((InputField)Host.Scenes.Get(page, "_input")).text = text; }

		[Fact]
		public void ChatPanelOpensReadsAndSendsGlobalChat()
		{
			using (GameFixture game = new GameFixture())
			{
				game.JoinTheWar();
				ChatScreen chat = Live<ChatScreen>();
				ChatPageGlobal global = Live<ChatPageGlobal>();
				game.Tap("ChatScreen.OnChatButtonClickUI");
				Assert.True(chat.IsOpened);
				int onServer;
				lock (game.Server.Sync) onServer = game.Server.State.GlobalChat.Count;
				game.RunUntil(() => Rows(global).Count == onServer);

				// An empty message is not sent.
				game.Tap("ChatPageGlobal.SendMessageUI");
				Type(global, "Hello from the test");
				game.Tap("ChatPageGlobal.SendMessageUI");
				game.RunUntil(() => Rows(global).Any(r => r.chatMessage.message == "Hello from the test"));
				lock (game.Server.Sync)
				{
					Assert.Equal(onServer + 1, game.Server.State.GlobalChat.Count);
					Assert.Equal(game.Player.Id, game.Server.State.GlobalChat.Last().UserId);
				}

				game.Tap("ChatScreen.OnChatButtonClickUI");
				Assert.False(chat.IsOpened);
			}
		}
	}
}
