/*
 * Runs the task dialog against the server's task protocol. Each activation requests the task list
 * one frame later. MSG_TASK_GET_LIST_ACK rebuilds the per-row lists and per-task reward maps,
 * fills the level, name, state and reward grids, and selects row 0. GetTaskInfo selects a clicked
 * row through taskIndex, which GetTask and GetReward then use to send accept or claim requests.
 * Their replies update UserMgr and TaskMgr, show prompts or the level-up effect, and request the
 * list again, so the dialog refreshes through the same list handler.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;


public class StateTask : EventBehaviour
{
	/// <summary>
	/// The code reads nTimes of -1 as a reward measured in days and nDays of -1 as one measured in
	/// a count; a reward with both at -1 gets its own label.
	/// </summary>
	public struct Reward
	{
		public int nItemcode;
		public int nTimes;
		public int nDays;	
	}
	public UILabel LabelContent;
	public UILabel LabelReward;
	public GameObject BtnGet;
	public GameObject BtnGetReward;
	public GameObject BtnClose;
	public GameObject BtnCreateRoom;
	public Popup popupTips;
	private UILabel TipName;
	private UILabel TipDescribe;
	private UIButton ButtonTipUse;
	private UIButton ButtonTipUnUse;

	public GameObject LevelupNode;
	
	
	
	public GridStringContents taskLevel;
	/// <summary>
	/// Row of the selected task. It is kept as a string because GetTaskInfo takes it from an object
	/// name, and every use parses it back into an index for _taskID and _taskLast.
	/// </summary>
	private string taskIndex = "0";
	public GridStringContents taskName;
	public GridStringContents taskState;
	private UIResourceGrid _backpackGridTask;
	public GridIntContents taskAvatar;
	public GridStringContents taskTime;
	private UIResourceGrid _backpackGridReward;
	public GameObject PupMask;
	/// <summary>
	/// _taskID and _taskLast are parallel: entry i holds the ID and state byte of grid row i. Only
	/// tasks found in TaskMgr._discreteInfo are added, so the indices follow the displayed rows.
	/// </summary>
	private List<int> _taskID = new List<int>();
	List<byte> _taskLast = new List<byte>();
	/// <summary>
	/// Maps each task ID in the latest list to its IsFirst byte; a value of 0 makes
	/// MSG_TASK_GET_REWARD_ACK drop that task from TaskMgr._discreteInfo after a claim.
	/// </summary>
	public SortedDictionary<int,byte> _discreteTask = new SortedDictionary<int, byte>();
	/// <summary>
	/// Rewards of the selected task, keyed 0 to n-1 in reply order so the grid code can read them
	/// back by position.
	/// </summary>
	public SortedDictionary<int,Reward> _discreteReward = new SortedDictionary<int, Reward>();
	/// <summary>
	/// Reward sets of every task in the latest list, by task ID, including tasks that are not
	/// displayed.
	/// </summary>
	private Dictionary<int, SortedDictionary<int,Reward>> _taskRewards = new Dictionary<int, SortedDictionary<int, Reward>>();
	
	/// <summary>
	/// Fetched lazily from taskLevel and then cached; returns null while taskLevel is unset.
	/// backpackGridReward does the same with taskAvatar.
	/// </summary>
	UIResourceGrid backpackGridTask{
		get {
			if(taskLevel == null) return null;
			if(_backpackGridTask == null) _backpackGridTask = taskLevel.GetComponent<UIResourceGrid>();
			return _backpackGridTask;
		}
	}
	
	UIResourceGrid backpackGridReward{
		get {
			if(taskAvatar == null) return null;
			if(_backpackGridReward == null) _backpackGridReward = taskAvatar.GetComponent<UIResourceGrid>();
			return _backpackGridReward;
		}
	}
	void Start()
	{
	
	}

	void OnEnable()
	{

		// Each activation starts a new delayed list request, so reopening the dialog fetches the
		// list again.
		StartCoroutine(WaitForSendMsg());
				
	}
	
	void Update()
	{
		
	}

	IEnumerator WaitForSendMsg()
	{
		yield return 1;
		Singleton<ClientSocket>.instance.SendMessage((ushort)Protocol.Task,(ushort)Task.TASK_GET_LIST_REQ);
	}
	
	void MSG_TASK_GET_LIST_ACK(Message msg)
	{
		// Everything is reset first because the accept and claim replies re-request the list and
		// the dialog is rebuilt from this handler each time.
		UserMgr.getInstance.isAcceptTaskID = 0;
		backpackGridReward.refreshCount = 0;
		LabelReward.text = "";
		_taskID.Clear();
		_taskLast.Clear();
		_discreteTask.Clear();
		_discreteReward.Clear();
		_taskRewards.Clear();
		List<string> _taskLevel = new List<string>();
		List<string> _taskName = new List<string>();
		List<string> _taskState = new List<string>();
		msg.Clear();
		byte taskCount = 0;
		int taskID = 0;
		int nProgress = 0;
		byte nState = 0;
		byte IsFirst = 0;
		int nSize = 0;
		// Layout: a count byte, then for each task an int ID, int progress, byte state, byte
		// IsFirst and int reward count, followed by that many int triples of item code, times and
		// days.
		msg.Pop(ref taskCount);
		for(int i=0; i < taskCount; i++)
		{
			msg.Pop(ref taskID);		//任务ID
			msg.Pop(ref nProgress);
			msg.Pop(ref nState);		//任务状态
			msg.Pop(ref IsFirst);		//活动0 / 主线1

			msg.Pop(ref nSize);			//结构大小
			SortedDictionary<int,Reward> taskReward = new SortedDictionary<int, Reward>();
			for(int j=0; j < nSize; j++)
			{
				
				Reward reward = new Reward();
				int nItemCode=0;
				int nTimes=0;
				int nDays = 0;
				msg.Pop(ref nItemCode);
				msg.Pop(ref nTimes);
				msg.Pop(ref nDays);
				
				reward.nItemcode = nItemCode;
				reward.nTimes = nTimes;
				reward.nDays = nDays;
				if(taskReward.ContainsKey(j))
				{
					taskReward[j] = reward;
				}
				else
				{
					taskReward.Add(j,reward);
				}
			}
			// The indexer overwrites, so a repeated task ID keeps its last reward set, while
			// _discreteTask keeps the IsFirst of its first occurrence.
			_taskRewards[taskID] = taskReward;

			if(!_discreteTask.ContainsKey(taskID))
			{
				_discreteTask.Add(taskID,IsFirst);
			}
			// Tasks without a local info row are not displayed, but their rewards and IsFirst stay
			// stored. Info column 4 supplies the level and column 2 the name.
			if(TaskMgr.getInstance._discreteInfo.ContainsKey(taskID))
			{
				_taskID.Add(taskID);
				_taskLast.Add(nState);
				_taskLevel.Add("Lv."+TaskMgr.getInstance._discreteInfo[taskID][4]);	
				_taskName.Add(TaskMgr.getInstance._discreteInfo[taskID][2]);
				// Buttons are set per row, so after the loop they match the last shown row until
				// SetTaskButtons below applies the state of row 0.
				if(nState == 0)
				{
					_taskState.Add(UserMgr.getInstance.languageReader[LanguageKey.STATE_STATIS_TASK_GET_LIST_ACK_TIP1]);
					BtnGet.SetActive(true);
					BtnGetReward.SetActive(false);
				}
				else if (nState == 1)
				{
					_taskState.Add(UserMgr.getInstance.languageReader[LanguageKey.STATE_STATIS_TASK_GET_LIST_ACK_TIP2]);
					BtnGet.SetActive(false);
					BtnGetReward.SetActive(false);
					// If several rows are in state 1, the last one read becomes isAcceptTaskID.
					UserMgr.getInstance.isAcceptTaskID = taskID;
				}
				else if (nState == 2)
				{
					_taskState.Add(UserMgr.getInstance.languageReader[LanguageKey.STATE_STATIS_TASK_GET_LIST_ACK_TIP3]);
					BtnGet.SetActive(false);
					BtnGetReward.SetActive(true);
				}
				else if (nState == 3)
				{
					_taskState.Add(UserMgr.getInstance.languageReader[LanguageKey.STATE_STATIS_TASK_GET_LIST_ACK_TIP4]);
					BtnGet.SetActive(false);
					BtnGetReward.SetActive(false);
				}
				else
				{
					_taskState.Add("");
				}
				
			}
			

		}
		taskLevel.stringContents = _taskLevel;
		taskName.stringContents = _taskName;
		taskState.stringContents = _taskState;
		
		// With no displayed rows the task grid is set to zero entries and the method returns,
		// leaving the content and reward labels blank.
		backpackGridTask.refreshCount = _taskID.Count;
		if(_taskID.Count == 0)
		{
			return ;
		}
		// Registers this dialog with NormalStateManager, then selects row 0 much as GetTaskInfo
		// selects a clicked row.
		Singleton<NormalStateManager>.instance.state = this.gameObject;
		taskIndex = "0";
		_discreteReward = _taskRewards[_taskID[0]];
		SetTaskButtons(_taskLast[0]);
		LabelContent.text = TaskMgr.getInstance._discreteInfo[_taskID[0]][27];
		

		// Columns 22 to 25 are amount columns; each is shown after its own label only when it is
		// not "0", with newlines only between entries. For example, 22="100", 23="0", 24="5" and
		// 25="0" give the TIP5 text plus 100, a newline, then the TIP7 text plus 5.
		for(int i = 22; i < 26; i++)
		{
			if(TaskMgr.getInstance._discreteInfo[_taskID[0]][i] != "0")
			{
				if(LabelReward.text == "")
				{
					if(i== 22)
					
						LabelReward.text = UserMgr.getInstance.languageReader[LanguageKey.STATE_STATIS_TASK_GET_LIST_ACK_TIP5] + TaskMgr.getInstance._discreteInfo[_taskID[int.Parse(taskIndex)]][i];
					else if(i== 23)

						LabelReward.text += UserMgr.getInstance.languageReader[LanguageKey.STATE_STATIS_TASK_GET_LIST_ACK_TIP6] + TaskMgr.getInstance._discreteInfo[_taskID[int.Parse(taskIndex)]][i];
					else if(i==24)

						LabelReward.text += UserMgr.getInstance.languageReader[LanguageKey.STATE_STATIS_TASK_GET_LIST_ACK_TIP7] + TaskMgr.getInstance._discreteInfo[_taskID[int.Parse(taskIndex)]][i];
					else if(i==25)

						LabelReward.text += UserMgr.getInstance.languageReader[LanguageKey.STATE_STATIS_TASK_GET_LIST_ACK_TIP8] + TaskMgr.getInstance._discreteInfo[_taskID[int.Parse(taskIndex)]][i];
				}
				else
				{
					if(i== 22)
						LabelReward.text += ("\n" + UserMgr.getInstance.languageReader[LanguageKey.STATE_STATIS_TASK_GET_LIST_ACK_TIP5] + TaskMgr.getInstance._discreteInfo[_taskID[int.Parse(taskIndex)]][i]);
					else if(i== 23)
						LabelReward.text += ("\n" + UserMgr.getInstance.languageReader[LanguageKey.STATE_STATIS_TASK_GET_LIST_ACK_TIP6] + TaskMgr.getInstance._discreteInfo[_taskID[int.Parse(taskIndex)]][i]);
					else if(i==24)
						LabelReward.text += ("\n" + UserMgr.getInstance.languageReader[LanguageKey.STATE_STATIS_TASK_GET_LIST_ACK_TIP7] + TaskMgr.getInstance._discreteInfo[_taskID[int.Parse(taskIndex)]][i]);
					else if(i==25)
						LabelReward.text += ("\n" + UserMgr.getInstance.languageReader[LanguageKey.STATE_STATIS_TASK_GET_LIST_ACK_TIP8] + TaskMgr.getInstance._discreteInfo[_taskID[int.Parse(taskIndex)]][i]);
				}
			}
		}
		
		// Grid entries follow key order: nTimes of -1 shows the days with a suffix, and nDays of
		// -1 shows the count. A reward with neither at -1 adds an icon without text, so the text
		// list can be shorter than the icon list.
		if(_discreteReward.Count > 0)
		{
			List<int> _rewardAvatar = new List<int>();
			List<string> _rewardTimes = new List<string>();
			for(int i = 0; i < _discreteReward.Count; i++)
			{
				_rewardAvatar.Add(_discreteReward[i].nItemcode);
				if(_discreteReward[i].nTimes==-1)
				{
					_rewardTimes.Add(_discreteReward[i].nDays + UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_261]);
				}
				else if(_discreteReward[i].nDays==-1)
				{
					_rewardTimes.Add(_discreteReward[i].nTimes.ToString());
				
				}
			}

			taskAvatar.intContents = _rewardAvatar;
			taskTime.stringContents = _rewardTimes;
			backpackGridReward.refreshCount = _discreteReward.Count;
		}

		
	}

	void MSG_TASK_ACCEPT_ACK(Message msg)
	{

		msg.Clear();
		int taskID=0;
		byte result = 0;
		// The reply is the task ID followed by a result byte; only a result of 0 changes anything.
		msg.Pop(ref taskID)
			.Pop(ref result);
		if(result == 0)
		{
			// The grid is emptied and the list re-requested so the rows show the new state once
			// the list reply arrives.
			backpackGridTask.refreshCount = 0;
			TaskMgr.getInstance.nTaskID = taskID;
			Singleton<ClientSocket>.instance.SendMessage((ushort)Protocol.Task,(ushort)Task.TASK_GET_LIST_REQ);
			
			// Certain pairs of UserMgr._nID and task ID turn on NewGuideSecond.showTips.
			if(UserMgr.getInstance._nID==61 && taskID==1010)
			{
				NewGuideSecond.showTips = true;
			}
			else if(UserMgr.getInstance._nID==20 && taskID==1003)
			{
				NewGuideSecond.showTips = true;
			}
			else if(UserMgr.getInstance._nID==35 && taskID==1004)
			{
				NewGuideSecond.showTips = true;
			}
			else if(UserMgr.getInstance._nID==59 && taskID==1010)
			{
				NewGuideSecond.showTips = true;
			}
			else if(UserMgr.getInstance._nID==35 && taskID==1011)
			{
				NewGuideSecond.showTips = true;
			}
			UserMgr.getInstance.isAcceptTaskID = taskID;
			// Accept passes 1 and the claim reply passes 2 to IsOpenNewSystemByTask; a true result
			// shows the level-up effect, which raises PopupMask.popupCount.
			if(Singleton<SystemOpenManager>.instance.IsOpenNewSystemByTask(taskID, 1))
			{
				Singleton<SystemOpenManager>.instance.SystemOpenPopType = 1;
				OpenLevelupEffect();
			}
		}

	}
	//任务奖励领取
	void MSG_TASK_GET_REWARD_ACK(Message msg)
	{
		
		msg.Clear();
		int taskID=0;
		byte result = 0;
		string strMsg="";
		msg.Pop(ref taskID)
			.Pop(ref result);
		
		
		// This is cleared before the result is checked, so a failed claim also resets the accepted
		// task.
		if(taskID == UserMgr.getInstance.isAcceptTaskID)
		{
			UserMgr.getInstance.isAcceptTaskID = 0;
		}
		if(result == 0)
		{
			

			// Column 22 is parsed and added to GCash and column 23 to MCash; columns 24 and 25
			// only appear in the message text.
			for(int i = 22; i < 26; i++)
			{
				if(TaskMgr.getInstance._discreteInfo[taskID][i] != "0")
				{
					
					if(i==22)
					{
						UserMgr.getInstance.GCash += int.Parse(TaskMgr.getInstance._discreteInfo[taskID][i]);
						strMsg += UserMgr.getInstance.languageReader[LanguageKey.STATE_TASK_TASK_GET_REWARD_ACK_TIP1]+TaskMgr.getInstance._discreteInfo[taskID][i] + "\n";
					}
					else if(i==23)
					{
						UserMgr.getInstance.MCash += int.Parse(TaskMgr.getInstance._discreteInfo[taskID][i]);
						strMsg += UserMgr.getInstance.languageReader[LanguageKey.STATE_TASK_TASK_GET_REWARD_ACK_TIP2] + TaskMgr.getInstance._discreteInfo[taskID][i] + "\n";
					}
					else if(i==24)
					{
						strMsg += UserMgr.getInstance.languageReader[LanguageKey.STATE_TASK_TASK_GET_REWARD_ACK_TIP3] + TaskMgr.getInstance._discreteInfo[taskID][i] + "\n";
					}
					else if(i== 25)
					{
						strMsg += UserMgr.getInstance.languageReader[LanguageKey.STATE_TASK_TASK_GET_REWARD_ACK_TIP4] + TaskMgr.getInstance._discreteInfo[taskID][i] + "\n";
					}
						
				}
			}

			
			
			// Item lines come from _discreteReward, the currently selected row, not from the
			// reply's taskID. Each line is the item name plus a duration or count; for example
			// nTimes 3 with nDays -1 appends "x3".
			foreach(Reward	reward	in	this._discreteReward.Values)
			{
					strMsg += Singleton<ItemInformationManager>.instance[reward.nItemcode].itemName + "";
				
				if(reward.nTimes==-1 && reward.nDays==-1)
				{
					strMsg += UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_17];
				}
				else if(reward.nTimes==-1)
				{
					strMsg = strMsg + reward.nDays + UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_18];
				}
				else if(reward.nDays==-1)
				{
					strMsg = strMsg + "x" + reward.nTimes;
				}
				strMsg += "\n";

				// For this item code, the reward count is also added to buyLabaCount.
				if(reward.nItemcode==900001)
				{
					UserMgr.getInstance.buyLabaCount+=reward.nTimes;
				}
				
			}
			// Removes the newline that the last entry appended.
			strMsg = strMsg.Substring(0,strMsg.Length-1);
			if(Singleton<SystemOpenManager>.instance.IsOpenNewSystemByTask(taskID, 2))
			{
				Singleton<SystemOpenManager>.instance.SystemOpenPopType = 1;
				OpenLevelupEffect();
			}
		}
		// The prompt is shown whatever the result; after a failed claim its text is empty.
		PromptDlg.getInstance.init(strMsg, new Vector3(0, 90, -250), gameObject);
	
		
		backpackGridTask.refreshCount = 0;
		// Tasks with IsFirst 0 are removed from the info table. The list handler shows only tasks
		// found there, so they vanish after the refresh sent below.
		if(_discreteTask.ContainsKey(taskID) && _discreteTask[taskID] == 0)
		{
			TaskMgr.getInstance._discreteInfo.Remove(taskID);
		}
		Singleton<ClientSocket>.instance.SendMessage((ushort)Protocol.Task,(ushort)Task.TASK_GET_LIST_REQ);
		Singleton<ClientSocket>.instance.SendMessage((ushort)Protocol.Event,(ushort)Event.USER_INFO_UPDATE_REQ);
		
	}
	
	void GetTaskInfo(GameObject go)
	{
		LabelReward.text = "";
		// The clicked object's parent name holds the row after a colon, so a parent named "Task:2"
		// selects row 2.
		string[] temp = go.transform.parent.name.Split(':');
		taskIndex = temp[1];
		string taskNameTemp = (string)taskName[backpackGridTask.IndexOf(go.transform)];
		_discreteReward = _taskRewards[_taskID[int.Parse(taskIndex)]];
		// The reward grid is emptied here and refilled below only when the task has rewards, so a
		// task without rewards shows an empty grid.
		backpackGridReward.refreshCount = 0;
		SetTaskButtons(_taskLast[int.Parse(taskIndex)]);


		// Here the description comes from column 26, while the reward lines use columns 22 to 25
		// as in the list handler.
		LabelContent.text = TaskMgr.getInstance._discreteInfo[_taskID[int.Parse(taskIndex)]][26];

		for(int i = 22; i < 26; i++)
		{
			if(TaskMgr.getInstance._discreteInfo[_taskID[int.Parse(taskIndex)]][i] != "0")
			{
				if(LabelReward.text == "")
				{
					if(i == 22)
						LabelReward.text = UserMgr.getInstance.languageReader[LanguageKey.STATE_STATIS_TASK_GET_LIST_ACK_TIP5] + TaskMgr.getInstance._discreteInfo[_taskID[int.Parse(taskIndex)]][i];
					else if(i== 23)
						LabelReward.text += UserMgr.getInstance.languageReader[LanguageKey.STATE_STATIS_TASK_GET_LIST_ACK_TIP6] + TaskMgr.getInstance._discreteInfo[_taskID[int.Parse(taskIndex)]][i];
					else if(i==24)
						LabelReward.text += UserMgr.getInstance.languageReader[LanguageKey.STATE_STATIS_TASK_GET_LIST_ACK_TIP7] + TaskMgr.getInstance._discreteInfo[_taskID[int.Parse(taskIndex)]][i];
					else if(i==25)
						LabelReward.text += UserMgr.getInstance.languageReader[LanguageKey.STATE_STATIS_TASK_GET_LIST_ACK_TIP8] + TaskMgr.getInstance._discreteInfo[_taskID[int.Parse(taskIndex)]][i];
				}
				else
				{
					if(i== 22)
						LabelReward.text += ("\n" + UserMgr.getInstance.languageReader[LanguageKey.STATE_STATIS_TASK_GET_LIST_ACK_TIP5] + TaskMgr.getInstance._discreteInfo[_taskID[int.Parse(taskIndex)]][i]);
					else if(i== 23)
						LabelReward.text += ("\n" + UserMgr.getInstance.languageReader[LanguageKey.STATE_STATIS_TASK_GET_LIST_ACK_TIP6] + TaskMgr.getInstance._discreteInfo[_taskID[int.Parse(taskIndex)]][i]);
					else if(i==24)
						LabelReward.text += ("\n" + UserMgr.getInstance.languageReader[LanguageKey.STATE_STATIS_TASK_GET_LIST_ACK_TIP7] + TaskMgr.getInstance._discreteInfo[_taskID[int.Parse(taskIndex)]][i]);
					else if(i==25)
						LabelReward.text += ("\n" + UserMgr.getInstance.languageReader[LanguageKey.STATE_STATIS_TASK_GET_LIST_ACK_TIP8] + TaskMgr.getInstance._discreteInfo[_taskID[int.Parse(taskIndex)]][i]);
				}
			}
		}
		
		if(_discreteReward.Count > 0)
		{
			List<int> _rewardAvatar = new List<int>();
			List<string> _rewardTimes = new List<string>();
			for(int i = 0; i < _discreteReward.Count; i++)
			{
				_rewardAvatar.Add(_discreteReward[i].nItemcode);
				if(_discreteReward[i].nTimes==-1)
				{
					_rewardTimes.Add(_discreteReward[i].nDays + UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_18]);
				}
				else if(_discreteReward[i].nDays==-1)
				{
					_rewardTimes.Add(_discreteReward[i].nTimes.ToString());
				
				}
			}
			taskAvatar.intContents = _rewardAvatar;
			taskTime.stringContents = _rewardTimes;

			backpackGridReward.refreshCount = _discreteReward.Count;
		}

	}
	/// <summary>
	/// State 0 shows the accept button and state 2 the claim button; any other state shows neither.
	/// </summary>
	private void SetTaskButtons(byte state)
	{
		BtnGet.SetActive(state == 0);
		BtnGetReward.SetActive(state == 2);
	}
	void OpenLevelupEffect()
	{
		// Triggers the level-up node by sending it OnClick and counts one more popup; Close
		// decrements the same counter.
		LevelupNode.SendMessage("OnClick");
		PopupMask.popupCount++;
	}
	void Close()
	{
		// The popup counter is decremented unless UserMgr._nID is 4, in which case BtnCreateRoom
		// is moved to the GUIDE layer instead.
		if(UserMgr.getInstance._nID!=4)
		{
			PopupMask.popupCount --;
		}
		
		if(UserMgr.getInstance._nID==4)
		{
			BtnCreateRoom.layer=LayerMask.NameToLayer("GUIDE");
		}

		backpackGridTask.refreshCount = 0;
		backpackGridReward.refreshCount = 0;
		LabelContent.text = "";
		LabelReward.text = "";
		gameObject.SetActive(false);
		transform.GetComponent<StateTask>().PupMask.GetComponent<UIAnchor>().depthOffset = -0.3f;
	}
	//同意领取任务
	void GetTask(GameObject go)
	{
		if(UserMgr.getInstance._nID==3)
		{
			BtnClose.layer=LayerMask.NameToLayer("GUIDE");
			go.layer=LayerMask.NameToLayer("2D");
		}
		// Column 1 of the selected row is the ID sent with the accept request.
		string taskID = TaskMgr.getInstance._discreteInfo[_taskID[int.Parse(taskIndex)]][1];
		Singleton<ClientSocket>.instance.SendMessage((ushort)Protocol.Task,(ushort)Task.TASK_ACCEPT_REQ,int.Parse(taskID));
		// Column 21 decides what follows acceptance, depending on the current scene. In the
		// community hall, "1" loads the lobby, "2" requests a new room with room type 0, and "3"
		// loads the garden. The lobby handles "2" and "3". A room handles "1" and "3", first
		// sending an exit request.
		if(ModelLocator.getInstance.CurState == State.StateCommunityHall)
		{
			if(TaskMgr.getInstance._discreteInfo[_taskID[int.Parse(taskIndex)]][21] == "1")
			{
				if(ModelLocator.getInstance.CurState==State.StateRoom)
				{
					Singleton<ClientSocket>.instance.SendMessage((ushort)Protocol.RoomSys,(ushort)RoomSys.EXIT_ROOM_REQ);	
				}
				ModelLocator.getInstance.PreState = State.StateCommunityHall;
				ModelLocator.getInstance.CurState = State.StateLobby;
				ModelLocator.getInstance.LoadName = "StateLobby";
				StartCoroutine(Preload.PreloadScene());
			}
			else if(TaskMgr.getInstance._discreteInfo[_taskID[int.Parse(taskIndex)]][21] == "2")
			{
				Singleton<ClientSocket>.instance.SendMessage((ushort)Protocol.Event,(ushort)Event.CREATE_ROOM_REQ,UserMgr.getInstance.languageReader[LanguageKey.STATE_LOBBY_ROOM_NAME_1],string.Empty,0);
				ModelLocator.getInstance.byRoomType = 0;
			}
			else if (TaskMgr.getInstance._discreteInfo[_taskID[int.Parse(taskIndex)]][21] == "3")
			{
				if(ModelLocator.getInstance.CurState==State.StateRoom)
				{
					Singleton<ClientSocket>.instance.SendMessage((ushort)Protocol.RoomSys,(ushort)RoomSys.EXIT_ROOM_REQ);	
				}
				ModelLocator.getInstance.PreState = State.StateCommunityHall;
				ModelLocator.getInstance.CurState = State.StateGarden;
				ModelLocator.getInstance.LoadName = "StateGarden";
				StartCoroutine(Preload.PreloadScene());
			}
			else
			{
				
			}
		}
		else if(ModelLocator.getInstance.CurState == State.StateLobby)
		{
			if(TaskMgr.getInstance._discreteInfo[_taskID[int.Parse(taskIndex)]][21] == "2")
			{
				Singleton<ClientSocket>.instance.SendMessage((ushort)Protocol.Event,(ushort)Event.CREATE_ROOM_REQ,UserMgr.getInstance.languageReader[LanguageKey.STATE_LOBBY_ROOM_NAME_1],string.Empty,0);
				ModelLocator.getInstance.byRoomType = 0;
			}
			else if (TaskMgr.getInstance._discreteInfo[_taskID[int.Parse(taskIndex)]][21] == "3")
			{
				if(ModelLocator.getInstance.CurState==State.StateRoom)
				{
					Singleton<ClientSocket>.instance.SendMessage((ushort)Protocol.RoomSys,(ushort)RoomSys.EXIT_ROOM_REQ);	
				}
				ModelLocator.getInstance.PreState = State.StateCommunityHall;
				ModelLocator.getInstance.CurState = State.StateGarden;
				ModelLocator.getInstance.LoadName = "StateGarden";
				StartCoroutine(Preload.PreloadScene());
			}
			else
			{
				
			}
		}
		else if(ModelLocator.getInstance.CurState == State.StateRoom)
		{
			if(TaskMgr.getInstance._discreteInfo[_taskID[int.Parse(taskIndex)]][21] == "1")
			{
				if(ModelLocator.getInstance.CurState==State.StateRoom)
				{
					Singleton<ClientSocket>.instance.SendMessage((ushort)Protocol.RoomSys,(ushort)RoomSys.EXIT_ROOM_REQ);	
				}
				if(UserMgr.getInstance._nID==70)
				{
					UserMgr.getInstance._nID=72;
				}
				ModelLocator.getInstance.PreState = State.StateCommunityHall;
				ModelLocator.getInstance.CurState = State.StateLobby;
				ModelLocator.getInstance.LoadName = "StateLobby";
				StartCoroutine(Preload.PreloadScene());
			}
			else if (TaskMgr.getInstance._discreteInfo[_taskID[int.Parse(taskIndex)]][21] == "3")
			{
				if(ModelLocator.getInstance.CurState==State.StateRoom)
				{
					Singleton<ClientSocket>.instance.SendMessage((ushort)Protocol.RoomSys,(ushort)RoomSys.EXIT_ROOM_REQ);	
				}
				ModelLocator.getInstance.PreState = State.StateCommunityHall;
				ModelLocator.getInstance.CurState = State.StateGarden;
				ModelLocator.getInstance.LoadName = "StateGarden";
				StartCoroutine(Preload.PreloadScene());
			}
			else
			{
				
			}
		}
		// The item list is requested after every accept, whatever column 21 holds.
		Singleton<ClientSocket>.instance.SendMessage((ushort)Protocol.Item,(ushort)Item.ITEM_LIST_REQ);
	}
	//任务领取
	void GetReward()
	{
		// Nothing is sent unless the selected row exists and still has an info row. The claim ID
		// comes from column 0, and the item list request follows it.
		if (_taskID.Count > int.Parse(taskIndex))
		{
			if(TaskMgr.getInstance._discreteInfo.ContainsKey(_taskID[int.Parse(taskIndex)]))
			{
				string taskID = TaskMgr.getInstance._discreteInfo[_taskID[int.Parse(taskIndex)]][0];
				Singleton<ClientSocket>.instance.SendMessage((ushort)Protocol.Task,(ushort)Task.TASK_GET_REWARD_REQ,int.Parse(taskID));
				Singleton<ClientSocket>.instance.SendMessage((ushort)Protocol.Item,(ushort)Item.ITEM_LIST_REQ);
			}
		}
		
	}
	void ChooseSeedPlant(GameObject go)
	{
	}
}
