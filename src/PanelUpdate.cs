/*
 * Hides its own panel object when CloseUpdate runs; Start does nothing.
 */
using UnityEngine;

public class PanelUpdate : MonoBehaviour {

    void Start() {

    }

    void CloseUpdate() {
        gameObject.SetActive(false);
    }
}
