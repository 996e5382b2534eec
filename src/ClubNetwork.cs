/*
 * Handles the client side of a club dance session. It turns local JSON events into outgoing
 * requests and turns server replies into updates of the shared danceData JSON, followed by JSON
 * events for listeners. Every request goes through SendMessage with major code 1200 and a GX_BASE
 * minor code. Reply handlers read fields with chained Pop calls in a fixed wire order and find
 * players by name in danceData["slots"]. Pairs stored in danceData["club_group"] by accepted
 * approve replies are later used both to share live scores and to share final ranks.
 */
using System;
using System.Collections.Generic;
using MyJSON;

public class ClubNetwork : DanceNetwork
{
	private class ClubNetworkData
	{
		public ClubNetworkData()
		{
		}
	}

	private ClubNetwork.ClubNetworkData _clubNetworkData = new ClubNetwork.ClubNetworkData();

	public ClubNetwork()
	{
	}

	private void SendMessage(GX_BASE minor_protocol, params object[] args)
	{
		Singleton<ClientSocket>.instance.SendMessage(1200, (int)minor_protocol, args);
	}

	/// <summary>
	/// Runs the base registration first, then subscribes the two club-only events so their JSON
	/// payloads reach ChooseRequest and ApproveRequest.
	/// </summary>
	protected override void InitEventHandler()
	{
		base.InitEventHandler();
		EventControl<DanceControl, int>.instance.AddEventHanlder(ClubEvent.ChooseRequest, new EventHandler(this.ChooseRequest));
		EventControl<DanceControl, int>.instance.AddEventHanlder(ClubEvent.ApproveRequest, new EventHandler(this.ApproveRequest));
	}

	/// <summary>
	/// Forwards the local judge result in the field order grade, combo, baseScore, notesLevel,
	/// PasName, which differs from the order of the JSON keys.
	/// </summary>
	protected override void JudgeResult(object[] args)
	{
		string json = (string)args[0];
		JsonData jsonData = JsonMapper.ToObject(json);
		byte grade = jsonData["grade"].ToByte();
		int combo = jsonData["combo"].ToInt();
		int notesLevel = jsonData["notesLevel"].ToInt();
		int baseScore = jsonData["baseScore"].ToInt();
		int unitScore = jsonData["unitScore"].ToInt();
		string pasName = jsonData["PasName"].ToString();
		this.SendMessage(GX_BASE.GX_CLUBDANCE_PLAYING_REQ, new object[]
		{
			grade,
			combo,
			baseScore,
			notesLevel,
			pasName
		});
	}

	protected override void EndDance(object[] args)
	{
		this.SendMessage(GX_BASE.GX_END_REQ, new object[0]);
	}

	/// <summary>
	/// The choose and approve requests each carry only the roleName string taken from the event's
	/// JSON payload.
	/// </summary>
	private void ChooseRequest(object[] args)
	{
		string json = (string)args[0];
		JsonData jsonData = JsonMapper.ToObject(json);
		string roleName = jsonData["roleName"].ToString();
		this.SendMessage(GX_BASE.GX_CLUBDANCE_OVERTRUE_REQ, new object[]
		{
			roleName
		});
	}

	private void ApproveRequest(object[] args)
	{
		string json = (string)args[0];
		JsonData jsonData = JsonMapper.ToObject(json);
		string roleName = jsonData["roleName"].ToString();
		this.SendMessage(GX_BASE.GX_CLUBDANCE_ACP_LOVE_REQ, new object[]
		{
			roleName
		});
	}

	/// <summary>
	/// Applies a player's live score. The reply order is userName, grade, combo, score, notesLevel,
	/// PasName, and the one score fills baseScore, unitScore and nowScore in the RoleState payload.
	/// </summary>
	private void OnGXClubDancePlayingACK(Message message)
	{
		message.Clear();
		string userName = string.Empty;
		byte grade = 0;
		int score = 0;
		int combo = 0;
		int notesLevel = 0;
		string pasName = string.Empty;
		message.Pop(ref userName).Pop(ref grade).Pop(ref combo).Pop(ref score).Pop(ref notesLevel).Pop(ref pasName);
		JsonData state = new JsonData();
		state["grade"] = (int)grade;
		state["combo"] = combo;
		state["notesLevel"] = notesLevel;
		state["baseScore"] = score;
		state["unitScore"] = score;
		state["nowScore"] = score;
		state["PasName"] = pasName;
		state["UserName"] = userName;
		JsonData danceData = JsonMapper.ToObject(EventControl<DanceControl, int>.instance.danceData);
		JsonData roles = danceData["roles"];
		// The sender's slot, in its string form, is the key into roles.
		int slot = danceData["slots"][userName].ToInt();
		roles[slot.ToString()]["score"] = score;
		// A paired partner gets the same score, and only the first pair containing the slot is
		// used. For example, with groups [[1,4]], slot 4 scoring 800 also sets roles["1"].score to
		// 800, provided roles has that key.
		if (danceData.ContainsKey("club_group"))
		{
			JsonData groups = danceData["club_group"];
			for (int i = 0; i != groups.Count; i++)
			{
				int first = groups[i][0].ToInt();
				int second = groups[i][1].ToInt();
				if (first == slot || second == slot)
				{
					string key = ((first != slot) ? first : second).ToString();
					if (roles.ContainsKey(key))
					{
						roles[key]["score"] = score;
					}
					break;
				}
			}
		}
		danceData["roles"] = roles;
		// Writes the document back before the event so listeners reading danceData see the new
		// scores.
		EventControl<DanceControl, int>.instance.danceData = danceData.ToJson();
		EventControl<DanceControl, int>.instance.TriggerEvent(DanceEvent.RoleState, new object[]
		{
			state.ToJson()
		});
	}

	/// <summary>
	/// Reports a choice: slot is the chooser's slot and choose_slot is the chosen role's slot, both
	/// looked up by name.
	/// </summary>
	private void OnGXClubDanceOvertrueACK(Message message)
	{
		message.Clear();
		string roleName = string.Empty;
		string chooseName = string.Empty;
		message.Pop(ref roleName).Pop(ref chooseName);
		JsonData danceData = JsonMapper.ToObject(EventControl<DanceControl, int>.instance.danceData);
		JsonData result = new JsonData();
		result["slot"] = danceData["slots"][roleName];
		result["choose_slot"] = danceData["slots"][chooseName];
		EventControl<DanceControl, int>.instance.TriggerEvent(ClubEvent.ChooseResult, new object[]
		{
			result.ToJson()
		});
	}

	/// <summary>
	/// The reply order is roleName, roleValue, targetName, targetValue, accepted.
	/// </summary>
	private void OnGXClubDanceACPLoveAck(Message message)
	{
		message.Clear();
		string roleName = string.Empty;
		int roleValue = 0;
		string targetName = string.Empty;
		int targetValue = 0;
		int accepted = 0;
		message.Pop(ref roleName).Pop(ref roleValue).Pop(ref targetName).Pop(ref targetValue).Pop(ref accepted);
		JsonData danceData = JsonMapper.ToObject(EventControl<DanceControl, int>.instance.danceData);
		int roleSlot = danceData["slots"][roleName].ToInt();
		int targetSlot = danceData["slots"][targetName].ToInt();
		// Only accepted == 1 records the pair, appended as [roleSlot, targetSlot] to club_group,
		// and the array is created on first use. The document is written back whatever the
		// outcome.
		if (accepted == 1)
		{
			JsonData groups = (!danceData.ContainsKey("club_group")) ? new JsonData() : danceData["club_group"];
			JsonData group = new JsonData();
			group.Add(roleSlot);
			group.Add(targetSlot);
			groups.Add(group);
			danceData["club_group"] = groups;
		}
		EventControl<DanceControl, int>.instance.danceData = danceData.ToJson();
		// Here slot is the target and choose_slot the requesting role, the reverse of the
		// ChooseResult payload.
		JsonData result = new JsonData();
		result["slot"] = targetSlot;
		result["choose_slot"] = roleSlot;
		result["success"] = (accepted == 1);
		EventControl<DanceControl, int>.instance.TriggerEvent(ClubEvent.ApproveResult, new object[]
		{
			result.ToJson()
		});
	}

	/// <summary>
	/// Builds end-of-dance statistics from playerCount entries. Each entry has a fixed field block,
	/// then rewardCount reward triples, then a star and diamond block.
	/// </summary>
	private void OnGXClubDanceAllEndAck(Message message)
	{
		message.Clear();
		int playerCount = 0;
		message.Pop(ref playerCount);
		JsonData statis = new JsonData();
		List<JsonData> players = new List<JsonData>();
		for (int i = 0; i != playerCount; i++)
		{
			int headID = 0;
			string head = string.Empty;
			string nickname = string.Empty;
			int score = 0;
			int earnExp = 0;
			int earnGold = 0;
			int energy = 0;
			int vipExtraExp1 = 0;
			int vipExtraExp2 = 0;
			int extraExp = 0;
			string extraExpInfo = string.Empty;
			int vipExtraGold1 = 0;
			int vipExtraGold2 = 0;
			int extraGold = 0;
			string extraGoldInfo = string.Empty;
			int rewardCount = 0;
			// Every field is popped for every player, local or not, because the next player's data
			// follows directly in the same message.
			message.Pop(ref headID).Pop(ref head).Pop(ref nickname).Pop(ref score).Pop(ref earnExp).Pop(ref earnGold).Pop(ref energy).Pop(ref vipExtraExp1).Pop(ref vipExtraExp2).Pop(ref extraExp).Pop(ref extraExpInfo).Pop(ref vipExtraGold1).Pop(ref vipExtraGold2).Pop(ref extraGold).Pop(ref extraGoldInfo).Pop(ref rewardCount);
			JsonData rewards = new JsonData();
			for (int j = 0; j != rewardCount; j++)
			{
				int rewardID = 0;
				int times = 0;
				int days = 0;
				message.Pop(ref rewardID).Pop(ref times).Pop(ref days);
				// Only the local user's rewards are kept, matched by nickname against UserMgr's
				// UserName.
				if (nickname == UserMgr.getInstance.UserName)
				{
					JsonData reward = new JsonData();
					reward["rewardID"] = rewardID;
					reward["times"] = times;
					reward["days"] = days;
					rewards.Add(reward);
				}
			}
			if (rewardCount > 0 && nickname == UserMgr.getInstance.UserName)
			{
				statis["rewards"] = rewards;
			}
			byte orignalStars = 0;
			byte nowStars = 0;
			int innings = 0;
			int earnDiamond = 0;
			int diamond = 0;
			message.Pop(ref orignalStars).Pop(ref nowStars).Pop(ref innings).Pop(ref earnDiamond).Pop(ref diamond);
			// The info block is built only for the local user. If no nickname matches, statis has
			// neither info nor marriageState.
			if (nickname == UserMgr.getInstance.UserName)
			{
				JsonData info = new JsonData();
				info["playerCount"] = playerCount;
				info["earnExp"] = earnExp;
				info["earnGold"] = earnGold;
				info["heart"] = 0;
				info["energy"] = energy;
				info["vipExtraExp1"] = vipExtraExp1;
				info["vipExtraExp2"] = vipExtraExp2;
				info["extraExp"] = extraExp;
				info["extraExpInfo"] = extraExpInfo;
				info["vipExtraGold1"] = vipExtraGold1;
				info["vipExtraGold2"] = vipExtraGold2;
				info["extraGold"] = extraGold;
				info["extraGoldInfo"] = extraGoldInfo;
				info["orignalStars"] = (int)orignalStars;
				info["nowStars"] = (int)nowStars;
				info["innings"] = innings;
				info["earnDiamond"] = earnDiamond;
				info["diamond"] = diamond;
				statis["info"] = info;
			}
			JsonData player = new JsonData();
			player["head"] = head;
			player["nickname"] = nickname;
			player["score"] = score;
			// The final roles list always carries grade and combo as 0.
			player["grade"] = 0;
			player["combo"] = 0;
			players.Add(player);
		}
		if (statis.ContainsKey("info"))
		{
			statis["info"]["marriageState"] = 0;
		}
		JsonData sortedRoles = new JsonData();
		// Sorts by score from highest to lowest, using the sign of the difference.
		players.Sort((JsonData x, JsonData y) => Math.Sign(y["score"].ToInt() - x["score"].ToInt()));
		Dictionary<int, int> rankBySlot = new Dictionary<int, int>();
		JsonData danceData = JsonMapper.ToObject(EventControl<DanceControl, int>.instance.danceData);
		int index = 0;
		int rank = 0;
		// Assigns dense ranks. A paired partner takes the rank of whichever pair member is reached
		// first, and rank does not advance for the partner. For example, with slot 1 (900) paired
		// with slot 2 (700) and slot 3 at 800, slot 1 gets 0 and reserves 0 for slot 2, slot 3
		// gets 1, and slot 2 then reads 0.
		while (index != players.Count)
		{
			JsonData role = players[index];
			string roleName = role["nickname"].ToString();
			int slot = danceData["slots"][roleName].ToInt();
			if (rankBySlot.ContainsKey(slot))
			{
				role["rank"] = rankBySlot[slot];
			}
			else
			{
				if (danceData.ContainsKey("club_group"))
				{
					JsonData groups = danceData["club_group"];
					for (int j = 0; j != groups.Count; j++)
					{
						int first = groups[j][0].ToInt();
						int second = groups[j][1].ToInt();
						if (first == slot || second == slot)
						{
							int partner = (first != slot) ? first : second;
							// The partner's rank is reserved only if its slot exists in roles.
							if (danceData["roles"].ContainsKey(partner.ToString()))
							{
								rankBySlot[partner] = rank;
							}
							break;
						}
					}
				}
				rankBySlot[slot] = rank;
				role["rank"] = rank;
				rank++;
			}
			sortedRoles.Add(role);
			index++;
		}
		statis["roles"] = sortedRoles;
		EventControl<DanceControl, int>.instance.TriggerEvent(DanceEvent.StatisDance, new object[]
		{
			statis.ToJson()
		});
	}

	/// <summary>
	/// Reads as many rewardID, times and days triples as GlobalManager.clubRewardCount gives,
	/// because no count is popped from this reply.
	/// </summary>
	private void OnGXClubDanceRewardAck(Message message)
	{
		message.Clear();
		JsonData statis = new JsonData();
		JsonData rewards = new JsonData();
		for (int i = 0; i != Singleton<GlobalManager>.instance.clubRewardCount; i++)
		{
			int rewardID = 0;
			int times = 0;
			int days = 0;
			message.Pop(ref rewardID).Pop(ref times).Pop(ref days);
			JsonData reward = new JsonData();
			reward["rewardID"] = rewardID;
			reward["times"] = times;
			reward["days"] = days;
			rewards.Add(reward);
		}
		statis["rewards"] = rewards;
		EventControl<DanceControl, int>.instance.TriggerEvent(ClubStatisEvent.StatisDance, new object[]
		{
			statis.ToJson()
		});
	}
}
