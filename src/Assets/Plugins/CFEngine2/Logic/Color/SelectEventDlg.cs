/*
 * Presents three event options and reports the chosen one to a callback supplied by the caller.
 * Either SetData overload stores the three event ids and the callback and fills the three
 * EventInfoTemplate views. The WorldEventInfo overload also shows the icon for the selector's
 * power type. Clicking an option passes that option's id to the callback, clears the callback and
 * hides the dialog; the close button only hides it.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectEventDlg : MonoBehaviour {
    public Image imgPower1;
    public Image imgPower2;
    public Image imgPower3;

    public Button btnClose;

    GameObject eventOb1;
    GameObject eventOb2;
    GameObject eventOb3;

    EventInfoTemplate eventInfo1;
    EventInfoTemplate eventInfo2;
    EventInfoTemplate eventInfo3;

    int event1;
    int event2;
    int event3;

    System.Action<int> onSelect;

    void Awake() {
        UICtrlPair ctrlPair = GetComponent<UICtrlPair>();
        eventOb1 = ctrlPair.GetCtrl("Event1");
        eventOb2 = ctrlPair.GetCtrl("Event2");
        eventOb3 = ctrlPair.GetCtrl("Event3");
        eventInfo1 = ctrlPair.GetCtrlComponent<EventInfoTemplate>("Event1");
        eventInfo2 = ctrlPair.GetCtrlComponent<EventInfoTemplate>("Event2");
        eventInfo3 = ctrlPair.GetCtrlComponent<EventInfoTemplate>("Event3");
        eventOb1.GetComponent<Button>().onClick.AddListener(OnEvent1Click);
        eventOb2.GetComponent<Button>().onClick.AddListener(OnEvent2Click);
        eventOb3.GetComponent<Button>().onClick.AddListener(OnEvent3Click);
        btnClose.onClick.AddListener(OnBtnCloseClick);
    }

    /// <summary>
    /// This overload leaves the power icons as the last call set them.
    /// </summary>
    public void SetData(int event1, int event2, int event3, System.Action<int> onSelect) {
        this.event1 = event1;
        this.event2 = event2;
        this.event3 = event3;
        this.onSelect = onSelect;
        eventInfo1.SetData(event1);
        eventInfo2.SetData(event2);
        eventInfo3.SetData(event3);
    }

    public void SetData(WorldEventInfo EventInfo, System.Action<int> onSelect) {
        // A null info returns at once, keeping the previous ids and callback.
        if (EventInfo == null) {
            return;
        }
        event1 = EventInfo.Option_1;
        event2 = EventInfo.Option_2;
        event3 = EventInfo.Option_3;
        this.onSelect = onSelect;
        SetPowerIcon(EventInfo.Selector);
        eventInfo1.SetData(event1);
        eventInfo2.SetData(event2);
        eventInfo3.SetData(event3);
    }

    void OnEvent1Click() {
        if (onSelect != null) {
            onSelect(event1);
            // Clearing the callback makes it fire at most once per SetData.
            onSelect = null;
        }
        gameObject.SetActive(false);
    }

    void OnEvent2Click() {
        if (onSelect != null) {
            onSelect(event2);
            onSelect = null;
        }
        gameObject.SetActive(false);
    }

    void OnEvent3Click() {
        if (onSelect != null) {
            onSelect(event3);
            onSelect = null;
        }
        gameObject.SetActive(false);
    }

    void SetPowerIcon(int SelectorType) {
        ePowerType ept = (ePowerType)SelectorType;
        // At most one of the three icons is shown; a selector outside the three power types hides
        // all of them.
        imgPower1.gameObject.SetActive(ept == ePowerType.eptCrown);
        imgPower2.gameObject.SetActive(ept == ePowerType.eptMilitary);
        imgPower3.gameObject.SetActive(ept == ePowerType.eptStrategy);
    }

    void OnBtnCloseClick() {
        // Closing leaves onSelect set, so the stored callback can still fire if an option is
        // clicked after reopening without a new SetData.
        gameObject.SetActive(false);
    }

}
