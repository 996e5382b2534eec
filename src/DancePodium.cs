/*
 * Shows the end-of-dance podium. Roles announce themselves on SignUp and are kept in a dictionary
 * sorted by slot. On EndDance the scores in the shared dance data are ranked, the top three
 * enabled roles are moved to the podium positions with the winner playing a gender-specific
 * motion, and the rest are hidden. Finally a camera switch and a delayed result display are
 * requested.
 */
using System;
using System.Collections.Generic;
using MyJSON;
using UnityEngine;

public class DancePodium : MonoBehaviour {
  enum MotionFlag {
    WinnerMotion,
  }

  PodiumData podiumData = new PodiumData();
  class PodiumData {
    public SortedDictionary<int, DanceRole> danceRoleGroup = new SortedDictionary<int, DanceRole>();
  }
  SortedDictionary<int, DanceRole> danceRoleGroup { get { return podiumData.danceRoleGroup; } }
  /// <summary>
  /// Builds a fresh array of roles in ascending slot order, matching the key list that EndDance
  /// searches, so the same index picks the role for a slot.
  /// </summary>
  DanceRole[] danceRoles { get { return new List<DanceRole>(podiumData.danceRoleGroup.Values).ToArray(); } }

  [SerializeField]
  string[] maleMotions;
  [SerializeField]
  string[] femaleMotions;

  public GameObject podium;
  public Vector3[] positions;
  public string[] extraFields = null;
  public GameObject[] extraItems = null;

  private void Awake() {
    EventControl<DanceControl, int>.instance.AddEventHanlder(RoleEvent.SignUp, RegisterRole);
    EventControl<DanceControl, int>.instance.AddEventHanlder(DanceEvent.EndDance, EndDance);
  }

  private void RegisterRole(object[] args) {
    string res = (string)args[0];
    JsonData data = JsonMapper.ToObject(res);
    int slot = data["slot"].ToInt();
    // A repeated slot replaces the role registered earlier.
    danceRoleGroup[slot] = (DanceRole)args[1];
  }

  private void EndDance(object[] args) {
    podium.SetActive(true);

    var ranks = new List<KeyValuePair<int, int>>();

    var danceDataStr = EventControl<DanceControl, int>.instance.danceData;
    var danceData = JsonMapper.ToObject(danceDataStr);
    // Without slots nothing is ranked: the podium stays shown, and no camera or delay event is
    // sent.
    if (!danceData.ContainsKey("slots")) {
      return;
    }

    foreach (var node in danceData["slots"]) {
      var slot = node.Value.AsInt;
      var role = danceData["roles"][slot.ToString()];
      var score = role["score"].ToInt();
      ranks.Add(new KeyValuePair<int, int>(score, slot));
    }
    // Sorted by score, highest first; List.Sort is unstable, so equal scores may come out in
    // either order.
    ranks.Sort((x, y) => Math.Sign(y.Key - x.Key));

    int i = 0;
    foreach (var x in ranks) {
      var idx = new List<int>(danceRoleGroup.Keys).IndexOf(x.Value);
      // A disabled role is skipped without using a place, so the next enabled role takes that
      // place.
      if (!danceRoles[idx].enabled) {
        continue;
      }
      // Places 0 to 2 go to positions[0..2], and place 0 also plays WinnerMotion from the motion
      // list for its gender; later places are hidden.
      if (i >= 3) {
        danceRoles[idx].gameObject.SetActive(false);
      }
      else {
        //Play Animation
        if (i == 0) {
          string[] motions = null;
          if (danceRoles[idx].gender == Gender.Male) {
            motions = maleMotions;
          }
          else {
            motions = femaleMotions;
          }
          danceRoles[idx].PlayDanceMotion("Motion", motions[(int)MotionFlag.WinnerMotion]);
        }
        danceRoles[idx].transform.position = positions[i];
      }
      i++;
    }

    JsonData data = new JsonData();
    data["toCamera"] = 5;
    EventControl<DanceControl, int>.instance.TriggerEvent(DanceEvent.CameraSwap, data.ToJson());

    JsonData delayData = new JsonData();
    delayData["duration"] = 8;
    delayData["showEndEffect"] = false;
    EventControl<DanceControl, int>.instance.TriggerEvent(StatisEvent.DelayShow, delayData.ToJson());
  }
}
