/*
 * Tracks the player's compose products: the base collection holds one ComposeData per product
 * parsed from a server reply, while ComposeInformationManager supplies the static conditions,
 * targets and prices each entry reads through. Callers set selectedProductID and
 * selectedConditionIndex, then call one of the Req methods, which send a minor code under major
 * protocol 5000. Each matching Ack reads a result code through ShowMessage and updates local state
 * and currency on success. On some failure codes an Ack asks the server for the full list again.
 * OnComposeRewardGetInfoAck rebuilds the collection, so the selection accessors have data to read
 * only after it has run.
 */
using System.Collections.Generic;
using SytaTo.Prot;

public class ComposeManager : CollectionSingleton<ComposeManager, ComposeManager.ComposeData, int>
{
	private const int major_protocol = 5000;
	
	/// <summary>
	/// Product and condition currently chosen; most selected properties and the task requests read
	/// these two fields, so set them before calling a request.
	/// </summary>
	public int selectedProductID;
	public int selectedConditionIndex;
	
	/// <summary>
	/// Product IDs unlocked by the last level-up reported in an info reply; each level-up replaces
	/// it with a new list object, so references kept from before go stale.
	/// </summary>
	public List<int> newOpenProductIDs = new List<int>();
	public int newOpenCount
	{
		get { return newOpenProductIDs.Count; }
	}
	
	protected override int indexerFieldID
	{
		get { return 1; }
	}

	public ComposeInformationManager.ComposeInformation selectedComposeInformation
	{
		get { return ComposeInformationManager.instance[selectedProductID]; }
	}
	
	public string selectedCondition
	{
		get
		{
			// Returns null when the selected product is not in the collection; otherwise the
			// condition text, a newline, then progress such as (3/5) for progress 3 against a
			// target of 5.
			if (_informations.ContainsKey(selectedProductID))
			{	
				string condition = _informations[selectedProductID].GetConditionText(selectedConditionIndex);
				string progress = _informations[selectedProductID].GetProgressText(selectedConditionIndex);
				return string.Format("{0}\n{1}", condition, progress);
			}
			else
			{
				return null;
			}
		}
	}
	
	public int selectedCost
	{
		get
		{
			// Price of the selected condition, or 0 when the product has no static information.
			return selectedComposeInformation == null ? 0 : selectedComposeInformation.prices[selectedConditionIndex];
		}
	}

	public int selectedProductCost
	{
		get
		{
			return selectedComposeInformation == null ? 0 : selectedComposeInformation.price;
		}
	}
	
	/// <summary>
	/// This and selectedProductNoConsume are both false when the product has no static information,
	/// so they are not simple opposites.
	/// </summary>
	public bool selectedPruductConsume
	{
		get { return selectedComposeInformation != null && selectedComposeInformation.costValue != 0; }
	}
	
	public bool selectedProductNoConsume
	{
		get { return selectedComposeInformation != null && selectedComposeInformation.costValue == 0; }
	}
	
	public int selectedProductConsumeKey
	{
		// -1 marks missing information; OnComposeCompleteAllTaskAck treats key 1 as GCash and key
		// 2 as MCash.
		get { return selectedComposeInformation == null ? -1 : selectedComposeInformation.costKey; }
	}
	
	public int selectedProductConsumeValue
	{
		get { return selectedComposeInformation == null ? 0 : selectedComposeInformation.costValue; }
	}

	/// <summary>
	/// Copies the six flat progress fields into the progresses list in index order so the
	/// index-based condition accessors work, and returns false with a logged error when the product
	/// has no static information.
	/// </summary>
	protected override bool OnInformationHanlder(ComposeData information)
	{
		bool valid = ComposeInformationManager.instance[information.productID] != null;
		
		if (valid)
		{
			// Clearing first keeps the list at exactly six items if the same object is handled
			// twice.
			information.progresses.Clear();
			information.progresses.Add(information.progress0);
			information.progresses.Add(information.progress1);
			information.progresses.Add(information.progress2);
			information.progresses.Add(information.progress3);
			information.progresses.Add(information.progress4);
			information.progresses.Add(information.progress5);
		}
		else
		{
			LogManager.instance.DebugLogError("Compose Error(5037): PID " + information.productID + " DONT EXIST");
		}
		
		return valid;
	}

	/// <summary>
	/// Stored as an int in ComposeData.stateFlag, which OnComposeCompleteTaskAck reads straight
	/// from the server reply.
	/// </summary>
	public enum ComposeState : int
	{
		Unopened,
		InProgress,
		Completed,
		Received,
	}
	
	/// <summary>
	/// Per-product progress received from the server; its name, cost and condition properties look
	/// up static data on every access, so they depend on the shop, item and compose information
	/// managers knowing the product.
	/// </summary>
	public class ComposeData
	{
		public int productID;
		public int stateFlag;
		public int progress0, progress1, progress2, progress3, progress4, progress5;
		
		public ComposeState state
		{
			get { return (ComposeState)stateFlag; }
			set { stateFlag = (int)value; }
		}
		
		public int itemCode
		{
			get { return ShopInformationManager.instance[productID].itemCode; }
		}
		
		public string productName
		{
			get 
			{
				return ItemInformationManager.instance[itemCode].itemName;
			}
		}
		
		public string productFormatName
		{
			get 
			{
				// Adds a limit suffix: timesLimit 3 gives the name plus x3; timesLimit -1 with
				// dayLimit 7 gives the name plus (7 and the plural text); both at -1 gives the
				// singular text.
				string productName = ItemInformationManager.instance[itemCode].itemName;
				ShopInformationManager.ShopInformation information = ShopInformationManager.instance[productID];
				
				string singular = UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_17];
				string plural = UserMgr.getInstance.languageReader[LanguageKey.LANGUUAGE_KEY_18];
				return string.Format("{0}{1}", productName, 
				                     information.timesLimit == -1 ?
				                     information.dayLimit == -1 ? 
				                     singular : string.Format("({0}{1})", information.dayLimit, plural) :
				                     string.Format("x{0}", information.timesLimit));
			}
		}
		
		public bool unopened
		{
			get { return state == ComposeState.Unopened; }
		}
		
		public bool opened
		{
			get { return state != ComposeState.Unopened; }
		}
		
		public bool inProgress
		{
			get { return state == ComposeState.InProgress; }
		}
		
		public bool achieved
		{
			// Covers both Completed and Received, while completed alone excludes rewards already
			// taken.
			get { return state == ComposeState.Completed || state == ComposeState.Received; }
		}
		
		public bool completed
		{
			get { return state == ComposeState.Completed; }
		}
		
		public bool uncompleted
		{
			get { return state != ComposeState.Completed; }
		}
		
		public bool received
		{
			get { return state == ComposeState.Received; }
		}
		
		public bool unreceived
		{
			get { return state != ComposeState.Received; }
		}
		
		/// <summary>
		/// Empty until OnInformationHanlder fills it, so the index-based condition members need
		/// that step first.
		/// </summary>
		private List<int> _progresses = new List<int>();
		public List<int> progresses
		{
			get { return _progresses; }
		}
		
		public ComposeInformationManager.ComposeInformation composeInformation
		{
			get { return ComposeInformationManager.instance[productID]; }
		}
		
		public int costKey
		{
			get { return composeInformation.costKey; }
		}
		
		public int costValue
		{
			get { return composeInformation.costValue; }
		}
		
		public bool hasCondition0
		{
			// A condition slot exists when its type field is nonzero.
			get { return composeInformation.type00 != 0; }
		}
		
		public bool hasCondition1
		{
			get { return composeInformation.type10 != 0; }
		}
		
		public bool hasCondition2
		{
			get { return composeInformation.type20 != 0; }
		}
		
		public bool hasCondition3
		{
			get { return composeInformation.type30 != 0; }
		}
		
		public bool hasCondition4
		{
			get { return composeInformation.type40 != 0; }
		}
		
		public bool hasCondition5
		{
			get { return composeInformation.type50 != 0; }
		}

		public string condition0
		{
			get { return GetCondition(0); }
		}

		public string condition1
		{
			get { return GetCondition(1); }
		}

		public string condition2
		{
			get { return GetCondition(2); }
		}

		public string condition3
		{
			get { return GetCondition(3); }
		}

		public string condition4
		{
			get { return GetCondition(4); }
		}

		public string condition5
		{
			get { return GetCondition(5); }
		}
		
		public bool directComplete0
		{
			get { return DirectComplete(0); }
		}

		public bool directComplete1
		{
			get { return DirectComplete(1); }
		}

		public bool directComplete2
		{
			get { return DirectComplete(2); }
		}

		public bool directComplete3
		{
			get { return DirectComplete(3); }
		}

		public bool directComplete4
		{
			get { return DirectComplete(4); }
		}

		public bool directComplete5
		{
			get { return DirectComplete(5); }
		}
		
		public bool isCompletedCondition0
		{
			get { return IsConditionCompleted(0); }
		}
		
		public bool isCompletedCondition1
		{
			get { return IsConditionCompleted(1); }
		}
		
		public bool isCompletedCondition2
		{
			get { return IsConditionCompleted(2); }
		}
		
		public bool isCompletedCondition3
		{
			get { return IsConditionCompleted(3); }
		}
		
		public bool isCompletedCondition4
		{
			get { return IsConditionCompleted(4); }
		}
		
		public bool isCompletedCondition5
		{
			get { return IsConditionCompleted(5); }
		}
		
		public bool inProgressCondition0
		{
			get { return !IsConditionCompleted(0); }
		}
		
		public bool inProgressCondition1
		{
			get { return !IsConditionCompleted(1); }
		}
		
		public bool inProgressCondition2
		{
			get { return !IsConditionCompleted(2); }
		}
		
		public bool inProgressCondition3
		{
			get { return !IsConditionCompleted(3); }
		}
		
		public bool inProgressCondition4
		{
			get { return !IsConditionCompleted(4); }
		}
		
		public bool inProgressCondition5
		{
			get { return !IsConditionCompleted(5); }
		}

		/// <summary>
		/// Builds colored markup: the condition name, then progress over target inside a green tag
		/// when met and a red one otherwise, with [-] closing the color. Example: progress 2 of 5
		/// gives the red tag and 2/5.
		/// </summary>
		private string GetCondition(int index)
		{
			string condition = UserMgr.getInstance.languageReader[composeInformation.conditions[index]];
			string color = IsConditionCompleted(index) ? "[00FF00]" : "[FF0000]";
			
			return string.Format("[00FFFF]{0}[FFFFFF]({1}{2}/{3}[-])", 
			                     condition, 
			                     color, progresses[index], composeInformation.Params[index]);
		}
		
		public string GetConditionText(int index)
		{
			return UserMgr.getInstance.languageReader[composeInformation.conditions[index]];
		}
		
		public string GetProgressText(int index)
		{
			return "(" + progresses[index] + "/" + composeInformation.Params[index] + ")";
		}
		
		public bool DirectComplete(int index)
		{
			// True only for a condition still unmet that has a nonzero price, which is the same
			// test OnComposeCompleteTaskReq applies before sending.
			return !IsConditionCompleted(index) && composeInformation.prices[index] != 0;
		}

		public bool IsConditionCompleted(int index)
		{
			// Met once progress reaches the target: progress 5 against Params 5 counts as met, and
			// a target of 0 is met from the start.
			return progresses[index] >= composeInformation.Params[index];
		}
	}

	public override void Clear()
	{
		base.Clear();
		
		// Also drops the level-up list, so a later reply starts without stale unlocks.
		newOpenProductIDs.Clear();
	}
	
	private void SendMessage(OTHER_BASE minor_protocol, params object[] args)
	{
		// Every compose request goes out under major protocol 5000, with the enum value as its
		// minor code.
		ClientSocket.instance.SendMessage(major_protocol, (int)minor_protocol, args);
	}
	
	public void OnComposeRewardGetInfoReq()
	{
		SendMessage(OTHER_BASE.COMPOSE_REWARD_GET_INFO_REQ);
	}

	public void OnComposeGetRewardReq()
	{
		// Carries only selectedProductID; the reply names the product it updated.
		SendMessage(OTHER_BASE.COMPOSE_GET_REWARD_REQ, selectedProductID);
	}

	public void OnComposeRefreshReq()
	{
		SendMessage(OTHER_BASE.COMPOSE_REFRESH_REWARD_REQ);
	}

	public void OnComposeCompleteTaskReq()
	{
		// Skips the request when the selected condition is already met or costs nothing, matching
		// DirectComplete.
		if (!_informations[selectedProductID].IsConditionCompleted(selectedConditionIndex) &&
		    selectedCost != 0)
		{
			SendMessage(OTHER_BASE.COMPOSE_COMPLETE_TASK_REQ, selectedProductID, selectedConditionIndex);
		}
	}

	public void OnComposeCompleteAllTaskReq()
	{
		// Sent only when the product's full-completion price is positive.
		if (selectedProductCost > 0)
		{
			SendMessage(OTHER_BASE.COMPOSE_COMPLETE_ALL_TASK_REQ, selectedProductID);
		}
	}

	public int OnComposeRewardGetInfoAck(Message message)
	{
		// Overload for callers that ignore the level-up and refresh details.
		bool levelUP;
		int refreshCost;
		string refreshTime;
		return OnComposeRewardGetInfoAck(message, out levelUP, out refreshCost, out refreshTime);
	}

	public int OnComposeRewardGetInfoAck(Message message, out bool levelUP, out int refreshCost, out string refreshTime)
	{
		message.Clear();
		
		int oldLevel = 0, newLevel = 0;
		refreshCost = 0;
		refreshTime = string.Empty;
		
		// Reads old level, new level, refresh cost and refresh time in this order, then the
		// product records; the order must match the reply layout. A rise such as level 4 to 6 sets
		// levelUP and fetches the products unlocked between those levels.
		message.Pop(ref oldLevel).Pop(ref newLevel).Pop(ref refreshCost).Pop(ref refreshTime);
		UserMgr.getInstance.Level = newLevel;

		levelUP = newLevel > oldLevel;
		
		// Cleared first so the list is empty whenever no level-up occurred.
		newOpenProductIDs.Clear();
		if (levelUP)
		{
			newOpenProductIDs = ComposeInformationManager.instance.GetNewOpenProductIDs(oldLevel, newLevel);
		}

		// Old entries are discarded before parsing, so products missing from this reply disappear.
		_informations.Clear();
		ParseMessage(message);

		// Pads the collection to three entries with blank ComposeData keyed by the current count;
		// with one parsed product, blank entries go under keys 1 and 2.
		for (int i = _informations.Count; i != 3; ++i)
		{
			_informations[i] = new ComposeData();
		}
		// Defaults the selection to the first key the base collection exposes.
		selectedProductID = keys[0];
		
		return 0;
	}
	
	public int OnComposeGetRewardAck(Message message)
	{
		message.Clear();
		
		// Indexed by result code, with the success notice at 0.
		LanguageKey[] notice =
		{
			LanguageKey.COMPOSE_DES_00,
			LanguageKey.COMPOSE_ERR_01,
			LanguageKey.COMPOSE_ERR_02,
			LanguageKey.COMPOSE_ERR_00,
			LanguageKey.COMPOSE_ERR_12,
		};
		
		int result = ShowMessage(message, notice);
		if (result == 0)
		{
			int productID = 0;
			message.Pop(ref productID);

			// On success the reply carries the product ID, which is marked Received locally
			// without a new info request.
			if (_informations.ContainsKey(productID))
			{
				_informations[productID].state = ComposeState.Received;
			}
			else
			{
				LogManager.instance.DebugLogError("Compose Error(5039): PID " + productID + " DONT EXIST");
			}
		}
		else if (result == 3)
		{
			// Code 3 is where COMPOSE_ERR_00 sits in notice; each ack in this class re-requests
			// the full list on the code at that entry's position.
			SendMessage(OTHER_BASE.COMPOSE_REWARD_GET_INFO_REQ);
		}
		return result;
	}
	
	public int OnComposeRefreshAck(Message message)
	{
		int refreshCost = 0;
		string refreshTime = string.Empty;
		
		return OnComposeRefreshAck(message, ref refreshCost, ref refreshTime);
	}

	/// <summary>
	/// On success fills refreshCost and refreshTime from the reply and asks for the refreshed
	/// product list; code 2, the COMPOSE_ERR_00 slot here, also requests the list.
	/// </summary>
	public int OnComposeRefreshAck(Message message, ref int refreshCost, ref string refreshTime)
	{
		message.Clear();
		
		LanguageKey[] notice =
		{
			LanguageKey.COMPOSE_DES_01,
			LanguageKey.COMPOSE_ERR_03,
			LanguageKey.COMPOSE_ERR_00,
			LanguageKey.COMPOSE_ERR_04,
			LanguageKey.COMPOSE_ERR_10,
		};
		
		int result = ShowMessage(message, notice);
		if (result == 0)
		{
			message.Pop(ref refreshCost).Pop(ref refreshTime);
			OnComposeRewardGetInfoReq();
		}
		else if (result == 2)
		{
			SendMessage(OTHER_BASE.COMPOSE_REWARD_GET_INFO_REQ);
		}

		return result;
	}
	
	public int OnComposeCompleteTaskAck(Message message)
	{
		message.Clear();
		
		LanguageKey[] notice =
		{
			LanguageKey.COMPOSE_DES_02,
			LanguageKey.COMPOSE_ERR_05,
			LanguageKey.COMPOSE_ERR_06,
			LanguageKey.COMPOSE_ERR_07,
			LanguageKey.COMPOSE_ERR_08,			
			LanguageKey.COMPOSE_ERR_00,
			LanguageKey.COMPOSE_ERR_09
		};
		
		int result = ShowMessage(message, notice);

		if (result == 0)
		{
			int productID = 0;
			int conditionID = 0;
			// The new state flag follows the product and condition IDs and is read straight into
			// the entry, but only for a known product.
			message.Pop(ref productID).Pop(ref conditionID);

			if (_informations.ContainsKey(productID))
			{
				message.Pop(ref _informations[productID].stateFlag);
				ComposeInformationManager.ComposeInformation information = ComposeInformationManager.instance[productID];
				// The paid condition is set to its target and its price taken from MCash locally,
				// without waiting for a fresh list.
				_informations[productID].progresses[conditionID] = information.Params[conditionID];
				UserMgr.getInstance.MCash -= information.prices[conditionID];
			}
			else
			{
				LogManager.instance.DebugLogError("Compose Error(5043): PID " + productID + " DONT EXIST");
			}
		}
		else if (result == 5)
		{
			// Code 5 is the COMPOSE_ERR_00 slot in this notice table.
			SendMessage(OTHER_BASE.COMPOSE_REWARD_GET_INFO_REQ);
		}

		return result;
	}

	public int OnComposeCompleteAllTaskAck(Message message)
	{
		message.Clear();
		
		LanguageKey[] notice =
		{
			LanguageKey.COMPOSE_DES_02,
			LanguageKey.COMPOSE_ERR_11,
			LanguageKey.COMPOSE_ERR_06,
			LanguageKey.COMPOSE_ERR_07,
			LanguageKey.COMPOSE_ERR_00
		};
		
		int result = ShowMessage(message, notice);
		
		if (result == 0)
		{
			int productID = 0;
			message.Pop(ref productID);
			
			if (_informations.ContainsKey(productID))
			{
				ComposeData information = _informations[productID];
				ComposeInformationManager.ComposeInformation composeInformation = ComposeInformationManager.instance[productID];
				// Every slot in progresses jumps to its target, including slots with no condition.
				for (int i = 0; i != information.progresses.Count; ++i)
				{
					information.progresses[i] = composeInformation.Params[i];
				}
				
				_informations[productID].state = ComposeState.Completed;
				
				// The full-completion price always comes out of MCash; the extra cost then comes
				// out of GCash for key 1 or MCash for key 2, and any other key charges nothing
				// more.
				UserMgr.getInstance.MCash -= composeInformation.price;
				switch (composeInformation.costKey) 
				{
				case 1:
					UserMgr.getInstance.GCash -= composeInformation.costValue;
					break;
				case 2:
					UserMgr.getInstance.MCash -= composeInformation.costValue;
					break;
				}
			}
			else
			{
				LogManager.instance.DebugLogError("Compose Error(5069): PID " + productID + " DONT EXIST");
			}
		}
		else if (result == 4)
		{
			SendMessage(OTHER_BASE.COMPOSE_REWARD_GET_INFO_REQ);
		}
		return result;
	}
	
	/// <summary>
	/// Pops the leading result code, shows notices[result] when the table covers it and logs a
	/// warning otherwise, then returns the code so the caller can branch; the reply's remaining
	/// fields are left for the caller to pop.
	/// </summary>
	public int ShowMessage(Message message, LanguageKey[] notices)
	{
		int result = 0;
		message.Pop(ref result);
		
		if (result < notices.Length)
		{
			PromptDlg.getInstance.initSimpleByTag(notices[result], -250f);		
		}
		else
		{
			LogManager.instance.DebugLogWarning("Unhandled Protocol " + message.protocol + " result code: " + result);
		}
		return result;
	}
}
