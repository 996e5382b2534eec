/*
 * Shows a sequence of guide pictures over a transparent popup mask and hides them again on a key
 * or mouse press. OnEnable starts the mask and picture coroutines and moves PanelBase to z -50.
 * Closing lowers the mask count, restores its grey tint, moves PanelBase back to z -100 and fades
 * the pictures out.
 */
using UnityEngine;
using System.Collections;

public class PanelGuide : MonoBehaviour {

    public GameObject[] GuidePicture;
    public GameObject[] GuideBtn;
    public Vector3[] GuidePos;
    private bool CanClosePop = false;
    public GameObject PanelBase;

	// Use this for initialization
	void Start () {
	
	}
    
    void OnEnable()
    {
        StartCoroutine(ShowMaskPanel());
        StartCoroutine(ShowPicture());
        if (PanelBase != null)
        {
            PanelBase.transform.localPosition = new Vector3(0, 0, -50);
        }
    }

	// Update is called once per frame
	void Update () {

        // Once every picture is up, any press closes the guide through UnShowGuide after 0.01 s.
        if (CanClosePop && Input.anyKeyDown)
        {
            CanClosePop = false;
            StartCoroutine(UnShowGuide());
        }

        // Outside the game and shop states, any press closes the guide at once, even before the
        // pictures finish.
        if (Input.anyKeyDown && ModelLocator.getInstance.CurState != State.StateGame && ModelLocator.getInstance.CurState != State.StateShop)
        {
            PopupMask.colorTint = new Color(100.0f / 255, 100.0f / 255, 100.0f / 255, 100.0f / 255);
            PopupMask.popupCount--;
            if (PanelBase != null)
            {
                PanelBase.transform.localPosition = new Vector3(0, 0, -100);
            }
            this.gameObject.SetActive(false);
            for (int i = 0; i < GuidePicture.Length; i++)
            {
                GuidePicture[i].GetComponent<TweenAlpha>().Play(false);
            }
            CanClosePop = false;
        }
	}

  
    IEnumerator ShowMaskPanel()
    {
      
        // Yielding a plain value waits one frame. After that, the mask count is raised and the
        // tint is made fully transparent.
        yield return 10;
        PopupMask.popupCount++;
        PopupMask.colorTint = new Color(1, 1, 1, 0);
    }

    IEnumerator ShowPicture()
    {
        yield return 10;
        
        // Inactive pictures are switched on, and pictures that are already active replay their
        // fade-in, each 0.01 s apart. Closing is allowed only after the loop ends.
        for (int i = 0; i < GuidePicture.Length; i++)
        {
            if (!GuidePicture[i].activeSelf)
            {
                GuidePicture[i].SetActive(true);
            }
            else
            {
                GuidePicture[i].GetComponent<TweenAlpha>().Play(true);
            }
            yield return new WaitForSeconds(0.01f);
        }
        CanClosePop = true;
    }

    IEnumerator UnShowGuide()
    {
        yield return new WaitForSeconds(0.01f);
        PopupMask.colorTint = new Color(100.0f / 255, 100.0f / 255, 100.0f / 255, 100.0f / 255);
        PopupMask.popupCount--;
        if (PanelBase != null)
        {
            PanelBase.transform.localPosition = new Vector3(0, 0, -100);
        }
        this.gameObject.SetActive(false);
        for (int i = 0; i < GuidePicture.Length; i++)
        {
            GuidePicture[i].GetComponent<TweenAlpha>().Play(false);
        }
    }
}
