/*
 * Pans an orthographic camera with one-finger EasyTouch drags and keeps its view inside a
 * rectangle given by four map marker objects. Awake subscribes the drag handlers and OnDestroy
 * removes them. Start caches the edge-marker transforms and the map positions, then derives the
 * maximum size and the drag sensitivity, so a drag handled before Start would find those caches
 * empty. Each drag moves the camera against the finger, pushes it back inside the map and reports
 * its local position through onPositionChanged.
 */
using System;
using UnityEngine;
using HedgehogTeam.EasyTouch;
using DG.Tweening;

public class MoveCamera : MonoBehaviour
{
    public Action<Vector3> onPositionChanged; 
    public Camera moveCamera;
    public GameObject cameraLeftPoint;
    public GameObject cameraRightPoint;
    public GameObject cameraTopPoint;
    public GameObject cameraBottomPoint;

    public GameObject mapLeftPoint;
    public GameObject mapRightPoint;
    public GameObject mapTopPoint;
    public GameObject mapBottomPoint;

    float orgiCameraSize;
    public float scaleSlowValue = 0.5f;

    public float cameraMinSize;
    public float cameraMaxSize;

    public float dragScale;
    public float BounceTriggerOffset = 0.4f;
    public float BounceTime = 0.5f;

    public float leaveSensitivity;
    public float leaveTime;
    public AnimationCurve leaveCurve;

    private Transform cameraTrans;

    private Transform cameraLeftPointTrans;
    private Transform cameraRightPointTrans;
    private Transform cameraTopPointTrans;
    private Transform cameraBottomPointTrans;

    private Vector3 mapLeftPos;
    private Vector3 mapRightPos;
    private Vector3 mapTopPos;
    private Vector3 mapBottomPos;

    private float mouseSensitivity = 1f;

    private void Awake()
    {
        InitEasytouch();
    }

    void Start()
    {
        orgiCameraSize = moveCamera.orthographicSize;
        cameraTrans = moveCamera.transform;
        cameraLeftPointTrans = cameraLeftPoint.transform;
        cameraRightPointTrans = cameraRightPoint.transform;
        cameraTopPointTrans = cameraTopPoint.transform;
        cameraBottomPointTrans = cameraBottomPoint.transform;

        mapLeftPos = mapLeftPoint.transform.position;
        mapRightPos = mapRightPoint.transform.position;
        mapTopPos = mapTopPoint.transform.position;
        mapBottomPos = mapBottomPoint.transform.position;

        float tmpAspectRatio = (float)Screen.width / Screen.height;
        // Orthographic size is half the view height and view width is height times aspect, so this
        // is the size at which the view is exactly as wide as the map; e.g. a 40-unit map at 16:9
        // gives 40 / 1.78 * 0.5 ≈ 11.25. It overwrites any Inspector value.
        cameraMaxSize = (mapRightPos.x - mapLeftPos.x) / tmpAspectRatio * 0.5f;

        float camSizeTmp = Mathf.Clamp(moveCamera.orthographicSize, cameraMinSize, cameraMaxSize);
        // Computed once, so later size changes do not alter it; e.g. size 10 with cameraMinSize 5
        // gives 2, making each pixel of drag cover twice the distance.
        mouseSensitivity = camSizeTmp / cameraMinSize;
    }

    private void OnDestroy()
    {
        DestroyEasyTouch();
    }

    void InitEasytouch()
    {
        EasyTouch.On_DragStart += OnHandleDragStart;
        EasyTouch.On_Drag += OnHandleDrag;
        EasyTouch.On_DragEnd += OnHandleDragEnd;
    }

    void DestroyEasyTouch()
    {
        EasyTouch.On_DragStart -= OnHandleDragStart;
        EasyTouch.On_Drag -= OnHandleDrag;
        EasyTouch.On_DragEnd -= OnHandleDragEnd;
    }

    void OnHandleDragStart(Gesture gesture)
    {
       
    }

    void OnHandleDrag(Gesture gesture)
    {
        // With more than one finger down the gesture is not a pan, so the camera stays put.
        if(EasyTouch.GetTouchCount() > 1)
        {
            return;
        }

        MoveCameraDeltaPos(gesture.deltaPosition);
    }

    void OnHandleDragEnd(Gesture gesture)
    {
       
    }

    void MoveCameraDeltaPos(Vector2 delta)
    {
        delta = delta * mouseSensitivity;
        Vector3 tmpV = moveCamera.transform.position;
        // Subtracting makes the scene follow the finger; e.g. delta (10, 0), sensitivity 2 and
        // dragScale 0.01 move the camera 0.2 units left.
        tmpV.x -= delta.x * dragScale;
        tmpV.y -= delta.y * dragScale;
        CheckCameraPos(tmpV);
    }

    void CheckCameraPos(Vector3 pos, bool needBounceOffset = false)
    {
        // The unclamped position is applied first so that edge markers moving with the camera
        // already show the new edges when their world positions are checked.
        cameraTrans.position = pos;
        cameraTrans.position = AfterCheckCameraPositionLimit(pos, needBounceOffset);

        if(onPositionChanged != null)
        {
            onPositionChanged(cameraTrans.localPosition);
        }
    }

    void UpdateChildObject()
    {
        Bounds bounds = OrthographicBounds(moveCamera);
        // Offsets are half the view width and height, so markers parented to the camera sit on its
        // visible edges.
        cameraLeftPointTrans.localPosition = new Vector3(-bounds.size.x / 2, 0, 0);
        cameraRightPointTrans.localPosition = new Vector3(bounds.size.x / 2, 0, 0);
        cameraTopPointTrans.localPosition = new Vector3(0, bounds.size.y / 2, 0);
        cameraBottomPointTrans.localPosition = new Vector3(0, -bounds.size.y / 2, 0);
    }

    /// <summary>
    /// Shifts the position by each edge's overshoot; with needBounceOffset every limit moves
    /// BounceTriggerOffset inward. Shifts from opposite sides add up, so a view wider than the map
    /// moves by the difference of both overshoots.
    /// </summary>
    Vector3 AfterCheckCameraPositionLimit(Vector3 originV, bool needBounceOffset)
    {
        float triggerOffset = 0f;
        if(needBounceOffset)
        {
            triggerOffset = BounceTriggerOffset;
        }
        //左右边界检查
        if (cameraLeftPointTrans.position.x < mapLeftPos.x + triggerOffset)
        {
            // e.g. left edge at -21 and map left at -20 with no offset gives needDelta 1 and a
            // 1-unit shift right; with offset 0.4 the limit is -19.6 and the shift 1.4.
            float needDelta = Mathf.Abs((mapLeftPos.x + triggerOffset) - cameraLeftPointTrans.position.x);
            originV += (new Vector3(needDelta, 0, 0));
        }
        if (cameraRightPointTrans.position.x > mapRightPos.x - triggerOffset)
        {
            float needDelta = Mathf.Abs((mapRightPos.x - triggerOffset) - cameraRightPointTrans.position.x);
            originV += (new Vector3(-needDelta, 0, 0));
        }

        //上下边界检查
        if (cameraTopPointTrans.position.y > mapTopPos.y - triggerOffset)
        {
            float needDelta = Mathf.Abs((mapTopPos.y - triggerOffset) - cameraTopPointTrans.position.y);
            originV += new Vector3(0, -needDelta, 0);
        }
        if (cameraBottomPointTrans.position.y < mapBottomPos.y + triggerOffset)
        {
            float needDelta = Mathf.Abs((mapBottomPos.y + triggerOffset) - cameraBottomPointTrans.position.y);
            originV += new Vector3(0, needDelta, 0);
        }

        return originV;
    }

    // 计算摄像头的坐标位置
    Bounds OrthographicBounds(Camera camera)
    {
        // Height is twice the orthographic size and width is height times screen aspect, e.g. size
        // 5 at 16:9 gives about 17.78 by 10; depth is 0.
        float tmpAspectRatio = (float)Screen.width / Screen.height;
        float tmpCameraHeight = camera.orthographicSize * 2;
        return new Bounds(
            camera.transform.position,
            new Vector3(tmpCameraHeight * tmpAspectRatio, tmpCameraHeight, 0));
    }


}
