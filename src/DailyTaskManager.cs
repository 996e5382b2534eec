/*
 * Keeps the daily task list shown to the player: the base collection holds a DailyTask per ID, and
 * dailyTaskIDs is the visible, ordered subset. Task requests go out under major protocol 4000
 * using selectedTaskID, and each ack updates progress, state and currency locally. Two extra
 * entries share the collection, key 0 for VIP energy and key 1 for VIP clean, and each is rebuilt
 * by its own info ack on other protocols. Entries that reach Received leave dailyTaskIDs but stay
 * in the collection.
 */
using System;
using System.Collections.Generic;
using SytaTo.Prot;

public class DailyTaskManager : CollectionSingleton<DailyTaskManager, DailyTaskManager.DailyTask, int>
{
	private const int major_protocol = 4000;
	
	/// <summary>
	/// Sent as a byte; the list sort ranks higher values first, so the order of values matters.
	/// </summary>
	public enum TaskState : byte
	{
		Overdue = 0,
		InProgress = 1,
		Completed = 2,
		Received = 3,
	}

	public class DailyTask
	{
		public int ID;
		public string param1;
		public string param2;
		public string param3;
		public string param4;
		public string param5;
		public string param6;
		public string param7;
		public string param8;
		public string param9;
		public string param10;
		public byte gotoFlag;
		public string gotoTarget;
		public int gold;
        public int experience;
        public int cost;
        public string content;

        private int _progress;

        public DailyTask()
        {}

        /// <summary>
        /// Stays InProgress until a reply writes stateFlag.
        /// </summary>
        private TaskState _state = TaskState.InProgress;
        public TaskState state
        {
            get {return _state;}
            set {_state = value;}
        }
        public byte stateFlag
        {
            get { return (byte)_state;}
            set {_state = (TaskState)value;}
        }
        public bool inProgress
        {
            get{	return _state == TaskState.InProgress;}
        }
        public bool isCompleted
        {
            // Any state other than InProgress counts, so Overdue is also treated as completed.
            get{ return !inProgress;}
        }
        public bool canReceived
        {
            get{	return _state == TaskState.Completed;}
        }
        public bool cannotReceived
        {
            get{	return _state != TaskState.Completed;}
        }
        public bool directComplete
        {
            // ID 0 is the energy entry, so it is never offered for direct or indirect completion;
            // a nonzero cost marks a task that can be bought.
            get {return cost != 0 && ID != 0;}
        }
        public bool indirectComplete
        {
            get{ return cost == 0 && ID != 0;}
        }
        public int progress
        {
            get {return _progress;}
            set {_progress = value;}
        }
        public string condition
        {
            // content is a format string whose first placeholder receives the progress value.
            get { return string.Format(content, progress); }
        }
		
		private int _energy;
		public int energy
		{
			get { return _energy; }
			set { _energy = value; }
		}
		
		private int _clean;
		public int clean
		{
			get { return _clean; }
			set { _clean = value; }
		}
	}
	
	public int selectedTaskID;
	
	public List<int> dailyTaskIDs = new List<int>();
	
	protected override int indexerFieldID
	{
		get { return 1; }
	}
	
	public override int count
	{
		// Counts the visible list, not the whole collection.
		get { return dailyTaskIDs.Count; }
	}
	
	public override void Clear()
	{
		// Does not call base.Clear, so collection entries remain and only the visible list is
		// emptied.
		dailyTaskIDs.Clear();
	}

	public DailyTask selectedTask
	{
		get { return this[selectedTaskID];  }
	}
	
	private void SendMessage(TASK_BASE minor_protocol, params object[] args)
	{
		ClientSocket.instance.SendMessage(major_protocol, (int)minor_protocol, args);
	}
	
	public void OnVipGetEnergyInfoReq()
	{
		// Energy and clean messages use their own bare major and minor codes instead of TASK_BASE
		// values.
		ClientSocket.instance.SendMessage(4800, 26);
	}

	public void OnVipGetEnergyReq()
	{
		ClientSocket.instance.SendMessage(4800, 22);
	}
	
	public void OnDailyTaskGetListReq()
	{
		SendMessage(TASK_BASE.DAILY_TASK_GET_LIST_REQ);
	}
	
	public void OnDailyTaskGetRewardReq()
	{
		SendMessage(TASK_BASE.DAILY_TASK_GET_REWARD_REQ, selectedTaskID);
	}
	
	public void OnDailyTaskBuyReq()
	{
		SendMessage(TASK_BASE.DAILY_TASK_BUY_REQ, selectedTaskID);
	}
	
	public int OnVipGetEnergyInfoAck(Message message)
	{
		message.Clear();
		byte energyType = 0;
		message.Pop(ref energyType);
		
		// The previous energy entry is dropped first, so an energy type of 0 leaves none.
		_informations.Remove(0);
		dailyTaskIDs.Remove(0);
		
		if (energyType != 0)
		{
			int exceptEnergy = 0;
			byte flag = 0;
			message.Pop(ref exceptEnergy).Pop(ref flag);
			
			_informations[0] = new DailyTask();
			_informations[0].ID = 0;
			_informations[0].content = UserMgr.getInstance.languageReader["ENERGY_T_" + energyType];
			_informations[0].energy = exceptEnergy;
			_informations[0].stateFlag = flag;
			
			// An energy reward already received stays in the collection but is not listed;
			// otherwise it is appended at the end without resorting.
			if (_informations[0].state != TaskState.Received)
			{
				dailyTaskIDs.Add(0);
			}
		}
		return 0;
	}
	
	public int OnVipGetEnergyAck(Message message)
	{
		message.Clear();
		int result = 0;
		message.Pop(ref result);
		
		LanguageKey[] notice =
		{
			LanguageKey.ENERGY_DES_0,
			LanguageKey.ENERGY_ERR_0
		};
		
		if (result < notice.Length)
		{
			PromptDlg.getInstance.initSimple(notice[result], -250f);		
		}
		else
		{
			LogManager.instance.DebugLogWarning("Unhandled Protocol " + message.protocol + " result code: " + result);
		}
		
		if (result == 0)
		{
			// On success the energy info is requested again to rebuild entry 0.
			OnVipGetEnergyInfoReq();
		}
		
		return result;
	}
	
	public int OnDailyTaskGetListAck(Message message)
	{
		message.Clear();
		
		int result = 0;
		message.Pop(ref result);
		
		if (result == 0)
		{
			int count = 0;
			message.Pop(ref count);
			// Each record is ID, progress and state byte in that order; unknown IDs and IDs
			// already listed, including ones listed before this reply, are logged and skipped.
			for (int index = 0; index != count; ++index)
			{
				int ID = 0, progress = 0;
				byte stateFlag = 0;
				message.Pop(ref ID).Pop(ref progress).Pop(ref stateFlag);
				
				if (!_informations.ContainsKey(ID))
				{
					LogManager.instance.DebugLogError("Daily Task Error(4009): Task ID " + ID + ", DONT EXIST");
					continue;
				}
				else if (dailyTaskIDs.Contains(ID))
				{
					LogManager.instance.DebugLogError("Daily Task Error(4009): Task ID " + ID + ", MULTIPLE DEFINE");
					continue;
				}
				else
				{    
					_informations[ID].progress = progress;
					_informations[ID].stateFlag = stateFlag;
					// Received tasks get their progress and state stored but stay off the visible
					// list.
					if (_informations[ID].state == TaskState.Received)
					{
						LogManager.instance.DebugLog("Daily Task " + ID + " Finish");
						continue;
					}
					else
					{
						dailyTaskIDs.Add(ID);
					}
				}
			}
			
			// Orders by state, highest first, then by ID ascending: Completed 2 before InProgress
			// 1 before Overdue 0, and InProgress tasks 7 and 3 come out as 3, 7.
			dailyTaskIDs.Sort((x, y) =>
			{
				if (_informations[y].state > _informations[x].state) return 1;
				else if (_informations[y].state < _informations[x].state) return -1;
				else if (x > y) return 1;
				else if (x < y) return -1;
				else return 0;
			});
		}
		
		return result;
	}
	
	public int OnDailyTaskGetRewardAck(Message message)
	{	
		LanguageKey[] error = 
		{
			LanguageKey.DAILYTASK_ERR_00,
			LanguageKey.DAILYTASK_ERR_01,
			LanguageKey.DAILYTASK_ERR_02
		};
		return GetReward(message, error);
	}
	
	public int OnDailyTaskBuyAck(Message message)
	{	
		LanguageKey[] error = 
		{
			LanguageKey.DAILYTASK_ERR_03,
			LanguageKey.DAILYTASK_ERR_04,
			LanguageKey.DAILYTASK_ERR_05,
			LanguageKey.DAILYTASK_ERR_06
		};
		return GetReward(message, error, true);
	}
	
	/// <summary>
	/// Shared by reward and buy replies: on success pops the task ID and progress, marks the task
	/// Received, credits gold to GCash, shows gold and experience lines, charges the task cost to
	/// MCash when cost is true, and removes the task from the visible list. Error codes start at 1,
	/// so code 2 shows error[1].
	/// </summary>
	public int GetReward(Message message, LanguageKey[] error, bool cost = false)
	{
		message.Clear();
		
		int result = 0;
		message.Pop(ref result);
		
		if (result == 0)
		{
			int ID = 0, progress = 0;
			message.Pop(ref ID);
			message.Pop(ref progress);
			
			_informations[ID].progress = progress;
			_informations[ID].state = TaskState.Received;

            string info = string.Empty ;
            if (_informations[ID].gold > 0)
            {
                info += ItemInformationManager.instance[1].itemName + "x" + _informations[ID].gold + "\n";
                UserMgr.getInstance.GCash += _informations[ID].gold;
            }
            if (_informations[ID].experience > 0)
            {
                // Experience is only shown; no user value changes here.
                info += ItemInformationManager.instance[5].itemName + "x" + _informations[ID].experience ;
            }
			
			if (cost)
			{
				UserMgr.getInstance.MCash -= _informations[ID].cost;
			}

            PromptDlg.getInstance.initSimple(info, -250f);
			
			dailyTaskIDs.Remove(ID);
		}
		else
		{
			PromptDlg.getInstance.initSimple(error[result - 1], -250f);		
		}
		
		return result;
	}
	
	public void OnVipGetCleanInfoReq()
	{
		ClientSocket.instance.SendMessage(13000, 4);
	}
	
	public int OnVipGetCleanInfoAck(Message message)
	{
		message.Clear();
		byte cleanType = 0;
		message.Pop(ref cleanType);
		// The previous clean entry is dropped first, so a clean type of 0 leaves none.
		_informations.Remove(1);
		dailyTaskIDs.Remove(1);
		
		if (cleanType != 0)
		{
			_informations[1] = new DailyTask();
			_informations[1].ID = 1;
			// The content shows the sweep count for the user's current VIP level, and the state is
			// set to 2, Completed, so the entry can be received at once.
			_informations[1].content = string.Format(UserMgr.getInstance.languageReader[LanguageKey.GET_CLEAN_TITLE_0], VIPNewManager.instance[UserMgr.getInstance.nVIPNew].sweep);
			_informations[1].stateFlag = 2;
			_informations[1].clean = VIPNewManager.instance[UserMgr.getInstance.nVIPNew].sweep;
			dailyTaskIDs.Add(1);
		}
		return 0;
	}
	
	public void OnVipGetCleanReq()
	{
		ClientSocket.instance.SendMessage(13000, 6);
	}
	
	public int OnVipGetCleanAck(Message message)
	{
		message.Clear();
		byte result = 0;
		int cleanType = 0;
		message.Pop(ref result);
		// Code 1 pops the clean type and requests clean info again; codes 0 and 1 each have a
		// notice, and any other code shows nothing.
		if (result == 1)
		{
			message.Pop(ref cleanType);
			OnVipGetCleanInfoReq();
		}

		LanguageKey[] notice =
		{
			LanguageKey.GET_CLEAN_DES_0,
			LanguageKey.GET_CLEAN_DES_1
		};
		
		if (result < notice.Length)
		{
			PromptDlg.getInstance.initSimple(notice[result], -250f);		
		}
		return result;
	}
}
