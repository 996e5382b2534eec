/*
 * Reorders up to four dancer models so the highest scorer stands in the lead slot. Awake records
 * each role's starting local position as a fixed slot and subscribes to three dance events.
 * InitSwapRole then moves the local user's role into slot 0 once, and SwapRole picks a new leader
 * from the shared dance data on every role-state event. Update glides active roles toward their
 * assigned slots until SwapEnd stops the motion. Slot assignments live in currentSlotIndex,
 * indexed by role, and the leader is always the role mapped to slot 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DanceRoleManager : MonoBehaviour
{
    /// <summary>
    /// Holds all per-instance state; the private properties below only forward to it.
    /// </summary>
    private class ManagerData
    {
        /// <summary>
        /// Latest score per role index, filled by SwapRole; an index missing from the dance data
        /// keeps its previous value.
        /// </summary>
        public int[] scores;

        /// <summary>
        /// Role index that currently owns slot 0; it starts at 0, which matches the identity
        /// mapping where role 0 holds slot 0.
        /// </summary>
        public int oldLeaderIndex;
        public GameObject oldLeader;
        public GameObject newLeader;

        public bool changePosiion;

        /// <summary>
        /// Largest distance, in local units, that a role moves toward its slot in one Update frame,
        /// so the glide speed follows the frame rate.
        /// </summary>
        public float PARAMSWAP = 0.07f;
        public Vector3[] slotPositions = new Vector3[DanceMgr.MAX_ROLE_NUM];
        /// <summary>
        /// Maps role index to slot index; Awake starts it as the identity and every later change
        /// swaps two entries, so it stays a permutation.
        /// </summary>
        public int[] currentSlotIndex = new int[DanceMgr.MAX_ROLE_NUM];
        /// <summary>
        /// Seconds RoleShowEnd waits before putting roles back.
        /// </summary>
        public float showTime = 2.0f;
    }

    public GameObject[] roles;

    private DanceRoleManager.ManagerData managerData = new DanceRoleManager.ManagerData();
    private int[] scores
    {
        get { return managerData.scores; }
        set { managerData.scores = value; }
    }
    private int oldLeaderIndex
    {
        get { return managerData.oldLeaderIndex; }
        set { managerData.oldLeaderIndex = value; }
    }
    private GameObject oldLeader
    {
        get { return managerData.oldLeader; } 
        set { managerData.oldLeader = value; } 
    }
    private GameObject newLeader
    {
        get { return managerData.newLeader; } 
        set { managerData.newLeader = value; } 
    }
    private float PARAMSWAP
    {
        get { return managerData.PARAMSWAP; } 
        set { managerData.PARAMSWAP = value; } 
    }
    private Vector3[] slotPositions
    {
        get { return managerData.slotPositions; } 
        set { managerData.slotPositions = value; } 
    }
    private int[] currentSlotIndex
    {
        get { return managerData.currentSlotIndex; } 
        set { managerData.currentSlotIndex = value; } 
    }
    private bool changePosition
    {
        get { return managerData.changePosiion; } 
        set { managerData.changePosiion = value; } 
    }
    private float showTime
    {
        get { return managerData.showTime; } 
        set { managerData.showTime = value; } 
    }

    void Awake()
    {
        EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.InitData, InitSwapRole);
        EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.RoleState, SwapRole);
        EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.EndDance, SwapEnd);

        //存储位置
        for (int i = 0; i < 4; i++)
        {
            currentSlotIndex[i] = i;
            // Only the first four roles and slots are recorded, so roles must hold at least four
            // entries.
            slotPositions[i] = roles[i].transform.localPosition;
        }
    }

    void Start()
    {
        scores = new int[DanceMgr.MAX_ROLE_NUM];

        oldLeaderIndex = 0;
    }

    void Update()
    {
        if (changePosition)
        {
            for (int i = 0; i < 4; i++)
            {
                if (roles[i].GetComponent<DanceRole>().roleActive)
                {
                    // Targets the slot assigned to the role, not its own index, so after a swap
                    // the two roles travel toward each other's former spots.
                    roles[i].transform.localPosition = Vector3.MoveTowards(roles[i].transform.localPosition, slotPositions[currentSlotIndex[i]], PARAMSWAP);
                }
            }
        }
    }

    void InitSwapRole(object[] args)
    {
        var danceDate = MyJSON.JsonMapper.ToObject(EventControl<DanceControl, int>.instance.danceData);
        var danceType = danceDate["danceType"].ToByte();
        // Wedding dances and dances that carry npc_scores keep the default layout.
        if (danceType == DanceMgr.TYPE_MARRY) { return; }
        if (danceDate.ContainsKey("npc_scores"))
        {
            return;
        }

        var slots = danceDate["slots"];
        // The user's slot comes from the slots map keyed by user name, falling back to MasterSlot
        // when the name is absent.
        var slot = slots.ContainsKey(UserMgr.getInstance.UserName) ? slots[UserMgr.getInstance.UserName].ToInt() : UserMgr.getInstance.MasterSlot;
        if (slot >= roles.Length) { return; }

        // Positions are swapped instantly rather than glided, and the mapping swap below keeps
        // Update from pulling them back. With slot 2, role 2 jumps to slot 0's spot and role 0 to
        // slot 2's.
        roles[slot].transform.localPosition = slotPositions[0];
        roles[0].transform.localPosition = slotPositions[slot];

        var slotIndex = currentSlotIndex[slot];
        currentSlotIndex[slot] = currentSlotIndex[0];
        currentSlotIndex[0] = slotIndex;

        oldLeaderIndex = slot;
    }

    void SwapRole(object[] args)
    {
        changePosition = true;
        //获取分数
        for (int i = 0; i < DanceMgr.MAX_ROLE_NUM; i++)
        {
            // Role scores sit under roles, keyed by the role index as a string; the dance data is
            // parsed again for each lookup.
            if (MyJSON.JsonMapper.ToObject(EventControl<DanceControl, int>.instance.danceData)["roles"].ContainsKey(i.ToString()))
            {

                scores[i] = MyJSON.JsonMapper.ToObject(EventControl<DanceControl, int>.instance.danceData)["roles"][i.ToString()]["score"].ToInt();
            }
        }
        //找到分数最大的位置
        int newLeaderIndex = oldLeaderIndex;
        // A strict greater-than keeps the current leader on a tie, and roles with zero score, an
        // inactive object or an inactive DanceRole are never chosen. Example: old leader 1 with
        // scores 0, 120, 80, 150 skips role 0, passes 120 and 80, and picks role 3.
        for (int i = 0; i < roles.Length; i++)
        {
            if (scores[i] == 0) { continue; }
            if (!roles[i].activeSelf) { continue; }
            if (!roles[i].GetComponent<DanceRole>().roleActive) { continue; }
            if (scores[i] > scores[newLeaderIndex])
            {
                newLeaderIndex = i;//查找分数最高的位置
            }
        }
        //执行位置排序
        int slotIndex = currentSlotIndex[newLeaderIndex];
        // Exchanging the two entries gives slot 0 to the new leader and the new leader's previous
        // slot to the old one; when both are the same role nothing changes.
        currentSlotIndex[newLeaderIndex] = currentSlotIndex[oldLeaderIndex];
        currentSlotIndex[oldLeaderIndex] = slotIndex;

        oldLeaderIndex = newLeaderIndex;
    }

    void SwapEnd(object[] args)
    {
        // Stops the glide; roles stay wherever they had reached.
        changePosition = false;
    }

    void RoleShowPosition(object[] obj)
    {
        // sortNum is a role index; when that role is active, it and role 0 trade spots for
        // showTime seconds.
        int sortNum = (int)obj[0];
        if (roles[sortNum].GetComponent<DanceRole>().roleActive)
        {
            roles[sortNum].transform.localPosition = slotPositions[0];
            roles[0].transform.localPosition = slotPositions[sortNum];
            // Started by name, so the boxed index reaches RoleShowEnd as its object argument.
            StartCoroutine("RoleShowEnd", sortNum);
        }
    }

    IEnumerator RoleShowEnd(object obj)
    {
        int index = (int)obj;
        yield return new WaitForSeconds(showTime);
        // Restores both roles to the slot matching their own index, ignoring currentSlotIndex.
        roles[index].transform.localPosition = slotPositions[index];
        roles[0].transform.localPosition = slotPositions[0];
    }
}
