/*
 * Quality filter toggles for a cabinet or tools listing. Each OnActivateQualityN, given true,
 * stores N in ModelLocator's cabineQuality and sends "SelectType" to whichever of CabinetPanel or
 * ToolsPanel is active, trying the cabinet first. OnQualityClick lets a repeated click on the
 * current quality clear it: the checkbox is unchecked, quality goes to 0 and the active panel is
 * refreshed the same way. Update copies the user's StarFashion value into LabelStar every frame.
 */
using UnityEngine;

public class CabinetAndToolsCheck : MonoBehaviour
{
    class CabinetAndToolsData
    {
        /// <summary>
        /// Quality recorded on the previous click, compared by OnQualityClick to detect a repeat
        /// click.
        /// </summary>
        public byte pre_quality;
    }

    public GameObject[] CabinetAndToolsGameObject;

    public GameObject CabinetPanel;

    public GameObject ToolsPanel;

    public UILabel LabelStar;

    public GameObject CheckPanel;
    GameObject QualityBtnPre;

    CabinetAndToolsData data = new CabinetAndToolsData();

    void Update()
    {
        LabelStar.text = UserMgr.getInstance.StarFashion.ToString();
    }


    /// <summary>
    /// False is ignored, so unchecking alone never changes cabineQuality.
    /// </summary>
    public void OnActivateQuality1(bool isAct)
    {
        if (isAct)
        {
            ModelLocator.getInstance.cabineQuality = (byte)1;
            if (CabinetPanel.activeInHierarchy)
            {
                CabinetPanel.SendMessage("SelectType");
            }
            else if (ToolsPanel.activeInHierarchy)
            {
                ToolsPanel.SendMessage("SelectType");
            }
        }
    }
    public void OnActivateQuality2(bool isAct)
    {
        if (isAct)
        {
            ModelLocator.getInstance.cabineQuality = (byte)2;
            if (CabinetPanel.activeInHierarchy)
            {
                CabinetPanel.SendMessage("SelectType");
            }
            else if (ToolsPanel.activeInHierarchy)
            {
                ToolsPanel.SendMessage("SelectType");
            }
        }
    }

    public void OnActivateQuality3(bool isAct)
    {
        if (isAct)
        {
            ModelLocator.getInstance.cabineQuality = (byte)3;
            if (CabinetPanel.activeInHierarchy)
            {
                CabinetPanel.SendMessage("SelectType");
            }
            else if (ToolsPanel.activeInHierarchy)
            {
                ToolsPanel.SendMessage("SelectType");
            }
        }
    }

    public void OnActivateQuality4(bool isAct)
    {
        if (isAct)
        {
            ModelLocator.getInstance.cabineQuality = (byte)4;
            if (CabinetPanel.activeInHierarchy)
            {
                CabinetPanel.SendMessage("SelectType");
            }
            else if (ToolsPanel.activeInHierarchy)
            {
                ToolsPanel.SendMessage("SelectType");
            }
        }
    }
    public void OnActivateQuality5(bool isAct)
    {
        if (isAct)
        {
            ModelLocator.getInstance.cabineQuality = (byte)5;
            if (CabinetPanel.activeInHierarchy)
            {
                CabinetPanel.SendMessage("SelectType");
            }
            else if (ToolsPanel.activeInHierarchy)
            {
                ToolsPanel.SendMessage("SelectType");
            }
        }
    }
    public void OnActivateQuality6(bool isAct)
    {
        if (isAct)
        {
            ModelLocator.getInstance.cabineQuality = (byte)6;
            if (CabinetPanel.activeInHierarchy)
            {
                CabinetPanel.SendMessage("SelectType");
            }
            else if (ToolsPanel.activeInHierarchy)
            {
                ToolsPanel.SendMessage("SelectType");
            }
        }
    }

    /// <summary>
    /// Example: quality 3 is active and pre_quality is 0, so the first click stores 3; a further
    /// click while cabineQuality is still 3 finds a match, unchecks go and resets both values to 0.
    /// </summary>
    void OnQualityClick(GameObject go)
    {
        if (data.pre_quality == ModelLocator.getInstance.cabineQuality)
        {
            string qualityindex = go.name.Substring(go.name.Length - 1, 1);
            go.GetComponent<UICheckbox>().SetState(false);
            // Chained assignment: cabineQuality becomes 0 and pre_quality copies it, so the next
            // click starts with no recorded quality.
            data.pre_quality = ModelLocator.getInstance.cabineQuality = 0;

            // Same panel refresh as the activation handlers, now with quality 0.
            if (CabinetPanel.activeInHierarchy)
            {
                CabinetPanel.SendMessage("SelectType");
            }
            else if (ToolsPanel.activeInHierarchy)
            {
                ToolsPanel.SendMessage("SelectType");
            }
        }
        else
        {
            data.pre_quality = ModelLocator.getInstance.cabineQuality;
        }
    }
}
