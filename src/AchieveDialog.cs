/*
 * Runs the achievements dialog. On start it requests wardrobe and achievement data, and the
 * matching Ack handlers pass each reply on to BackpackManager or AchieveManager. The items array
 * holds a type panel and three pages, and picking a type shows the page that fits the type's mode.
 * A preset type skips the panel. Back steps from a page to the panel, and from the panel out of
 * the dialog.
 */
using UnityEngine;

[AddComponentMenu("Dailog/Achieve")]
[RequireComponent(typeof(PopupClose))]
public class AchieveDialog : EventBehaviour
{
    /// <summary>
    /// Index of each object in items, so items must be filled in this order and hold at least four
    /// entries.
    /// </summary>
    private enum ItemFlag
    {
        TypePanel,
        TaskType,
        CollectionType,
        CollectionDialog
    }

    public GameObject[] items;
    public string[] extraFields;
    public GameObject[] extraItems;

    public int gold
    {
        get { return UserMgr.getInstance.GCash; }
    }

    public int diamond
    {
        get { return UserMgr.getInstance.MCash; }
    }


    /// <summary>
    /// Fetched once and then cached in _achieveData; RequireComponent puts a PopupClose on the same
    /// object.
    /// </summary>
    private PopupClose _popupClose
    {
        get
        {
            if (_achieveData.popupClose == null)
            {
                _achieveData.popupClose = GetComponent<PopupClose>();
            }
            return _achieveData.popupClose;
        }
    }

    private GameObject _typePanel
    {
        get { return items[(int)ItemFlag.TypePanel]; }
    }
    private GameObject _taskType
    {
        get { return items[(int)ItemFlag.TaskType]; }
    }
    private GameObject _collectionType
    {
        get { return items[(int)ItemFlag.CollectionType]; }
    }
    private GameObject _collectionDialog
    {
        get { return items[(int)ItemFlag.CollectionDialog]; }
    }

    private bool _hideTypePanel //LateUpdate 判断依据
    {
        get { return _achieveData.hideTypePanel; }
        set { _achieveData.hideTypePanel = value; }
    }

    private AchieveData _achieveData = new AchieveData();
    private class AchieveData
    {
        public bool hideTypePanel;//是否展示不是成就类型的界面
        public PopupClose popupClose;
    }

    private void Start()
    {
        Singleton<BackpackManager>.instance.OnHoWardrobeReq();//背包（用于显示头像）
        Singleton<AchieveManager>.instance.OnAchievementGetInfoReq();//请求成就信息

        // Any value other than 0xff counts as a preset type. For a preset of 2, this flag is true,
        // the first LateUpdate hides the panel, and the info reply later opens the page for type
        // 2.
        _hideTypePanel = Singleton<AchieveManager>.instance.defalutTypeOpening != 0xff;
    }

    private void LateUpdate()
    {
        if (_hideTypePanel)//是否展示不是成就类型的界面
        {
            _typePanel.SetActive(false);

            // The flag is reset so the panel is hidden only once, and a later Back click can show
            // it again.
            _hideTypePanel = false;
        }
    }

    private void OnDestroy()
    {
        Singleton<AchieveManager>.instance.Clear();
    }

    private void OnAchieveTypeClick()
    {
        // With no achievements nothing changes, and the type panel stays visible.
        if (Singleton<AchieveManager>.instance.achievementCount != 0)//成就有内容
        {
            // The page is chosen only from the first achievement of the selected type.
            int achievementID =
                Singleton<AchieveManager>.instance[Singleton<AchieveManager>.instance.selectedType].achievementIDs[0];
            switch (Singleton<AchieveInformationManager>.instance[achievementID].mode)//根据模式激活对应的类型页面
            {
                case AchieveInformationManager.Mode.TaskType:
                    _taskType.SetActive(true);
                    break;
                case AchieveInformationManager.Mode.CollectionType:
                    _collectionType.SetActive(true);
                    break;
            }

            _typePanel.SetActive(false);
        }
    }
    private void OnAchievementClick()
    {
        _collectionDialog.SetActive(true);
    }
    private void OnCollectionDialogClose()
    {
        _collectionDialog.SetActive(false);
    }

    private void OnAchieveRewardClick()
    {
        Singleton<AchieveManager>.instance.OnAchievementGetRewardReq();
    }

    private void OnBackClick()
    {
        if (_taskType.activeInHierarchy)
        {
            _taskType.GetComponentInChildren<UIResourceGrid>().resourceCount = 0;
            _taskType.SetActive(false);
            _typePanel.SetActive(true);
        }
        else if (_collectionType.activeInHierarchy)
        {
            _collectionType.GetComponentInChildren<UIResourceGrid>().resourceCount = 0;
            _collectionType.SetActive(false);
            _typePanel.SetActive(true);
        }
        else if (ModelLocator.getInstance.CurState == State.StateAchievement)
        {
            Preload.PreloadScene(State.StateLobby);//无视管理器
        }
        else
        {
            _popupClose.Close();
        }
    }

    private void OnHoWardrobeAck(Message message)
    {
        Singleton<BackpackManager>.instance.OnHoWardrobeAck(message);
    }

    private void OnAchievementGetInfoAck(Message message)
    {
        Singleton<AchieveManager>.instance.OnAchievementGetInfoAck(message);
        // The preset type is applied only after the manager has stored the reply, so the page that
        // opens already has its data.
        if (Singleton<AchieveManager>.instance.defalutTypeOpening != 0xff) //根据成就界面开启方式选择界面
        {
            Singleton<AchieveManager>.instance.selectedType = Singleton<AchieveManager>.instance.defalutTypeOpening;

            OnAchieveTypeClick();
        }
    }

    private void OnAchievementGetRewardAck(Message message)
    {
        Singleton<AchieveManager>.instance.OnAchievementGetRewardAck(message);
    }
}
