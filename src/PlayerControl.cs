/*
 * Builds and animates one character model from a PlayerField of item codes, and manages the VIP
 * effect attached to it. Create chooses the male or female prefab from the stored sex and
 * rebuilds, renames or reuses the model. It upgrades the wing part by quality, lets avatar entries
 * sorted by priority rewrite the parts and pick the idle motion, then sends the parts to the
 * model. AnimationCrossFade starts PlayAnimation, which waits for clips to load and plays nothing
 * while another clip runs. VIP clips also move sibling objects onto the player's layer for the
 * clip's length. SetSex must run before Create for a sex change to rebuild the model.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("Control/Player Control/Player Control")]
public class PlayerControl : MonoBehaviour
{
    public GameObject MainUI;
    public GameObject malePrefab;
    public GameObject femalePrefab;
    public bool normal;
    /// <summary>
    /// 1 selects the male prefab and male motion; any other value selects the female ones.
    /// </summary>
    private byte bySex;
    /// <summary>
    /// Starts true so the first Create builds a model; SetSex sets it and Create clears it.
    /// </summary>
    private bool sexChange = true;
    public GameObject player;
    /// <summary>
    /// Snapshot written by IsPlayingAnim; while true, PlayAnimation starts nothing.
    /// </summary>
    private bool isPlayingAnim = false;
    private int[] CoatWhole = new int[] { 100006, 100021, 100031, 100034, 100041, 100052, 100055, 100070, 100071 };
    /// <summary>
    /// Written through LoadPlayerMotionFinish; false blocks PlayAnimation.
    /// </summary>
    private bool isLoadMotion = true;
    /// <summary>
    /// VIP level: above zero, Create loads the "vip_round" effect, and the level picks the texture
    /// name "vip" plus level.
    /// </summary>
    private int nVIPNew = 0;
    /// <summary>
    /// Set when a requested name contains "VIP_"; it stays set until a VIP clip actually plays.
    /// </summary>
    private string vipMotion = string.Empty;
    private string handband = string.Empty;
    private string foothalo = string.Empty;
    private string vipleg = string.Empty;
    private GameObject FootEffect;
    private GameObject HandEffectL;
    private GameObject HandEffectR;
    private GameObject VipLetEffect;
    /// <summary>
    /// Base motion chosen by the last Create; AnimationCrossFade(int) builds clip names from it.
    /// </summary>
    private string _motion;

    public string motionName
    {
        get { return player == null || player.GetComponent<Animation>() == null || player.GetComponent<Animation>().clip == null ? string.Empty : player.GetComponent<Animation>().clip.name; }
    }
	
	private PlayerField _playerField = new PlayerField();
	/// <summary>
	/// Removing the existing VIP effect first lets OnEffectLoadFinish create a fresh one, since it
	/// only instantiates while none exists.
	/// </summary>
	public void Create(PlayerField playerField)
    {
        if (VipLetEffect != null)
        {
            DestroyImmediate(VipLetEffect);
        }
		Create(playerField, "man_daiji", "woman_daiji");
	}

    public void Create(PlayerField playerField, string maleMotion, string femaleMotion)
    {
        GameObject prefab = bySex == 1 ? malePrefab : femalePrefab;
        if (prefab == null) { return; }
        // The model is rebuilt only on a sex change or when none exists; a mere name change just
        // renames the existing object.
        if (player == null || player.name != playerField.PlayerName || sexChange)
        {
            if (sexChange && player != null)
            {
                GameObject.DestroyImmediate(player);
            }
            // After DestroyImmediate the field compares equal to null under Unity's equality, so a
            // new instance is made here.
            if (player == null) { player = Instantiate(prefab) as GameObject; }

            player.name = playerField.PlayerName;
            if (player.GetComponent<SkinnedMeshRenderer>() == null)
            {
                player.AddComponent<SkinnedMeshRenderer>();
            }
        }

		// Runs before the avatar pass, so avatar entries see the quality-upgraded wing code.
		UpgradeItem(playerField, PlayerPart.Wing);

        string motion = bySex == 1 ? maleMotion : femaleMotion;

        List<AvatarInformationManager.AvatarInformation> avatars = new List<AvatarInformationManager.AvatarInformation>();
        foreach (int id in playerField.parts)
        {
            AvatarInformationManager.AvatarInformation ai = AvatarInformationManager.instance[id];
            if (ai != null && !ai.isAvatarWing)
            {
                avatars.Add(ai);
            }
        }        
        // Ascending priority; Math.Sign maps the difference to -1, 0 or 1 (priorities 5 and 2 give
        // 1, so the 5 sorts after the 2).
        avatars.Sort((x, y) => Math.Sign(x.priority - y.priority));
        
        string animation = string.Empty;
        foreach (AvatarInformationManager.AvatarInformation ai in avatars)
        {
            // Each entry receives the parts returned by the previous one, and the result is
            // written into the caller's PlayerField. The first non-empty motionName, from the
            // lowest priority, wins.
            playerField.parts = ai.ChangeAvatar(playerField.parts, normal);
            if (string.IsNullOrEmpty(animation) && !string.IsNullOrEmpty(ai.motionName))
            {
                animation = ai.motionName;
            }
        }

        // Slot 19 is cleared after the avatar pass, so no entry can restore it in normal mode.
        if (normal)
        {
            playerField.parts[19] = 0;
        }
        
        if (!string.IsNullOrEmpty(animation))
        {
            motion = animation;
        }

        // Hands the final parts to whatever components on the model handle a "Create" message.
        player.SendMessage("Create", playerField);
        // Stopping on a motion change lets the next PlayAnimation pass its "anything playing"
        // check.
        if (!normal && _motion != motion) { player.GetComponent<Animation>().Stop(); }
        _motion = motion;

        // Slot 17 is kept as a string code; zero removes the foot effect instead.
        if (playerField.parts[17] != 0)
        {
            foothalo = playerField.parts[17].ToString();
            InitFootHalo();
        }
        else if (FootEffect != null)
        {
            Destroy(FootEffect);
        }

        if (nVIPNew > 0)
        {
            vipleg = "vip_round";
            InitVipLegEffect();
        }

        // Hand effects are destroyed only when both exist.
        if (playerField.parts[16] != 0)
        {
            handband = playerField.parts[16].ToString();
            InitHandBand();
        }
        else if(HandEffectL != null && HandEffectR != null)
        {
            Destroy(HandEffectL);
            Destroy(HandEffectR);
        }

        sexChange = false;
        // Slot 4 is published into the static shoesItemcode one frame later.
        StartCoroutine(WaitGetShoes(playerField.parts[4]));
		_playerField = playerField;
    }

    void OnDestroy()
    {
        if (VipLetEffect != null)
        {
            DestroyImmediate(VipLetEffect);
        }
        // Unloads by the same names and callbacks used for loading the effect and its texture.
        AssetManager<GameObject>.instance.Unload(vipleg, OnEffectLoadFinish);
        AssetManager<Texture>.instance.Unload("vip" + nVIPNew, OnLoadFinish);
    }
	
    public static int shoesItemcode = 0;
    IEnumerator WaitGetShoes(int itemcode)
    {
        yield return 1;
        shoesItemcode = itemcode;
    }

    public void AnimationCrossFade(int id)
    {
        // With _motion "man_daiji", id 3 gives "man_daiji_03" and id 12 gives "man_daiji_12";
        // padding only fills up to two digits.
        AnimationCrossFade(_motion + "_" + id.ToString().PadLeft(2, '0'));
    }

    public void AnimationCrossFade(string animation)
    {
        if (player == null) { return; }
        // When the manager marks the requested clip as a double motion but not the current one,
        // the current clip is stopped so PlayAnimation can start.
        if (AvatarInformationManager.instance.isDoubleMotion(animation) && !AvatarInformationManager.instance.isDoubleMotion(motionName)) { player.GetComponent<Animation>().Stop(); }
        StartCoroutine(PlayAnimation(animation));
    }

    public void SetVIPNewLevel(int value)
    {
        nVIPNew = value;
    }

    IEnumerator PlayAnimation(string animation)
    {
        if (animation.IndexOf("VIP_") != -1)
        {
            vipMotion = animation;
        }

        if (player == null || player.GetComponent<Animation>() == null)
        {
            yield break;
        }

        // Waits while assets are still loading and the clip is absent, rechecking the model each
        // frame because it may be destroyed meanwhile.
        while (AssetUpdate.instance.waitingLoad != 0 && player.GetComponent<Animation>().GetClip(animation) == null)
        {
            yield return 1;
            if (player == null || player.GetComponent<Animation>() == null)
            {
                yield break;
            }
        }

        // Loading finished without this clip, so nothing is played.
        if (player.GetComponent<Animation>().GetClip(animation) == null)
        {
            yield break;
        }

        // In the room state, a model on the TransparentFX layer is revealed after a delay.
        if (ModelLocator.getInstance.CurState == State.StateRoom && player != null && player.layer == LayerMask.NameToLayer("TransparentFX"))
        {
            StartCoroutine(showPlayer());
        }

        // The early exits run in this order: same clip playing, block flag, load flag, then any
        // clip playing. A new clip therefore starts only from a stopped Animation.
        if (player.GetComponent<Animation>().IsPlaying(animation))
        {
            yield break;
        }

        if (isPlayingAnim)
        {
            yield break;
        }

        if (!isLoadMotion)
        {
            yield break;
        }

        if (player.GetComponent<Animation>().isPlaying)
        {
            yield break;
        }

        if (vipMotion.IndexOf("VIP_") == -1)
        {
            // Assigning clip as well makes motionName report the new loop.
            player.GetComponent<Animation>().CrossFade(animation);
            player.GetComponent<Animation>()[animation].wrapMode = WrapMode.Loop;
            player.GetComponent<Animation>().clip = player.GetComponent<Animation>().GetClip(animation);
        }
        else
        {
            // The requested VIP name only had to exist to get here; the clip played is chosen by
            // sex (0 gives "VIP_woman").
            if (bySex == (byte)0)
            {
                vipMotion = "VIP_woman";
            }
            else
            {
                vipMotion = "VIP_man";
            }

            // If the sex-specific clip is missing, vipMotion stays set and the next call takes
            // this branch again.
            if (player.GetComponent<Animation>()[vipMotion] != null)
            {
                player.GetComponent<Animation>().CrossFade(vipMotion);
                player.GetComponent<Animation>()[vipMotion].wrapMode = WrapMode.Loop;
                player.GetComponent<Animation>().clip = player.GetComponent<Animation>().GetClip(vipMotion);
                // Started by name so showOthers can stop it with StopCoroutine by string, which
                // works only for coroutines started that way.
                StartCoroutine("hideOthers");
                StartCoroutine(showOthers(player.GetComponent<Animation>()[vipMotion].length));
                vipMotion = string.Empty;
            }
        }
    }

    /// <summary>
    /// Waits until the parent holds another child, then puts every sibling on the player's layer.
    /// </summary>
    private IEnumerator hideOthers()
    {
        while (player != null && player.transform.parent.childCount == 1)
        {
            yield return 1;
        }

        if (player == null)
        {
            yield break;
        }

        for (int i = 0 ; i != player.transform.parent.childCount ; i ++)
        {
            Transform child = player.transform.parent.GetChild(i);
            if (child.gameObject != player)
            {
                child.gameObject.layer = player.layer;
            }
        }
    }

    /// <summary>
    /// After the VIP clip's length, stops hideOthers and returns the siblings to this component's
    /// object layer.
    /// </summary>
    private IEnumerator showOthers(float time)
    {
        yield return new WaitForSeconds(time);
        StopCoroutine("hideOthers");

        if (player == null)
        {
            yield break;
        }

        for (int i = 0; i != player.transform.parent.childCount; i ++)
        {
            Transform child = player.transform.parent.GetChild(i);
            if (child.gameObject != player)
            {
                child.gameObject.layer = gameObject.layer;
            }
        }
    }

    /// <summary>
    /// After 0.8 seconds, syncs the effect layer and moves the player and everything under the
    /// parent except the other direct children to this object's layer.
    /// </summary>
    private IEnumerator showPlayer()
    {
        yield return new WaitForSeconds(0.8f);
        StartCoroutine(ChangeEffectLayer2());

        if (player != null && player.transform.parent != null)
        {
            foreach(Transform child in player.transform.parent.GetComponentsInChildren<Transform>())
            {
                if (child.parent != player.transform.parent || child.gameObject == player)
                {
                    child.gameObject.layer = gameObject.layer;
                }
            }
        }
        yield return null;
    }

    public void LoadPlayerOneMotion(AnimationClip clip)
    {
        if (player != null)
        {
            // Frames run from 0 to ceil(length)*30; a 2.4-second clip gives frame 90.
            player.GetComponent<Animation>().AddClip(clip, clip.name, 0, Mathf.CeilToInt(clip.length) * 30);
        }
    }

    public void LoadPlayerMotionFinish(bool isDone)
    {
        isLoadMotion = isDone;
    }

    /// <summary>
    /// Loads a clip from the motion bundle in persistent data and loops it as the default clip.
    /// </summary>
    IEnumerator LoadPlayerMotion(string animation)
    {
        string path = "file:///" + Application.persistentDataPath + "/Motion/motion.unity3d";

        using (WWW www = new WWW(path))
        {
            yield return www;
            if (www.error == null)
            {
                if (player.GetComponent<Animation>().GetComponent<Animation>() == null)
                {
                    AnimationClip temp = www.assetBundle.LoadAsync(animation, typeof(AnimationClip)).asset as AnimationClip;

                    player.GetComponent<Animation>().AddClip(temp, animation, 0, Mathf.CeilToInt(temp.length) * 30);
                    player.GetComponent<Animation>().CrossFade(animation);
                    player.GetComponent<Animation>().clip = player.GetComponent<Animation>().GetClip(animation);
                    player.GetComponent<Animation>()[animation].wrapMode = WrapMode.Loop;
                }
                else
                {
                    // This branch first removes the current default clip, then adds the loaded one
                    // under the requested name.
                    AnimationClip temp = www.assetBundle.LoadAsync(animation, typeof(AnimationClip)).asset as AnimationClip;

                    if (player.GetComponent<Animation>().clip != null)
                    {
                        player.GetComponent<Animation>().RemoveClip(player.GetComponent<Animation>().clip.name);
                    }

                    player.GetComponent<Animation>().AddClip(temp, animation, 0, Mathf.CeilToInt(temp.length) * 30);
                    player.GetComponent<Animation>().CrossFade(animation);
                    player.GetComponent<Animation>().clip = player.GetComponent<Animation>().GetClip(animation);
                    player.GetComponent<Animation>()[animation].wrapMode = WrapMode.Loop;
                }
            }
            if (www.error == null)
            {
                // Unload(false) frees the bundle but keeps the clip already loaded from it.
                www.assetBundle.Unload(false);
            }
        }
    }

    /// <summary>
    /// The flag is not refreshed automatically; it keeps blocking PlayAnimation until called again.
    /// </summary>
    public void IsPlayingAnim()
    {
        if (player == null) { return; }
        if (player.GetComponent<Animation>().isPlaying)
        {
            isPlayingAnim = true;
        }
        else
        {
            isPlayingAnim = false;
        }
    }

    public GameObject Player
    {
        get { return player; }
    }

    private bool _click = false;
    private bool _doubleClick = false;
    /// <summary>
    /// Further calls during the 0.251-second window are ignored. If BanPlayer runs in that window,
    /// the user info dialog is not opened; both flags reset afterwards.
    /// </summary>
    IEnumerator PlayerClick(GameObject go)
    {
        if (_click) { yield break; }
        _click = true;

        float time = Time.time;
        while (Time.time - time < 0.251f) { yield return 1; }

        if (!_doubleClick)
        {
            if (this.MainUI == null)
            {
                this.MainUI = GameObject.Find("UI Root (2D)");
            }
            this.MainUI.SendMessage("OpenUserInfoDialog", go);
        }

        _click = false;
        _doubleClick = false;
    }

    /// <summary>
    /// Marks the pending click so PlayerClick skips its dialog; MainUI is looked up by name on
    /// first use.
    /// </summary>
    void BanPlayer(GameObject go)
    {
        _doubleClick = true;

        if (this.MainUI == null)
        {
            this.MainUI = GameObject.Find("UI Root (2D)");
        }
        this.MainUI.SendMessage("BanPlayer", go);
    }

    /// <summary>
    /// Only a different value flags a change; the rebuild happens on the next Create.
    /// </summary>
    public void SetSex(byte sex)
    {
        if (bySex == sex) { return; }
        bySex = sex;
        sexChange = true;
    }
    public byte GetSex()
    {
        return bySex;
    }

    public string HandBand
    {
        set { handband = value; }
        get { return handband; }
    }

    public string FootHalo
    {
        set { foothalo = value; }
        get { return foothalo; }
    }

    /// <summary>
    /// The folder is set on the shared manager before each load. Tag 0 and Vector3.one arrive as
    /// args[0] and args[1] in OnEffectLoadFinish.
    /// </summary>
    public void InitVipLegEffect()
    {
        AssetManager<GameObject>.instance.folder = "EffectPrefab";
        AssetManager<GameObject>.instance.LoadAsset(this, vipleg, OnEffectLoadFinish, 0, Vector3.one);
    }

    public void InitHandBand()
    {
    }

    public void InitFootHalo()
    {
    }

    void OnEffectLoadFinish(GameObject asset, params object[] args)
    {
        Vector3 scale = (Vector3)args[1];
        // Instantiates only for tag 0 while no effect exists, so repeated loads don't stack
        // effects. Only the first material of the first child receives the level texture.
        if ((int)args[0] == 0 && VipLetEffect == null)
        {
            VipLetEffect = (GameObject)Instantiate(asset);
            foreach(Material mat in VipLetEffect.transform.GetChild(0).GetComponent<Renderer>().materials)
            {
                AssetManager<Texture>.instance.folder = "EffectPrefab/vip_round";
                AssetManager<Texture>.instance.LoadAsset(this, "vip" + nVIPNew, OnLoadFinish, mat);
                break;
            }

            VipLetEffect.transform.localScale = scale;
            VipLetEffect.transform.localEulerAngles = new Vector3(0f, 180f, 0f);
        }
        StartCoroutine(ChangeEffectLayer2());
    }

    void OnLoadFinish(Texture texture, params object[] args)
    {
        Material mat = args[0] as Material;
        if (mat == null) { return; }
        mat.SetTexture("_MainTex", texture);
    }

    /// <summary>
    /// Waits until no loads are pending, then parents the effect to the model and copies the
    /// model's layer onto all its parts.
    /// </summary>
    IEnumerator ChangeEffectLayer2()
    {
        while (AssetUpdate.instance.waitingLoad != 0)
        {
            yield return 1;
        }
        if (player != null)
        {
            ChangeEffectLayer(player.layer);
        }
    }

    private void ChangeEffectLayer(int layer)
    {
        if (VipLetEffect != null)
        {
            foreach (Transform child in VipLetEffect.GetComponentsInChildren<Transform>())
            {
                child.gameObject.layer = player.layer;
            }
            VipLetEffect.transform.parent = player.transform;
        }
    }

	/// <summary>
	/// Quality comes from the owned backpack item, or else from partsEft, minus one as an index:
	/// quality 3 selects info[2]. The code is replaced in place and stays unchanged when there is
	/// no item info.
	/// </summary>
	private void UpgradeItem(PlayerField playerfield, PlayerPart part)
	{
		int itemcode = playerfield.parts[(int)part];
		int quality = 0;
		if (BackpackManager.instance[itemcode] != null)
		{
			quality = BackpackManager.instance[itemcode].quality - 1;
		}
		else
		{
			quality = playerfield.partsEft[(int)part] - 1;
		}
		
		ItemInformationManager.ItemInformation info = ItemInformationManager.instance[itemcode];
		if(info != null)
		{
			int itemcode2 = info[quality];
			playerfield.parts[(int)part] = itemcode2;
		}
	}
	/// <summary>
	/// Each frame while a VIP leg effect is named, places it at the "Bip01 Footsteps" bone's x and
	/// z, 0.1 above the model root. In the talent state its scale is forced to one.
	/// </summary>
	private void Update()
	{
		if(!string.IsNullOrEmpty(vipleg)&& player != null)
		{
			foreach(Transform transform in player.GetComponentsInChildren<Transform>())
			{
				if(transform.name == "Bip01 Footsteps" && VipLetEffect != null)
				{
					VipLetEffect.transform.position = new Vector3(transform.position.x, player.transform.position.y + 0.1f, transform.position.z);
					if(ModelLocator.getInstance.CurState == State.StateTalent)
					{
						VipLetEffect.transform.localScale = Vector3.one;
					}
				}
			}
		}
	}
}
/// <summary>
/// Part data passed to Create: parts holds 20 item codes indexed by PlayerPart or fixed slots (4,
/// 16, 17, 19), and partsEft gives each slot's fallback quality.
/// </summary>
public class PlayerField
{
	public int gender = 0;
	public int Gender
	{
		set { gender = value; }
		get { return gender; }
	}
	public string name;
	public string PlayerName
	{
		set { name = value;	}
		get { return name;	}
	}
	public int[] parts = new int[20];
	public int[] partsEft = new int[20];
}
