using UnityEngine;
using System;
using UnityEngine.EventSystems;

//内部item，用于选择的
public class SelectItem : MonoBehaviour, IPointerClickHandler {
    public Action<Transform> OnClick;

    // Use this for initialization
    void Start() {

    }

    // Update is called once per frame
    void Update() {

    }

    /// <summary>
    /// Passes its own transform so that the handler can tell which item was clicked.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData) {
        if (OnClick != null) {
            OnClick(transform);
        }
    }
}
