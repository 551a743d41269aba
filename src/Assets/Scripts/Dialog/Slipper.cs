/*
 * Slides this transform by Distance units over several frames each time it is triggered,
 * alternating direction on each run. Status picks the direction, and it flips after every finished
 * slide.
 */
using UnityEngine;
using UnityEngine.UI;

public class Slipper : MonoBehaviour
{
    public Button btnTrigger;
    public float Speed = 5f;
    public float Distance = 100f;
    public SliderType Direction;
    /// <summary>
    /// False means the next slide moves in the Direction's named direction; true means it moves
    /// back.
    /// </summary>
    public bool Status;

    private float CurDistance;
    private bool Running;
    private float delta;
    public System.Action<Transform, bool> OnSlideEnd;

    // Use this for initialization
    void Start()
    {
        if (btnTrigger != null)
        {
            btnTrigger.onClick.AddListener(OnTrigger);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (Running == false)
        {
            return;
        }

        // The step is Speed × frame time × 100 and is clamped to the distance left, so the total
        // travel equals Distance exactly. Example: Speed 5 at 0.02 s per frame moves 10 units a
        // frame, so Distance 100 takes 10 frames.
        delta = Speed * Time.deltaTime * 100f;
        delta = Mathf.Min(delta, Distance - CurDistance);
        CurDistance += delta;

        transform.localPosition += CalcPositionDelta(delta);

        if (CurDistance >= Distance)
        {
            OnRunningEnd();
        }
    }

    private void OnTrigger()
    {
        // Triggers during a running slide are ignored, so a slide can't be restarted halfway.
        if (Running)
            return;

        DoSlide();
    }

    public void StartSlide()
    {
        if (Running)
            return;

        DoSlide();
    }

    private void OnRunningEnd()
    {
        Running = false;
        if (OnSlideEnd != null)
        {
            // The callback receives the Status the slide ran with, before it is flipped for the
            // next run.
            OnSlideEnd(transform, Status);
        }
        Status = !Status;
    }

    private void DoSlide()
    {
        CurDistance = 0;
        Running = true;
    }

    private Vector3 CalcPositionDelta(float n)
    {
        switch (Direction)
        {
            // UpToDown moves down (−y) while Status is false and up while true; the other three
            // cases mirror this on their own axis.
            case SliderType.UpToDown: return Status ? new Vector3(0, n, 0) : new Vector3(0, -n, 0);
            case SliderType.DownToUp: return Status ? new Vector3(0, -n, 0) : new Vector3(0, n, 0);
            case SliderType.LeftToRight: return Status ? new Vector3(-n, 0, 0) : new Vector3(n, 0, 0);
            case SliderType.RightToLeft: return Status ? new Vector3(n, 0, 0) : new Vector3(-n, 0, 0);
            default: return Vector3.zero;
        }
    }
}
