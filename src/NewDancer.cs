using System.Collections;
using UnityEngine;

/// <summary>
/// The new dancer's screen (State.NewDancer), reached while the new-player step is 0: the dancer in its waiting
/// motions (MotionMgr loads 8 here) and the forced guide. Only the current step's button shows (each carries a
/// ForceGuide); its tap moves the step on through the StateGuide. Past the last step the dancer goes on to the hub.
/// </summary>
public class NewDancer : MonoBehaviour
{
    public GameObject[] GuideBtn;
    public StateGuide guide;
    public PlayerControl playerControl;
    private bool leaving;

    void Start()
    {
        Singleton<ClientSocket>.instance.still = false;
        PlayerField playerField = new PlayerField();
        playerField.PlayerName = UserMgr.getInstance.UserName ?? string.Empty;
        playerField.parts = UserMgr.getInstance.AvatarParts;
        playerControl.SetSex(UserMgr.getInstance.Gender);
        playerControl.Create(playerField);
        if (UserMgr.getInstance.Gender == 1)
        {
            MotionMgr.getInstance.loadDaijiMaleMotionFromResources(this);
        }
        else
        {
            MotionMgr.getInstance.loadDaijiFemaleMotionFromResources(this);
        }
        StartCoroutine(LoadPlayerMotion(8));
    }

    IEnumerator LoadPlayerMotion(int count)
    {
        for (int i = 0; i < count; i++)
        {
            AnimationClip clip;
            while ((clip = MotionMgr.getInstance.GetMotion(i, (Gender)UserMgr.getInstance.Gender)) == null)
            {
                yield return 1;
            }
            playerControl.LoadPlayerOneMotion(clip);
        }
        playerControl.AnimationCrossFade(0);
    }

    void Update()
    {
        int step = UserMgr.getInstance.NewPlayerStep;
        for (int i = 0; i < GuideBtn.Length; i++)
        {
            if (GuideBtn[i].activeSelf != (i == step)) GuideBtn[i].SetActive(i == step);
        }
        if (step >= GuideBtn.Length && !leaving)
        {
            leaving = true;
            ModelLocator.getInstance.PreState = State.NewDancer;
            Preload.PreloadScene(State.StateCommunityHall);
        }
    }

    void OnGuideBtn()
    {
        guide.NextStep();
    }
}
