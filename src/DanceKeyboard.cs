/*
 * Turns clicks on the dance keyboard's note and space keys into NoteClick and SpaceClick events,
 * identifying each key by its position in keys, and shows or hides the keyboard on SwitchKeyboard
 * requests.
 */
using UnityEngine;
using MyJSON;

public class DanceKeyboard : MonoBehaviour 
{
    [HideInInspector]
    public string[] extraFields;
    [HideInInspector]
    public GameObject[] extraItems;

    private KeyboardData _keyboardData = new KeyboardData();

    void Awake()
    {
        EventControl<DanceControl, int>.instance.AddEventHanlder(
            DanceEvent.SwitchKeyboard, SwitchKeyboard);
    }

	/// <summary>
	/// Expected order is up, left, down and OK at indices 0 to 3.
	/// </summary>
	public GameObject[] keys;

	#region OnNote
	void OnNoteClick(GameObject key)
	{
        OnKeyDown(key, DanceEvent.NoteClick);
	}
	void OnNoteClickUP()
	{
		OnNoteClick (keys [0]);
	}
	void OnNoteClickLEFT()
	{
		OnNoteClick (keys [1]);
	}
	void OnNoteClickDOWN()
	{
		OnNoteClick (keys [2]);
	}
	void OnNoteClickOK()
	{
		OnNoteClick (keys [3]);
	}
	#endregion
	void OnSpaceClick(GameObject key)
	{
        OnKeyDown(key, DanceEvent.SpaceClick);
	}

    private void OnKeyDown(GameObject key, DanceEvent danceEvent)
    {
        JsonData json = new JsonData();
        // Index of the key in keys, or -1 when it is not among them; the key object itself is sent
        // as a second argument.
        json["key_down"] = System.Array.IndexOf(keys, key);
        EventControl<DanceControl, int>.instance.TriggerEvent(
            danceEvent, json.ToJson(), key);
    }

    private class KeyboardData
    {

    }

    private void SwitchKeyboard(params object[] args)
    {
        // Unity's overloaded equality makes a destroyed component equal null, so a request
        // arriving after destruction returns early.
        if (this == null)
        {
            return;
        }
        string data = (string)args[0];
        JsonData json = JsonMapper.ToObject(data);
        bool show = json["show"].ToBoolean();
        bool setLayer = json.ContainsKey("layer") ? json["layer"].ToBoolean() : false;

        // With layer set, the whole hierarchy moves between the 2D and TransparentFX layers
        // instead of toggling each key's active state.
        if(setLayer)
        {
            ChangeLayerTo(show ? "2D" : "TransparentFX");
        }
        else
        {
            foreach (GameObject key in keys)
            {
                key.SetActive(show);
            }
        }
    }

    private void ChangeLayerTo(string layerName)
    {
        // Only the root's layer is checked before every child is relayered.
        if(gameObject.layer != LayerMask.NameToLayer(layerName))
        {
            foreach(Transform transform in GetComponentsInChildren<Transform>())
            {
                transform.gameObject.layer = LayerMask.NameToLayer(layerName);
            }
        }
    }
}
