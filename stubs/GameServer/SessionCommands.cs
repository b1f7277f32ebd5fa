// Stand-in for the game's server: start, login, session and misc commands (protocol.md 2.1).
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace GameServer
{
	public sealed partial class Commands
	{
		/// <summary>
		/// Registers the handshake, login, registration, profile, achievement, tournament, ad and
		/// purchase commands. Hi checks the client version and reports the data-file versions, and
		/// the single-player version also grows with each edited map. Login and QuaravelLogin
		/// return the auth key and the full game state, and clear every building's Destroyed flag.
		/// The ad reward pays five gems once per offer, and Android in-app purchases are always
		/// refused.
		/// </summary>
		void RegisterSession()
		{
			handlers["hi"] = Hi;
			handlers["quaravel_login"] = QuaravelLogin;
			handlers["register"] = Register;
			handlers["login"] = Login;
			handlers["ping"] = r => Ok(Me(r));
			handlers["user_register_faction"] = RegisterFaction;
			handlers["user_register_name"] = RegisterName;
			handlers["user_tutorial"] = Tutorial;
			handlers["user_get"] = UserGet;
			handlers["user_visit"] = Visit;
			handlers["achievment_claim"] = AchievementClaim;
			handlers["clan_tournament_finish"] = TournamentFinish;
			// After a battle: an interstitial is offered (ad type 1), the one format the game shows; 5 gems once when clicked.
			handlers["ads_chartboost_get"] = r => { Me(r).AdOffered = 1; var reply = Reply.Ok(); reply["ad_type"] = new JsonObject { ["id"] = 1, ["interstitial"] = 1 }; return reply; };
			handlers["ads_chartboost_reward"] = AdsReward;
			handlers["inapp_android"] = InappAndroid;
		}

		JsonObject Hi(Request r)
		{
			if (r.Int("client_version") < state.MinClientVersion) throw new Fail(103, "update required");
			var reply = Reply.Ok();
			reply["shard_ip"] = baseUrl + "index.php";
			reply["static_ver"] = state.FileVersion("static.json");
			reply["singleplayer_ver"] = state.FileVersion("singleplayer.json") + state.EditedMaps.Count;
			reply["tutorial_version"] = state.FileVersion("tutorial.json");
			return reply;
		}

		JsonObject LoginReply(Player p)
		{
			var reply = Reply.Ok();
			reply["auth_key"] = p.AuthKey;
			reply["gamestate"] = state.Gamestate(p);
			foreach (var b in p.Buildings) b.Destroyed = false;
			return reply;
		}

		JsonObject QuaravelLogin(Request r)
		{
			var p = state.FindByQuaravel(r.Str("quaravel_id"));
			if (p == null) throw new Fail(229, "unknown user");
			return LoginReply(p);
		}

		JsonObject Register(Request r)
		{
			var p = state.NewPlayer();
			p.VerifiedOnRegister = r.Flag("verified_on_register") ? 1 : 0;
			var reply = Reply.Ok();
			reply["user_id"] = p.Id;
			return reply;
		}

		JsonObject Login(Request r)
		{
			var p = state.Find(r.Int("user_id"));
			if (p == null || p.Bot) throw new Fail(203, "unknown user");
			return LoginReply(p);
		}

		JsonObject RegisterFaction(Request r)
		{
			var p = Me(r);
			int faction = r.Int("faction");
			p.Faction = faction == 1 ? 1 : 2;
			return Ok(p);
		}

		JsonObject RegisterName(Request r)
		{
			var p = Me(r);
			string name = r.Str("name").Trim();
			if (name.Length == 0) throw new Fail(1, "empty name");
			p.Name = name;
			return Ok(p);
		}

		JsonObject Tutorial(Request r)
		{
			var p = Me(r);
			p.TutorialStep = r.Int("tutorial_step");
			p.TutorialFinish = r.Flag("tutorial_finish") ? 1 : p.TutorialFinish;
			return Reply.Ok();
		}

		JsonObject UserGet(Request r)
		{
			Me(r);
			var other = state.Find(r.Int("id"));
			if (other == null) throw new Fail(215, "unknown user");
			var reply = Reply.Ok();
			reply["user_model"] = state.Card(other, true);
			reply["quaravel_id"] = other.QuaravelId;
			return reply;
		}

		JsonObject Visit(Request r)
		{
			Me(r);
			var other = state.Find(r.Int("visit_user_id"));
			if (other == null) throw new Fail(215, "unknown user");
			var reply = Reply.Ok();
			reply["gamestate"] = state.VisitState(other);
			return reply;
		}

		JsonObject AchievementClaim(Request r)
		{
			var p = Me(r);
			int id = r.Int("user_achievment_id");
			var a = p.Achievements.FirstOrDefault(x => x.Id == id);
			if (a == null) throw new Fail(215, "unknown achievement " + id);
			if (a.Claimed >= a.Stars) throw new Fail(215, "nothing to claim");
			a.Claimed++;
			var stat = data.Achievement(a.AchievementId);
			p.Gems += Math.Max(0, StaticTable.I(stat, "condition_" + a.Claimed + "_reward"));
			state.AddExp(p, Math.Max(0, StaticTable.I(stat, "condition_" + a.Claimed + "_reward_exp")));
			var reply = Ok(p);
			reply["user_achievment_model"] = GameState.AchievementJson(a);
			return reply;
		}

		// The whole reply is a game state (read at top level), with the tournament reward paid.
		JsonObject TournamentFinish(Request r)
		{
			var p = Me(r);
			// Past its reward time the tournament is rewarded and the next one starts a week later.
			if (state.Now() > state.TournamentRewardTs)
			{
				state.TournamentId++;
				state.TournamentRewardTs = state.Now() + 7 * 86400;
				state.TournamentRewarded = true;
			}
			var reply = state.Gamestate(p);
			reply["status"] = "ok";
			reply["timestamp"] = Reply.Now();
			return reply;
		}

		JsonObject AdsReward(Request r)
		{
			var p = Me(r);
			if (p.AdOffered == 0 || r.Int("ad_type_id") != p.AdOffered) throw new Fail(1, "no ad offered");
			p.AdOffered = 0;
			p.Gems += 5;
			var reply = Reply.Ok();
			reply["user_model"] = new JsonObject { ["gems"] = p.Gems };
			return reply;
		}

		// The store's signature on a purchase cannot be checked here (no store, no key), so no purchase
		// is ever accepted: the purchase check stays in force.
		JsonObject InappAndroid(Request r)
		{
			Me(r);
			throw new Fail(1, "purchase could not be verified");
		}
	}
}
