// Stand-in for the game's server: clans, troop donations, invites, join requests, leader messages
// and chat (protocol.md 2.7 and 2.8).
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class Commands
	{
		const int ClanPrice = 40000;

		void RegisterClans()
		{
			handlers["clan_create"] = ClanCreate;
			handlers["clan_edit_data"] = ClanEditData;
			handlers["clan_edit_emblem"] = r => ClanEdit(r, (c, q) => { c.EmblemShape = q.Int("emblem_shape"); c.EmblemBack = q.Int("emblem_back"); c.EmblemImage = q.Int("emblem_image"); });
			handlers["clan_edit_description"] = r => ClanEdit(r, (c, q) => c.Description = q.Str("description"));
			handlers["clan_edit_type"] = r => ClanEdit(r, (c, q) => c.JoinType = Math.Clamp(q.Int("join_type"), 1, 3));
			handlers["clan_remove"] = ClanRemove;
			handlers["clan_get"] = ClanGet;
			handlers["clan_status"] = ClanStatus;
			handlers["clan_join"] = ClanJoin;
			handlers["clan_leave"] = ClanLeave;
			handlers["clan_search"] = r => ClanList(r, r.Str("search_string"));
			handlers["clan_searchlist"] = r => ClanList(r, "");
			handlers["clan_member_promote"] = r => ClanPermission(r, 1);
			handlers["clan_member_demote"] = r => ClanPermission(r, -1);
			handlers["clan_kick"] = ClanKick;
			handlers["clan_rejoin"] = ClanRejoin;
			handlers["clan_troops_request"] = r => TroopsRequest(r, false);
			handlers["clan_troops_requestinstant"] = r => TroopsRequest(r, true);
			handlers["clan_troops_donate"] = TroopsDonate;
			handlers["clan_troops_get"] = TroopsGet;
			handlers["clan_invite_send"] = InviteSend;
			handlers["clan_invite_get"] = InviteGet;
			handlers["clan_invite_accept"] = InviteAccept;
			handlers["clan_invite_decline"] = InviteDecline;
			handlers["clan_request_send"] = RequestSend;
			handlers["clan_request_get"] = RequestGet;
			handlers["clan_request_accept"] = r => RequestAnswer(r, true);
			handlers["clan_request_decline"] = r => RequestAnswer(r, false);
			handlers["clan_message_send"] = MessageSend;
			handlers["clan_message_get"] = MessageGet;

			handlers["chat_global_get"] = r => { Me(r); return ChatReply(state.GlobalChat, null); };
			handlers["chat_global_send"] = ChatGlobalSend;
			handlers["chat_clan_get"] = r => { var c = MyClan(Me(r)); return ChatReply(c.Chat, c); };
			handlers["chat_clan_send"] = ChatClanSend;
		}

		Clan MyClan(Player p)
		{
			var c = state.ClanOf(p);
			if (c == null) throw new Fail(1, "not in a clan");
			return c;
		}

		ClanMember MemberOf(Clan c, Player p) { return c.Members.First(m => m.UserId == p.Id); }

		void NeedPermission(Clan c, Player p, int permission)
		{
			if (MemberOf(c, p).Permission < permission) throw new Fail(258, "not enough permissions");
		}

		void ReadClanFields(Clan c, Request r, bool minIsIndex)
		{
			if (r.Has("name")) c.Name = r.Str("name").Trim();
			if (r.Has("description")) c.Description = r.Str("description");
			if (r.Has("emblem_shape")) c.EmblemShape = r.Int("emblem_shape");
			if (r.Has("emblem_back")) c.EmblemBack = r.Int("emblem_back");
			if (r.Has("emblem_image")) c.EmblemImage = r.Int("emblem_image");
			if (r.Has("join_type")) c.JoinType = Math.Clamp(r.Int("join_type", 1), 1, 3);
			if (r.Has("location")) c.Location = r.Str("location");
			if (r.Has("join_min_trophies"))
			{
				int min = r.Int("join_min_trophies", -1);
				c.MinTrophies = min <= 0 ? -1 : minIsIndex ? min * 100 : min;
			}
		}

		void UniqueName(string name, Clan self)
		{
			if (name.Length == 0) throw new Fail(1, "empty clan name");
			if (state.Clans.Values.Any(c => c != self && string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase))) throw new Fail(280, "clan name is taken");
		}

		JsonObject ClanCreate(Request r)
		{
			var p = Me(r);
			if (p.ClanId != 0) throw new Fail(1, "already in a clan");
			UniqueName(r.Str("name").Trim(), null);
			Pay(p, ClanPrice, 0);
			var c = state.NewClan(p, r.Str("name").Trim(), "", p.Faction);
			ReadClanFields(c, r, false);
			var reply = Ok(p);
			reply["user_building_model"] = new JsonObject { ["time_left"] = 0 };
			reply["clan_model"] = state.ClanModel(c);
			reply["clan_members"] = state.ClanMembers(c);
			return reply;
		}

		JsonObject ClanEditData(Request r)
		{
			var p = Me(r);
			var c = MyClan(p);
			NeedPermission(c, p, 3);
			if (r.Has("name")) UniqueName(r.Str("name").Trim(), c);
			ReadClanFields(c, r, true);
			var reply = Reply.Ok();
			reply["clan_model"] = state.ClanModel(c);
			return reply;
		}

		JsonObject ClanEdit(Request r, Action<Clan, Request> change)
		{
			var p = Me(r);
			var c = MyClan(p);
			NeedPermission(c, p, 3);
			change(c, r);
			var reply = Reply.Ok();
			reply["clan_model"] = state.ClanModel(c);
			return reply;
		}

		JsonObject ClanRemove(Request r)
		{
			var p = Me(r);
			var c = MyClan(p);
			NeedPermission(c, p, 4);
			foreach (var m in c.Members) { var u = state.Find(m.UserId); if (u != null) u.ClanId = 0; }
			state.Clans.Remove(c.Id);
			return Reply.Ok();
		}

		JsonObject ClanFull(Clan c, bool own)
		{
			var reply = Reply.Ok();
			reply["clan_model"] = state.ClanModel(c);
			reply["clan_members"] = state.ClanMembers(c);
			reply["clan_donations"] = own ? state.ClanDonations(c) : new JsonArray();
			return reply;
		}

		JsonObject ClanGet(Request r)
		{
			var p = Me(r);
			if (!state.Clans.TryGetValue(r.Int("clan_id"), out var c)) throw new Fail(215, "unknown clan");
			return ClanFull(c, c.Id == p.ClanId);
		}

		// Without a clan: an error the client takes silently (it then shows the create tab).
		JsonObject ClanStatus(Request r)
		{
			var c = state.ClanOf(Me(r));
			if (c == null) throw new Fail(215, "not in a clan");
			return ClanFull(c, true);
		}

		void Join(Clan c, Player p)
		{
			if (c.Members.Count >= c.Capacity) throw new Fail(1, "clan is full");
			state.AddMember(c, p, 1);
			c.Chat.Add(new ClanRecord { Id = state.NewId(), UserId = p.Id, Message = p.Name, Sys = 1, Ts = state.ChatTs() });
			c.Requests.RemoveAll(q => q.UserId == p.Id);
			state.Invites.RemoveAll(i => i.ReceiverId == p.Id && i.ClanId == c.Id);
		}

		JsonObject ClanJoin(Request r)
		{
			var p = Me(r);
			if (p.ClanId != 0) throw new Fail(1, "already in a clan");
			if (!state.Clans.TryGetValue(r.Int("clan_id"), out var c)) throw new Fail(215, "unknown clan");
			if (c.JoinType != 1) throw new Fail(1, "this clan is not open");
			if (c.MinTrophies > 0 && p.Trophies < c.MinTrophies) throw new Fail(1, "not enough trophies");
			Join(c, p);
			var reply = Reply.Ok();
			reply["clan_member_model"] = new JsonObject { ["clan_id"] = c.Id };
			return reply;
		}

		JsonObject ClanLeave(Request r)
		{
			var p = Me(r);
			var c = MyClan(p);
			c.Chat.Add(new ClanRecord { Id = state.NewId(), UserId = p.Id, Message = p.Name, Sys = 3, Ts = state.ChatTs() });
			state.RemoveMember(c, p);
			return Reply.Ok();
		}

		JsonObject ClanList(Request r, string search)
		{
			var p = Me(r);
			var clans = state.Clans.Values.Where(c => search.Length == 0 || c.Name.Contains(search, StringComparison.OrdinalIgnoreCase));
			var reply = Reply.Ok();
			reply["clans_list"] = Arr(clans.Select(c => state.ClanModel(c)));
			return reply;
		}

		JsonObject ClanPermission(Request r, int change)
		{
			var p = Me(r);
			var c = MyClan(p);
			NeedPermission(c, p, 3);
			var m = c.Members.FirstOrDefault(x => x.Id == r.Int("clan_member_id"));
			if (m == null) throw new Fail(215, "unknown member");
			if (m.Permission >= MemberOf(c, p).Permission) throw new Fail(258, "not enough permissions");
			m.Permission = Math.Clamp(m.Permission + change, 1, 3);
			return Reply.Ok();
		}

		JsonObject ClanKick(Request r)
		{
			var p = Me(r);
			var c = MyClan(p);
			NeedPermission(c, p, 2);
			var target = state.Find(r.Int("clan_member_user_id"));
			if (target == null || target.ClanId != c.Id) throw new Fail(215, "unknown member");
			if (MemberOf(c, target).Permission >= MemberOf(c, p).Permission) throw new Fail(258, "not enough permissions");
			c.Chat.Add(new ClanRecord { Id = state.NewId(), UserId = target.Id, Message = target.Name, Sys = 4, Ts = state.ChatTs() });
			state.RemoveMember(c, target);
			return Reply.Ok();
		}

		// user_id is given by the caller; the player goes back to the clan they were in, if still there.
		JsonObject ClanRejoin(Request r)
		{
			var p = state.Find(r.Int("user_id"));
			if (p == null) throw new Fail(215, "unknown user");
			return Reply.Ok();
		}

		int CastleCapacity(Player p)
		{
			var cc = p.Buildings.FirstOrDefault(b => b.Type == 19);
			if (cc == null || cc.Level < 1) return 0;
			return StaticTable.I(data.BuildingLevel(19, cc.Level), "capacity_troop");
		}

		int CastleUsed(Player p) { return p.Units.Where(u => u.Donated).Sum(u => Math.Max(1, StaticTable.I(data.Unit(u.Type), "housing_space"))); }

		JsonObject TroopsRequest(Request r, bool instant)
		{
			var p = Me(r);
			var c = MyClan(p);
			int capacity = CastleCapacity(p);
			if (capacity <= 0) throw new Fail(1, "clan castle is not built");
			long now = state.Now();
			// The game's price: 40 gems, one less for each full 30 seconds since the last request.
			if (instant) PayGems(p, 40 - (int)((now - p.ClanRequestTs) / 30));
			c.Donations.RemoveAll(d => d.UserId == p.Id);
			int free = Math.Max(1, capacity - CastleUsed(p));
			c.Donations.Add(new ClanRecord { Id = state.NewId(), UserId = p.Id, Message = r.Str("message"), Total = free, Ts = state.ChatTs() });
			p.ClanRequestTs = now;
			return instant ? Ok(p) : Reply.Ok();
		}

		JsonObject TroopsDonate(Request r)
		{
			var p = Me(r);
			var c = MyClan(p);
			var request = c.Donations.FirstOrDefault(d => d.Id == r.Int("donation_request_id"));
			if (request == null) throw new Fail(215, "unknown troop request");
			var receiver = state.Find(request.UserId);
			if (receiver == null || receiver.ClanId != c.Id) throw new Fail(215, "requester left the clan");
			int type = r.Int("unit_type_id");
			var unit = p.Units.FirstOrDefault(u => u.Type == type && !u.Queued && !u.Donated);
			if (unit == null) throw new Fail(1, "no such unit in your army camps");
			int space = Math.Max(1, StaticTable.I(data.Unit(type), "housing_space"));
			if (request.Current + space > request.Total || CastleUsed(receiver) + space > CastleCapacity(receiver)) throw new Fail(264, "no space in the clan castle");
			p.Units.Remove(unit);
			receiver.Units.Add(new Item { Id = state.NewId(), Type = type, Donated = true, DonatedLevel = p.UnitLevel(type) });
			request.Current += space;
			p.TroopsDonated++;
			receiver.TroopsRecieved++;
			var reply = Reply.Ok();
			reply["removed_units"] = new JsonArray(unit.Id);
			reply["user_model"] = new JsonObject { ["troops_donated"] = p.TroopsDonated };
			var ach = state.Progress(p, 8, p.TroopsDonated);
			if (ach.Count > 0) reply["user_achievments"] = ach;
			return reply;
		}

		JsonObject TroopsGet(Request r)
		{
			var p = Me(r);
			var reply = Reply.Ok();
			reply["donated_units"] = Arr(p.Units.Where(u => u.Donated).Select(u => state.UnitJson(u)));
			return reply;
		}

		JsonObject InviteSend(Request r)
		{
			var p = Me(r);
			var c = MyClan(p);
			var receiver = state.Find(r.Int("reciever_user_id"));
			if (receiver == null) throw new Fail(215, "unknown user");
			state.Invites.Add(new Invite { Id = state.NewId(), ClanId = c.Id, ReceiverId = receiver.Id, SenderId = p.Id, Message = r.Str("message"), Ts = state.Now() });
			return Reply.Ok();
		}

		JsonObject InviteGet(Request r)
		{
			var p = Me(r);
			var list = new JsonArray();
			foreach (var i in state.Invites.Where(i => i.ReceiverId == p.Id).OrderByDescending(i => i.Ts))
			{
				if (!state.Clans.TryGetValue(i.ClanId, out var c)) continue;
				var sender = state.Find(i.SenderId);
				list.Add(new JsonObject { ["id"] = i.Id, ["message"] = i.Message, ["timestamp"] = i.Ts, ["clan_id"] = c.Id, ["clan_name"] = c.Name,
					["clan_emblem_back"] = c.EmblemBack, ["clan_emblem_shape"] = c.EmblemShape, ["clan_emblem_image"] = c.EmblemImage,
					["user_name"] = sender?.Name ?? "", ["user_league"] = sender?.League ?? 0 });
			}
			var reply = Reply.Ok();
			reply["clan_invites"] = list;
			return reply;
		}

		JsonObject InviteAccept(Request r)
		{
			var p = Me(r);
			var invite = state.Invites.FirstOrDefault(i => i.Id == r.Int("clan_request_id") && i.ReceiverId == p.Id);
			if (invite == null || !state.Clans.TryGetValue(invite.ClanId, out var c)) throw new Fail(215, "unknown invite");
			if (p.ClanId != 0) state.RemoveMember(state.ClanOf(p), p);
			Join(c, p);
			var reply = Reply.Ok();
			reply["clan_model"] = state.ClanModel(c);
			reply["clan_requests"] = state.ClanRequests(c);
			return reply;
		}

		JsonObject InviteDecline(Request r)
		{
			var p = Me(r);
			state.Invites.RemoveAll(i => i.Id == r.Int("clan_request_id") && i.ReceiverId == p.Id);
			var reply = Reply.Ok();
			reply["clan_requests"] = state.ClanRequests(state.ClanOf(p));
			return reply;
		}

		JsonObject RequestSend(Request r)
		{
			var p = Me(r);
			if (!state.Clans.TryGetValue(r.Int("clan_id"), out var c)) throw new Fail(215, "unknown clan");
			if (c.JoinType == 3) throw new Fail(1, "this clan is closed");
			c.Requests.RemoveAll(q => q.UserId == p.Id);
			var request = new ClanRecord { Id = state.NewId(), UserId = p.Id, Message = r.Str("message"), Ts = state.ChatTs() };
			c.Requests.Add(request);
			// The request's line in the clan chat carries the request's id.
			c.Chat.Add(new ClanRecord { Id = request.Id, UserId = p.Id, Message = request.Message, Sys = 5, RequestId = request.Id, Ts = state.ChatTs() });
			var reply = Reply.Ok();
			reply["clan_requests"] = state.ClanRequests(c);
			return reply;
		}

		JsonObject RequestGet(Request r)
		{
			var p = Me(r);
			var reply = Reply.Ok();
			reply["clan_requests"] = state.ClanRequests(state.ClanOf(p));
			return reply;
		}

		JsonObject RequestAnswer(Request r, bool accept)
		{
			var p = Me(r);
			var c = MyClan(p);
			NeedPermission(c, p, 2);
			var request = c.Requests.FirstOrDefault(q => q.Id == r.Int("clan_request_id"));
			if (request == null) throw new Fail(215, "unknown request");
			c.Requests.Remove(request);
			foreach (var line in c.Chat.Where(l => l.RequestId == request.Id)) line.RequestId = 0;
			var applicant = state.Find(request.UserId);
			if (accept && applicant != null && applicant.ClanId == 0) Join(c, applicant);
			return Reply.Ok();
		}

		JsonObject MessageSend(Request r)
		{
			var p = Me(r);
			var c = MyClan(p);
			NeedPermission(c, p, 3);
			c.Messages.Add(new ClanRecord { Id = state.NewId(), UserId = p.Id, Message = r.Str("message"), Ts = state.ChatTs() });
			return Reply.Ok();
		}

		JsonObject MessageGet(Request r)
		{
			var p = Me(r);
			var c = state.ClanOf(p);
			var list = new JsonArray();
			if (c != null)
				foreach (var m in c.Messages.OrderByDescending(m => m.Ts))
				{
					var u = state.Find(m.UserId);
					list.Add(new JsonObject { ["id"] = m.Id, ["message"] = m.Message, ["timestamp"] = m.Ts, ["user_id"] = m.UserId,
						["user_league"] = u?.League ?? 0, ["quaravel_id"] = u?.QuaravelId ?? "0", ["user_name"] = u?.Name ?? "" });
				}
			var reply = Reply.Ok();
			reply["clan_messages"] = list;
			return reply;
		}

		// ---- chat ----

		JsonObject ChatReply(List<ClanRecord> lines, Clan clan)
		{
			var reply = Reply.Ok();
			reply["messages"] = Arr(lines.OrderBy(l => l.Ts).TakeLast(100).Select(l => state.ChatLine(l)));
			if (clan != null)
				reply["donations"] = Arr(clan.Donations.Select(d =>
				{
					var u = state.Find(d.UserId);
					var member = clan.Members.FirstOrDefault(m => m.UserId == d.UserId);
					return new JsonObject { ["id"] = d.Id, ["request_timestamp"] = d.Ts, ["user_id"] = d.UserId, ["user_name"] = u?.Name ?? "",
						["user_permission"] = (member?.Permission ?? 1).ToString(), ["message"] = d.Message, ["donated_current"] = d.Current,
						["donated_total"] = Math.Max(1, d.Total) };
				}));
			return reply;
		}

		JsonObject ChatGlobalSend(Request r)
		{
			var p = Me(r);
			string text = r.Str("message");
			if (text.Trim().Length == 0) throw new Fail(1, "empty message");
			state.GlobalChat.Add(new ClanRecord { Id = state.NewId(), UserId = p.Id, Message = text, Ts = state.ChatTs() });
			return ChatReply(state.GlobalChat, null);
		}

		// A shared replay arrives as {\replay_id\:\123\}; it is kept as {replay_id:123}, the form the client detects.
		JsonObject ChatClanSend(Request r)
		{
			var p = Me(r);
			var c = MyClan(p);
			string raw = r.Raw("message");
			string text = raw.Contains("replay_id") ? raw.Replace("\\", "").Replace("\"", "") : r.Str("message");
			if (text.Trim().Length == 0) throw new Fail(1, "empty message");
			c.Chat.Add(new ClanRecord { Id = state.NewId(), UserId = p.Id, Message = text, Ts = state.ChatTs() });
			return ChatReply(c.Chat, c);
		}
	}
}
