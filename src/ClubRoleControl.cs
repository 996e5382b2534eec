/*
 * Stages a club matching round for dance roles: it moves role models between stage positions,
 * plays gender-specific motions, parents gift objects to hands and keeps per-role and per-pair
 * heart score labels in place. Server-driven events registered in Awake arrive as JSON strings and
 * drive the flow: roles are shown, one moves to the choose position, others line up on approve
 * positions, and the final result pairs them up. `_roleSlots` is the shared state: entry i is the
 * index in `slots` where role i stands, and every lookup of "who stands where" goes through it.
 * The shared `danceData` JSON on the `EventControl` hub is re-parsed on each use and is written
 * back only when a heart is added.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MyJSON;

public class ClubRoleControl : MonoBehaviour
{
	/// <summary>
	/// Motion clip names indexed by the integer value of a `MatchMotionFlag`; an empty entry makes
	/// `PlayMotion` fall back to the wait motion.
	/// </summary>
	[SerializeField] private string[] maleMotions;
	[SerializeField] private string[] femaleMotions;

	/// <summary>
	/// Entries 0..N-1 are per-role heart labels, where N is the role count. Entry N+i is the merged
	/// heart of club group i.
	/// </summary>
	public Transform[] hearts;
	/// <summary>
	/// Stage positions in the layout given by the slot properties below. Example with N=6: homes
	/// 0-5, show 6, choose 7, approve 8-13, with 13 as the final approve spot, and pairs from 14.
	/// </summary>
	public Transform[] slots;
	/// <summary>
	/// Indexed by role index and picked by that role's gender. Null entries are skipped everywhere.
	/// </summary>
	public Transform[] maleGifts;
	public Transform[] femaleGifts;

	public string[] extraFields;
	public GameObject[] extraItems;

	private delegate void CallBack();

	/// <summary>
	/// Sorted by registered slot, so `danceRoles` index order follows slot order.
	/// </summary>
	private class ClubRolesData
	{
		public SortedDictionary<int, DanceRole> danceRoleGroup = new SortedDictionary<int, DanceRole>();
		public List<int> roleSlots = new List<int>();
	}

	private ClubRolesData _clubRolesData = new ClubRolesData();

	public DanceRole[] danceRoles
	{
		// Builds a fresh array on each access, so the role index used throughout is the position
		// in sorted slot order.
		get { return new List<DanceRole>(_clubRolesData.danceRoleGroup.Values).ToArray(); }
	}
	private SortedDictionary<int, DanceRole> _danceRoleGroup
	{
		get { return _clubRolesData.danceRoleGroup; }
	}
	private List<int> _roleSlots
	{
		get { return _clubRolesData.roleSlots; }
	}
	private int _showSlot
	{
		// Position where a role is shown alone, right after the N home positions.
		get { return danceRoles.Length; }
	}
	private int _chooseSlot
	{
		get { return _showSlot + 1; }
	}
	private int _approveBeginSlot
	{
		get { return _chooseSlot + 1; }
	}
	private int _approveEndSlot
	{
		// Covers N approve positions. `_approveSlot` reuses the last one as the accepted approve
		// spot.
		get { return _approveBeginSlot + danceRoles.Length - 1; }
	}
	private int _approveSlot
	{
		get { return _approveEndSlot; }
	}
	private int _clubBeginSlot
	{
		// First of the 2G positions that matched pairs move to at the end of the round.
		get { return _approveSlot + 1; }
	}

	void Awake()
	{
		//报名
		EventControl<DanceControl, int>.instance.AddEventHanlder(RoleEvent.SignUp, RegisterRole);

		//播音中事件
		EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.OnlookerSet, ShowHearts);
		EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.StartNotes, ShowHearts);
		EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.RoleState, UpdateHearts);
		EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.RoleLeave, RoleLeave);
		EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.EndNotes, PlayEndMotion);
		EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.OnlookerEnd, PlayEndMotion);

		//约会规则相关
		EventControl<DanceControl, int>.instance.AddEventHanlder(ClubEvent.ShowRole, ShowRole); 
		EventControl<DanceControl, int>.instance.AddEventHanlder(ClubEvent.MatchRole, MatchRole);
		EventControl<DanceControl, int>.instance.AddEventHanlder(ClubEvent.MatchApprove, MatchApprove);

		EventControl<DanceControl, int>.instance.AddEventHanlder(ClubEvent.ChooseFinish, ChooseFinish);
		EventControl<DanceControl, int>.instance.AddEventHanlder(ClubEvent.ChooseResult, ChooseResult);
		EventControl<DanceControl, int>.instance.AddEventHanlder(ClubEvent.ApproveResult, ApproveResult);

		EventControl<DanceControl, int>.instance.AddEventHanlder(ClubEvent.MatchResult, MatchResult);
		EventControl<DanceControl, int>.instance.AddEventHanlder(ClubEvent.ClubStart, ClubStart);
	}
	
	void LateUpdate()
	{		
		// Keeps each visible per-role heart 0.3 above the head. It adds the offset between the
		// head target and the widget bounds centre instead of setting the position outright.
		for(int i = 0; i != danceRoles.Length; ++ i)
		{
			if (danceRoles[i].head == null || hearts[i] == null)
			{
				continue;
			}

			Bounds bounds = NGUIMath.CalculateAbsoluteWidgetBounds(hearts[i]);
			hearts[i].position += danceRoles[i].head.position + new Vector3(0, 0.3f) - bounds.center;
		}

		JsonData danceData = JsonMapper.ToObject(EventControl<DanceControl, int>.instance.danceData);
		JsonData heartsGroup = danceData ["club_group"];
		// Places each active merged heart between the pair's waists. If one partner has left, it
		// uses the remaining role's waist and the x of the neighbouring stage position, then pulls
		// the heart 0.1 toward the camera on z.
		for (int i = 0; i != heartsGroup.Count; ++ i)
		{
			if(!hearts[danceRoles.Length + i].gameObject.activeInHierarchy)
			{
				continue;
			}

			int roleLeftSlot = heartsGroup [i][0].ToInt();
			int roleRightSlot = heartsGroup [i][1].ToInt();

			bool leftLeave = !(danceData ["roles"].ContainsKey(roleLeftSlot.ToString()));
			bool rightLeave = !(danceData ["roles"].ContainsKey(roleRightSlot.ToString()));

			if (leftLeave && rightLeave)
			{
				hearts[danceRoles.Length + i].gameObject.SetActive(false);
			}
			else if (leftLeave)
			{
				Vector3 posA = danceRoles[roleRightSlot].waist.position;
				Vector3 posB = danceRoles[roleRightSlot].waist.position;
				// The partner that left was on the left, so the slot one position to the left of
				// the remaining right role stands in for it.
				posB.x = slots[_roleSlots[roleRightSlot]-1].position.x;
				hearts[danceRoles.Length + i].position = (posA + posB)*0.5f + new Vector3(0, 0, 0.1f);
			}
			else if (rightLeave)
			{
				Vector3 posA = danceRoles[roleLeftSlot].waist.position;
				Vector3 posB = danceRoles[roleLeftSlot].waist.position;
				posB.x = slots[_roleSlots[roleLeftSlot]+1].position.x;
				hearts[danceRoles.Length + i].position = (posA + posB)*0.5f + new Vector3(0, 0, 0.1f);
			}
			else
			{
				Vector3 posA = danceRoles[roleLeftSlot].waist.position;
				Vector3 posB = danceRoles[roleRightSlot].waist.position;
				hearts[danceRoles.Length + i].position = (posA + posB)*0.5f + new Vector3(0, 0, 0.1f);
			}
		}
	}

	void RegisterRole(object[] args)
	{
		string roleData = (string)args [0];
		JsonData data = JsonMapper.ToObject (roleData);
		int slot = data ["slot"].ToInt ();
		// Re-registering the same slot replaces the role, so the count does not grow.
		_danceRoleGroup[slot] = (DanceRole)args[1];
		
		// Appends a home position equal to the index for each new role, keeping `_roleSlots` the
		// same length as the role group. Example: 3 entries and 4 roles add one entry with value
		// 3.
		for (int i = _roleSlots.Count; i != _danceRoleGroup.Count; ++ i)
		{
			_roleSlots.Add(i);
		}
	}

	//用于隐藏的动画部件的恢复
	void ShowHearts(object[] args)
	{
		for(int i = 0; i != danceRoles.Length; ++ i)
		{
			if (danceRoles[i].head == null)
			{
				continue;
			}

			// Activated before the label lookup because `GetComponentInChildren` without
			// `includeInactive` only finds components on active objects.
			hearts[i].gameObject.SetActive(true);
			hearts[i].GetComponentInChildren<UILabel>().param = "0";
		}
	}

	void UpdateHearts(object[] args)
	{
		string scoreJsonString = (string)args[0];
		JsonData scoreData = JsonMapper.ToObject(scoreJsonString);
		string enemyUserName = scoreData["UserName"].ToString();
		int nowScore = scoreData["nowScore"].ToInt();
		JsonData danceData = JsonMapper.ToObject(EventControl<DanceControl, int>.instance.danceData);
		// Maps the scoring user to a role slot through `danceData["slots"]`. If that slot belongs
		// to a club group, the score goes to the group's merged heart at N+i instead.
		int slot = danceData["slots"][enemyUserName].ToInt();
		
		if(danceData.ContainsKey("club_group"))
		{
			JsonData heartsGroup = danceData["club_group"];
			for (int i = 0; i != heartsGroup.Count; ++ i)
			{
				if(heartsGroup[i].Contains(slot))
				{
					slot = danceRoles.Length+i;
					break;
				}
			}
		}
		
		// Hidden hearts are not updated, so a score that arrives while a heart is hidden is
		// dropped for that heart.
		if (hearts[slot].gameObject.activeInHierarchy)
		{
			hearts[slot].GetComponentInChildren<UILabel>().param = nowScore.ToString();
		}
	}

	void RoleLeave(object[] args)
	{
		string leaveData = (string)args[0];
		JsonData data = JsonMapper.ToObject(leaveData);
		int slot = data["slot"].ToInt();

		if (hearts[slot] != null)
		{
			hearts[slot].gameObject.SetActive(false);
		}

		JsonData danceData = JsonMapper.ToObject(EventControl<DanceControl, int>.instance.danceData);
		JsonData heartsGroup = danceData["club_group"];
		// Handles only the first group containing the leaving slot. The merged heart is hidden,
		// and the group dropped from the parsed data, only when the partner is also gone from
		// `roles`.
		for (int i = 0; i != heartsGroup.Count; ++ i)
		{
			int leftSlot = heartsGroup[i][0].ToInt();
			int rightSlot = heartsGroup[i][1].ToInt();
			if(leftSlot != slot && rightSlot != slot)
			{
				continue;
			}

			int groupSlot = leftSlot == slot ? rightSlot : leftSlot;
			if (!danceData ["roles"].ContainsKey (groupSlot.ToString()))
			{
				hearts[danceRoles.Length + i].gameObject.SetActive(false);
				heartsGroup.RemoveAt(i);
			}

			break;
		}
	}

	void PlayEndMotion(params object[] args)
	{
		// Hides every merged heart, then plays the back motion for both roles of each group. The
		// motion is chosen by whether the two genders match.
		for(int i = danceRoles.Length; i != hearts.Length; ++ i)
		{
			hearts[i].gameObject.SetActive(false);
		}

		JsonData danceData = JsonMapper.ToObject(EventControl<DanceControl, int>.instance.danceData);
		JsonData heartsGroup = danceData["club_group"];
		
		for (int i = 0; i != heartsGroup.Count; ++ i)
		{
			int leftSlot = heartsGroup[i][0].ToInt();
			int rightSlot = heartsGroup[i][1].ToInt();

			DanceRole leftRole = danceRoles[leftSlot];
			DanceRole rightRole = danceRoles[rightSlot];
			PlayMotion(leftSlot, leftRole.gender == rightRole.gender ? MatchMotionFlag.BackMaleToMale : MatchMotionFlag.BackFemaleToMale);
			PlayMotion(rightSlot, leftRole.gender == rightRole.gender ? MatchMotionFlag.BackMaleToFemale : MatchMotionFlag.BackFemaleToMale);
		}
	}

	void ShowRole(object[] args)
	{
		string data = (string)args[0];
		JsonData dataJD = JsonMapper.ToObject(data);
		int slot = dataJD["slot"].ToInt();
		
		// A role's home position equals its index, so `TransformTween(prevSlot, prevSlot)` sends
		// whoever occupies the show position back home before the new role moves there.
		if (_roleSlots.Contains(_showSlot))
		{
			int prevSlot = _roleSlots.IndexOf(_showSlot);
			TransformTween(prevSlot, prevSlot);
		}
		
		TransformTween(slot, _showSlot);
	}

	void MatchRole(object[] args)
	{
		string data = (string)args[0];
		JsonData dataJD = JsonMapper.ToObject(data);
		int chooseRoleSlot = dataJD["slot"].ToInt();
		int mySlot = EventControl<DanceControl, int>.instance.GetDanceData("my_slot").ToInt();

		// Sends every role that is not at home back home with the wait motion. The chosen role
		// then moves to the choose position, and the local player gets the choose trigger once its
		// own tween ends.
		for (int i = 0; i != danceRoles.Length; ++ i)
		{
			danceRoles[i].PlayWaitMotion();
			if (_roleSlots[i] != i)
			{
				TransformTween(i, i);
			}

			if (i == chooseRoleSlot)
			{
				PlayTransformMotion(chooseRoleSlot, MatchMotionFlag.Choose, _chooseSlot);
			}
			else if (i == mySlot)
			{
				ShowChooseTrigger(mySlot);
			}
		}

		// Gifts from a previous choose/approve round are hidden.
		foreach (Transform item in maleGifts)
		{
			if(item == null)
			{
				continue;
			}
			item.gameObject.SetActive(false);
		}
		foreach (Transform item in femaleGifts)
		{
			if(item == null)
			{
				continue;
			}
			item.gameObject.SetActive(false);
		}
	}

	//匹配确认被服务器通知
	void MatchApprove(object[] args)
	{
		string data = (string)args[0];
		JsonData dataJD = JsonMapper.ToObject(data);
		// `approve_trigger` is an offset from `_approveBeginSlot`. The role standing on that
		// approve position is found through `_roleSlots.IndexOf`, and its name is read from
		// `roles` under its index as a string key.
		int approveSlot = dataJD ["approve_trigger"].ToInt();

		JsonData dataApprove = new JsonData();
		JsonData allData = JsonMapper.ToObject (EventControl<DanceControl, int>.instance.danceData);
		dataApprove ["roleName"] = allData ["roles"][_roleSlots.IndexOf(_approveBeginSlot + approveSlot).ToString()]["name"].ToString ();
		EventControl<DanceControl, int>.instance.TriggerEvent(ClubEvent.ApproveRequest, dataApprove.ToJson());
	}

	//不想选谁
	void ChooseFinish(object[] args)
	{
		//检查是否选择了确认
		for (int i = _approveBeginSlot; i != _approveEndSlot; ++ i)
		{
			if (_roleSlots.Contains(i))
			{
				return;
			}
		}

		//未选择确认
		if (_roleSlots.Contains(_approveSlot))
		{
			return;
		}

		//错过了确认
		PlayMotion(_roleSlots.IndexOf(_chooseSlot), MatchMotionFlag.ChooseFailure);
	}

	//出现选择结果
	void ChooseResult(object[] args)
	{
		string chooseResultData = (string)args[0];
		JsonData dataJD = JsonMapper.ToObject(chooseResultData);
		int slot = dataJD["slot"].ToInt();
		int chooseSlot = dataJD["choose_slot"].ToInt();	//角色选了选择
		
		//选择错误
		if (_roleSlots.IndexOf(_chooseSlot) != chooseSlot)
		{
			return;
		}

		// Finds the first free approve position. If the final approve spot is already taken, it
		// starts one further. Example N=6: begin 8, end 13; with 8 and 9 occupied, the role goes
		// to 10. The loop stops at the end position even if it is occupied.
		int approveRoleSlot = _approveBeginSlot;
		if (_roleSlots.Contains(_approveSlot))	//角色已经移动到确认
		{
			approveRoleSlot ++;
		}
		while(approveRoleSlot != _approveEndSlot && _roleSlots.Contains (approveRoleSlot))
		{
			approveRoleSlot ++;
		}

		PlayTransformMotion(slot, MatchMotionFlag.Approve, approveRoleSlot, delegate(UITweener tween)
		{
			// After the move ends, the approve switch is shown only to the chooser's own client,
			// and only while nobody has been accepted onto the final approve spot. The trigger is
			// 1-based, so position 10 with begin 8 gives 3.
			int mySlot = EventControl<DanceControl, int>.instance.GetDanceData("my_slot").ToInt();
			if (mySlot != chooseSlot || _roleSlots.Contains(_approveSlot))
			{
				return;
			}

			JsonData approveSwitchData = new JsonData();
			approveSwitchData["approve_trigger"] = approveRoleSlot - _approveBeginSlot + 1;
			approveSwitchData["show"] = true;
			JsonData posData = new JsonData();
			posData["x"] = danceRoles[slot].head.position.x;
			posData["y"] = danceRoles[slot].head.position.y + 0.2f;
			approveSwitchData["pos"] = posData;
			EventControl<DanceControl, int>.instance.TriggerEvent(ClubEvent.ApproveSwitch, approveSwitchData.ToJson());
		});

		// Gives the approving role a gift in its right hand and adds one heart to the role on the
		// choose position.
		Transform gift = danceRoles[slot].gender == Gender.Male ? maleGifts[slot] : femaleGifts[slot];
		if (gift != null)
		{
			gift.gameObject.SetActive(true);
			AddChild(danceRoles[slot].rightHand, gift);
		}

		HeartsAdd(_chooseSlot);
	}

	//出现确认结果
	void ApproveResult(object[] args)
	{
		string approveResultData = (string)args[0];
		JsonData dataJD = JsonMapper.ToObject(approveResultData);
		int approveSlot = dataJD["slot"].ToInt();				//角色选了确认
		int chooseSlot = dataJD["choose_slot"].ToInt();	//角色选了选择

		// Compares against the role on the choose position. A match means the approve is accepted;
		// otherwise the two roles' heart scores are swapped.
		if (chooseSlot == _roleSlots.IndexOf(_chooseSlot))
		{
			// Iterates a copy because `TransformTween` writes into `_roleSlots` synchronously,
			// which would invalidate an enumerator over the list itself.
			foreach(int realApproveSlot in _roleSlots.ToArray())
			{
				if (realApproveSlot == _roleSlots[approveSlot])
				{
					int slot = _roleSlots.IndexOf(_chooseSlot);
					// The accepted role moves to the final approve spot. When that move finishes,
					// the chooser plays the success motion, the gift moves from the approver to
					// the chooser's hand, and both hearts gain one.
					TransformTween(approveSlot, _approveSlot, delegate(UITweener tween)
					{
						PlayMotion(slot, MatchMotionFlag.ChooseSuccess);

						Transform approveGift = danceRoles[approveSlot].gender == Gender.Male ? maleGifts[approveSlot] : femaleGifts[approveSlot];
						if (approveGift != null)
						{
							approveGift.gameObject.SetActive(false);
						}

						Transform chooseGift = danceRoles[approveSlot].gender == Gender.Male ? maleGifts[slot] : femaleGifts[slot];
						if (chooseGift != null)
						{
							chooseGift.gameObject.SetActive(true);
							AddChild(danceRoles[slot].rightHand, chooseGift);
						}

						HeartsAdd(_chooseSlot);
						HeartsAdd(_approveSlot);
					});
				}
				else if (realApproveSlot >= _approveBeginSlot && realApproveSlot < _approveEndSlot)
				{
					int slot = _roleSlots.IndexOf(realApproveSlot);
					PlayTransformMotion(slot, MatchMotionFlag.ApproveFailure, slot);	//不跳到确认

					JsonData motionResult = new JsonData();
					motionResult["slot"] = slot;
					EventControl<DanceControl, int>.instance.TriggerEvent(ClubEvent.ApproveFailure, motionResult.ToJson());
				}
			}
		}
		//错认了对象 重新将喜欢度上色
		else
		{			
			// Activates both hearts for the swap, then restores each to its earlier visibility so
			// that only the label values change.
			bool showApproveHearts = hearts[approveSlot].gameObject.activeInHierarchy;
			bool showChooseHearts = hearts[chooseSlot].gameObject.activeInHierarchy;
			
			hearts[approveSlot].gameObject.SetActive(true);
			hearts[chooseSlot].gameObject.SetActive(true);
			UILabel approveSlotLable = hearts[approveSlot].GetComponent<UILabel>();
			UILabel chooseSlotLable = hearts[chooseSlot].GetComponent<UILabel>();

			string approveScoreBak = approveSlotLable.param;
			string chooseScoreBak = chooseSlotLable.param;
			approveSlotLable.param = chooseScoreBak;
			chooseSlotLable.param = approveScoreBak;

			hearts[approveSlot].gameObject.SetActive(showApproveHearts);
			hearts[chooseSlot].gameObject.SetActive(showChooseHearts);
		}
	}

	//最终结果匹配
	void MatchResult(object[] args)
	{
		// Mirrors the reset in `MatchRole`: everyone goes home with the wait motion and all gifts
		// are hidden.
		for (int i = 0; i != danceRoles.Length; ++ i)
		{
			danceRoles[i].PlayWaitMotion();
			if (_roleSlots[i] != i)
			{
				TransformTween(i, i);
			}
		}

		//gift reset
		foreach (Transform item in maleGifts)
		{
			if(item == null)
			{
				continue;
			}
			item.gameObject.SetActive(false);
		}
		foreach (Transform item in femaleGifts)
		{
			if(item == null)
			{
				continue;
			}
			item.gameObject.SetActive(false);
		}

		JsonData danceData = JsonMapper.ToObject(EventControl<DanceControl, int>.instance.danceData);
		//未匹配
		if (!(danceData.ContainsKey("club_group")))
		{
			return;
		}
		
		JsonData groupData = danceData["club_group"];		
		// The offset is G(G+1)/2 - 1 for G groups. Example: G=1 gives 0, G=2 gives 2, G=3 gives 5.
		// Pair i then takes positions clubBegin+offset+2i (left) and +2i+1 (right).
		int mergedGroupOffset = (1 + groupData.Count) * groupData.Count >> 1;
		mergedGroupOffset -= 1;
		for (int i = 0; i != groupData.Count; ++ i)
		{
			int leftSlot = groupData[i][0].ToInt ();
			int rightSlot = groupData[i][1].ToInt ();
			int mergeSlot = danceRoles.Length + i;

			// When the left role arrives, it plays its success motion and starts merging the two
			// hearts into merged heart N+i.
			TransformTween(leftSlot, _clubBeginSlot + mergedGroupOffset + i * 2, delegate(UITweener tween)
			            {
				PlayMotion(leftSlot, MatchMotionFlag.MatchSuccessLeft);
				HeartsMergeAnimation(leftSlot, rightSlot, mergeSlot);
			});

			TransformTween(rightSlot, _clubBeginSlot + mergedGroupOffset + i * 2 + 1, delegate(UITweener tween)
			               {
				PlayMotion(rightSlot, MatchMotionFlag.MatchSuccessRight);
			});
		}
		
		// `TransformTween` has already recorded the paired roles' positions as at or past
		// `_clubBeginSlot`, so this loop only moves unpaired roles. They are packed into home
		// positions while the middle 2G positions are skipped. Example N=6, G=1: unpaired roles
		// fill 0, 1, 4 and 5.
		int lastRoleFixPos = 0;
		for(int i = 0; i != danceRoles.Length; ++ i)
		{
			if (_roleSlots[i] >= _clubBeginSlot)
			{
				continue;
			}
			
			if (_roleSlots[i] != lastRoleFixPos)
			{
				TransformTween(i, lastRoleFixPos);
			}
			
			++ lastRoleFixPos;
			if (lastRoleFixPos == (danceRoles.Length - (groupData.Count<<1))>>1)
			{
				lastRoleFixPos = (danceRoles.Length + (groupData.Count<<1))>>1;
			}
		}
	}

	//匹配开始
	void ClubStart(object[] args)
	{
		foreach(DanceRole role in danceRoles)
		{
			role.PlayWaitMotion();
		}
	}

	void HeartsMergeAnimation(int leftSlot, int rightSlot, int mergeSlot)
	{
		// The array entries are nulled, so `LateUpdate` and later lookups no longer touch these
		// two hearts; only the local references are animated.
		Transform leftHearts = hearts[leftSlot];
		Transform rightHearts = hearts[rightSlot];
		hearts[leftSlot] = hearts[rightSlot] = null;

		JsonData danceData = JsonMapper.ToObject(EventControl<DanceControl, int>.instance.danceData);
		bool leftLeave = !(danceData ["roles"].ContainsKey(leftSlot.ToString()));
		bool rightLeave = !(danceData ["roles"].ContainsKey(rightSlot.ToString()));
		// If both roles have left, every heart of the pair is hidden and no merge runs.
		if (leftLeave && rightLeave)
		{
			leftHearts.gameObject.SetActive(false);
			rightHearts.gameObject.SetActive(false);
			hearts[mergeSlot].gameObject.SetActive(false);
			return;
		}
		
		Vector3 pos = (slots[leftSlot].position + slots[rightSlot].position)*0.5f;
		// The target is the midpoint of the waists. For a role that has left, the other role's
		// waist at that role's slot x is used instead.
		if (leftLeave)
		{
			Vector3 posA = danceRoles[rightSlot].waist.position;
			Vector3 posB = danceRoles[rightSlot].waist.position;
			posB.x = slots[leftSlot].position.x;
			pos = (posA + posB)*0.5f;
		}
		else if (rightLeave)
		{
			Vector3 posA = danceRoles[leftSlot].waist.position;
			Vector3 posB = danceRoles[leftSlot].waist.position;
			posB.x = slots[rightSlot].position.x;
			pos = (posA + posB)*0.5f;
		}
		else
		{
			Vector3 posA = danceRoles[leftSlot].waist.position;
			Vector3 posB = danceRoles[rightSlot].waist.position;
			pos = (posA + posB)*0.5f;
		}
		pos.z += 0.1f;
		
		// Only the tween of the heart whose role is still present finishes the merge. The right
		// heart always hides when its own tween ends.
		TweenPosition.Begin(leftHearts.gameObject, 0.3f, pos, true, delegate(UITweener tween)
		{
			if (!leftLeave)
			{
				HeartsMergeEnd(leftSlot, rightSlot, mergeSlot, leftHearts, rightHearts);
			}
		});
		
		TweenPosition.Begin(rightHearts.gameObject, 0.3f, pos, true, delegate(UITweener tween)
		{
			if (leftLeave)
			{
				HeartsMergeEnd(leftSlot, rightSlot, mergeSlot, leftHearts, rightHearts);
			}
			rightHearts.gameObject.SetActive(false);
		});
	}

	void HeartsMergeEnd(int leftSlot, int rightSlot, int mergeSlot, Transform leftHearts, Transform rightHearts)
	{
		// Both hearts are activated so `GetComponentInChildren` can read their labels. Scores are
		// summed into the merged heart, e.g. 3 and 4 give 7, which is shown only if at least one
		// role remains.
		leftHearts.gameObject.SetActive(true);
		rightHearts.gameObject.SetActive(true);
		
		int leftScore = int.Parse(leftHearts.GetComponentInChildren<UILabel>().param);
		int rightScore = int.Parse(rightHearts.GetComponentInChildren<UILabel>().param);
		
		leftHearts.gameObject.SetActive(false);
		JsonData danceData = JsonMapper.ToObject(EventControl<DanceControl, int>.instance.danceData);
		if (danceData ["roles"].ContainsKey(leftSlot.ToString()) || danceData ["roles"].ContainsKey(rightSlot.ToString()))
		{
			hearts[mergeSlot].gameObject.SetActive(true);
			hearts[mergeSlot].GetComponentInChildren<UILabel>().param = (leftScore+rightScore).ToString();
		}
	}
		
	//播动作
	void PlayMotion(params object[] args)
	{
		// Entry point for a JSON payload carrying `slot` and `motion_flag`.
		string data = (string)args[0];
		JsonData dataJD = JsonMapper.ToObject(data);
		int slot = dataJD["slot"].ToInt();
		int motionFlag = dataJD["motion_flag"].ToInt();		
		PlayMotion(slot, motionFlag);
	}

	void PlayTransformMotion(int slot, MatchMotionFlag motionFlag, int to, UITweener.OnFinished onFinished = null, CallBack callback = null)
	{
		PlayTransformMotion (slot, (int)motionFlag, to, onFinished, callback);
	}
	/// <summary>
	/// The tween is started before the motion. The movement waits for any running tween, but the
	/// motion starts immediately.
	/// </summary>
	void PlayTransformMotion(int slot, int motionFlag, int to, UITweener.OnFinished onFinished = null, CallBack callback = null)
	{
		TransformTween (slot, to, onFinished, callback);
		PlayMotion (slot, motionFlag);
	}

	void PlayMotion(int slot, MatchMotionFlag motionFlag)
	{
		PlayMotion(slot, (int)motionFlag);
	}
	void PlayMotion(int slot, int motionFlag)
	{
		// Picks the motion table by the role's gender. An empty name falls back to the wait motion
		// instead of playing a clip.
		string[] motions = danceRoles[slot].gender == Gender.Male ? maleMotions : femaleMotions;
		string motion = motions[motionFlag];
		if (string.IsNullOrEmpty(motion))
		{
			danceRoles[slot].PlayWaitMotion();
			return;
		}
		
		danceRoles[slot].PlayDanceMotion("Motion/ClubDance", motions[motionFlag]);
	}

	void TransformTween(int slot, int to, UITweener.OnFinished onFinished = null, CallBack callback = null)
	{
		StartCoroutine(TransformTweenCoroutine(slot, to, onFinished, callback));
	}

	IEnumerator TransformTweenCoroutine(int slot, int to, UITweener.OnFinished onFinished = null, CallBack callback = null)
	{
		// The new position is recorded before waiting. `StartCoroutine` runs this first step at
		// once, so callers see the updated `_roleSlots` right after `TransformTween` returns.
		_roleSlots[slot] = to;
		
		TweenTransform tween = danceRoles[slot].GetComponent<TweenTransform>();
		// Waits for any running `TweenTransform` on the role, so the 0.3s moves queue instead of
		// interrupting each other.
		while (tween != null && tween.enabled)
		{
			yield return 1;
		}
		
		TweenTransform.Begin(danceRoles[slot].gameObject, 0.3f, slots[to]).onFinished = onFinished;
		
		// `callback` runs as soon as the tween starts; `onFinished` fires when it ends.
		if(callback != null)
		{
			callback();
		}
	}

	IEnumerator CallBackCoroutine(float duration, CallBack callback)
	{
		// Timing uses the hub's `realTime`/`TimeSince` instead of frame time, then invokes
		// `callback` once.
		float tempTime = EventControl<DanceControl, int>.instance.realTime;
		while (EventControl<DanceControl, int>.instance.TimeSince(tempTime) < duration)
		{
			yield return 1;
		}

		callback();
	}

	void AddChild(Transform parent, Transform child)
	{
		// Setting `Transform.parent` keeps the world pose. Re-applying the saved local values
		// places the gift at the same offset relative to the hand.
		Vector3 pos = child.localPosition;
		Quaternion rot = child.localRotation;
		Vector3 sca = child.localScale;				
		child.parent = parent;
		child.localPosition = pos;
		child.localRotation = rot;
		child.localScale = sca;
	}

	void ShowChooseTrigger(int slot)
	{
		StartCoroutine(ShowChooseTriggerCoroutine(slot));
	}
	
	IEnumerator ShowChooseTriggerCoroutine(int slot)
	{
		// Waits until the role's move has ended before showing the choose trigger.
		TweenTransform tween = danceRoles[slot].GetComponent<TweenTransform>();
		while (tween != null && tween.enabled)
		{
			yield return 1;
		}		

		JsonData chooseTriggerData = new JsonData();
		chooseTriggerData["show"] = true;
		EventControl<DanceControl, int>.instance.TriggerEvent(ClubEvent.ChooseSwitch, chooseTriggerData.ToJson());
	}

	void HeartsAdd(int slot)
	{
		// Takes a stage position, not a role index, and adds the heart to whoever stands there. If
		// that role has left, its heart is hidden and nothing changes.
		int indexedSlot = _roleSlots.IndexOf(slot);
		JsonData danceData = JsonMapper.ToObject (EventControl<DanceControl, int>.instance.danceData);
		bool leave = !(danceData ["roles"].ContainsKey(indexedSlot.ToString()));
		hearts[indexedSlot].gameObject.SetActive(!leave);
		
		if (leave)
		{
			return;
		}
		
		UILabel heartsLable = hearts[indexedSlot].GetComponentInChildren<UILabel>();
		heartsLable.param = (int.Parse(heartsLable.param) + 1).ToString();
		
		// The new score is written into `danceData` and stored back on the hub before
		// `RefreshScores` fires, so listeners read the updated value.
		danceData["roles"][indexedSlot.ToString()]["score"] = int.Parse(heartsLable.param);
		EventControl<DanceControl, int>.instance.danceData = danceData.ToJson();
		EventControl<DanceControl, int>.instance.TriggerEvent(DanceEvent.RefreshScores);
		
		JsonData clubUIAddHeartsData = new JsonData();
		// The UI effect appears at the stage position passed in, such as the choose position,
		// rather than at the role's current model.
		clubUIAddHeartsData["x"] = (double)slots[slot].position.x;
		clubUIAddHeartsData["y"] = (double)slots[slot].position.y;
		EventControl<DanceControl, int>.instance.TriggerEvent(ClubUIEvent.AddHearts, clubUIAddHeartsData.ToJson());
	}
}
