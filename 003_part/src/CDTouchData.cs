/*
 * Tracks one finger's touch. It records the start position, the latest position and the phase from
 * Unity Touch samples, and sums each frame's movement. From these it sorts the finished swipe into
 * up, down, left or right. A caller resets it or initializes it from the first Touch, feeds later
 * samples through UpdateTouchData, and then calls one of the two Calc methods to set nowGesture.
 */
using UnityEngine;

// CDTouchData 这个类别，帮助追踪目前触碰状态
public class CDTouchData
{
    public int touchID;
    public IEnumGestureRes nowGesture;
    public TouchPhase phaseState;
    public Vector2 touchPosition;
    public Vector2 beginPosition;
    /// <summary>
    /// Running sum of Touch.deltaPosition since the last reset or init; CalcFinalGestureByOrient
    /// uses it instead of the end position minus the start position.
    /// </summary>
    private Vector2 orientation;

    public CDTouchData()
    {
        ResetData();
    }
    public CDTouchData(Touch touch)
    {
        InitTouchData(touch);
    }

    private IEnumGestureRes GetSlideGesture(Vector2 direction)
    {
        if (direction.magnitude == 0)
        {
            return IEnumGestureRes.None;
        }
        // Vector2.Angle is unsigned (0 to 180) and measured from straight up, so left and right
        // are told apart by the sign of x. Example: (3,4) gives about 36.9 degrees, so UpSide;
        // (5,-1) gives about 101 degrees with positive x, so RightSide; (0,-2) gives 180, so
        // DownSide.
        float angle = Vector2.Angle(new Vector2(0, 1), direction);
        if (angle <= 45.0f) return IEnumGestureRes.UpSide;
        else if (angle >= 135.0f) return IEnumGestureRes.DownSide;
        else
        {
            if (direction.x > 0) return IEnumGestureRes.RightSide;
            else if (direction.x < 0) return IEnumGestureRes.LeftSide;
        }

        Singleton<DebugLogger>.instance().WriteLog("InputMgr", LogPriority.WARNING, "ERROR: Direction calculation error!!Should never got here , input direction: " + direction.ToString());
        return IEnumGestureRes.None;
    }

    //ResetData:清空数据，param=>空，return=>空
    public void ResetData() {
        // touchID -1 is the empty marker that hasInit checks.
        UpdateInfo(-1, Vector2.zero, Vector2.zero, TouchPhase.Began, IEnumGestureRes.None, Vector2.zero);
    }

    //InitTouchData:初始化数据,param=>{Touch object},return=>空
    public void InitTouchData(Touch touch) {
        UpdateInfo(touch.fingerId, touch.position, touch.position, touch.phase, IEnumGestureRes.None, Vector2.zero);
    }

    private void UpdateInfo(int tcID, Vector2 beginPos, Vector2 touchPos, TouchPhase phase, IEnumGestureRes ges, Vector2 orient) {
        touchID = tcID;
        beginPosition = beginPos;
        touchPosition = touchPos;
        phaseState = phase;
        nowGesture = ges;
        orientation = orient;
    }

    //UpdateTouchData：更新數據,param=>{Touch object},return=>空
    public void UpdateTouchData(Touch touch) {
        touchID = touch.fingerId;
        phaseState = touch.phase;
        touchPosition = touch.position;
        // Any earlier gesture is cleared on each sample, so a Calc method must run after the last
        // update to give a result.
        nowGesture = IEnumGestureRes.None;
        orientation += touch.deltaPosition;
    }

    //hasInit:确认是否有正确初始化过数据,param=>空,return=>Boolean
    public bool hasInit() {
        return !(this.touchID == -1);
    }

    //CalcFinalGestureByFromTo: 使用初始点和目前点, 取得此手指的Gesture, param=>空,return=>{IEnumGestureRes}
    public void CalcFinalGestureByFromTo() {
        Vector2 vDirection = this.touchPosition - this.beginPosition;

        //然后角度运算
        this.nowGesture = GetSlideGesture(vDirection);
    }

    //CalcFinalGestureByOrient: 使用上次运算的对等运算向量, 取得此手指的Gesture, param=>空,return=>{IEnumGestureRes}
    public void CalcFinalGestureByOrient() {
        this.nowGesture = GetSlideGesture(this.orientation);
    }

}
