/*
 * Switches between the cabinet mall panel and the tool panel, and keeps UserMgr.isCabinet in step
 * with the choice.
 */
using UnityEngine;

public class PanelCabinetTool : MonoBehaviour {

    public GameObject PanelCabinet;
    public GameObject PanelCabinetMall;
    public GameObject PanelTool;

    void CabinetShow(bool isCabinetEnble)
    {
        PanelCabinetMall.SetActive(isCabinetEnble);
        PanelTool.SetActive(!isCabinetEnble);
        // CabinetDlg is restarted only when switching into the cabinet. This is judged from the
        // flag before it is updated.
        if (isCabinetEnble && !UserMgr.getInstance.isCabinet)
        {
            PanelCabinet.GetComponent<CabinetDlg>().OnStart(false);
        }
        UserMgr.getInstance.isCabinet = isCabinetEnble;
    }

    void OpenCabinet(GameObject go)
    {
        CabinetShow(true);
        UICheckbox checkBox = go.GetComponent<UICheckbox>();
        // Then forwards true to the checkbox's own handler, as if it had been checked.
        checkBox.eventReceiver.SendMessage(checkBox.functionName, true);
    }

    void OpenTool()
    {
        CabinetShow(false);
    }

    void CloseCabinetDlg()
    {
        PanelCabinet.GetComponent<CabinetDlg>().CloseCabinetDlg();
    }
}
