/*
 * Drives a side-scrolling 3D camera along the x axis in FixedUpdate, following the right-most
 * avatar or a focus object when one is set, while holding the target height and depth. Registered
 * stop objects can pin the camera: once one enters the left 80% of the view, the pin is held until
 * that object is reported dead or the list is cleared. The left-most avatar widens the field of
 * view as it nears the left screen edge, and a background image tracks the camera's x. Static
 * wrappers reach one instance through a lazy lookup.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraControl : MonoBehaviour
{
    private static CameraControl _instance;
    public GameObject MainCamera;
    public GameObject MainCamera2D;
    public GameObject BackGroundImg;
    public Vector3 BG_Offset = new Vector3(20, 0, 0);
    private float BGImgY = 0f;
    private float BGImgZ = 0f;
    public float CameraScaleX = 3;
    public float FollowPlayerHeight = 1;//playerheight 
    GameObject FocusGameObj;
    GameObject LastFocusGameObj;
    /// <summary>
    /// The Old values are the camera's height and depth from Awake; the Now values are the current
    /// targets, which focus calls change and recoverFocusGameObj restores.
    /// </summary>
    float OldCameraPosY;
    float OldCameraPosZ;
    float NowCameraPosY;
    float NowCameraPosZ;
    /// <summary>
    /// Scales Time.deltaTime in the position lerp, so larger values close the gap faster.
    /// </summary>
    private float CameraFollowTime = 5;
    /// <summary>
    /// The 2D camera passed to setCamera2D; the screen-to-world conversions need it set first.
    /// </summary>
    public static Camera CameraObj;
    public static Camera Camera3DObj;
    /// <summary>
    /// The x at which forward camera movement is pinned; -1 means no pin is active.
    /// </summary>
    private float CanNotMoveX = -1;
    /// <summary>
    /// Only the first component is used as the field of view.
    /// </summary>
    private Vector2 FromFOV = new Vector2(45,0);
    private Vector2 ToFOV = new Vector2(45, 0);

    //avatars
    public GameObject FollowAvatar;
    private GameObject LastAvatar;

    Transform selfTransform;
    Transform FollowAvatarTransform;
    Transform FocusObjTransform;
    Transform LastAvatarTransform;

    private List<NoMoveObj> NoMoveObjList = new List<NoMoveObj>();
    /// <summary>
    /// Holds one stop object, the dialogue text id shown when it first stops the camera, and
    /// whether that has happened.
    /// </summary>
    private class NoMoveObj
    {
        private GameObject mObj = null;
        private bool mIsTouch = false;
        private int mTxtID = 0;

        public NoMoveObj(GameObject Obj, int TxtID)
        {
            mObj = Obj;
            mTxtID = TxtID;
        }
        public bool IsTouch
        {
            get { return mIsTouch; }
            set { mIsTouch = value; }
        }

        public GameObject Obj
        {
            get { return mObj; }
            set { mObj = value; }
        }

        public int TxtID
        {
            get { return mTxtID; }
            set { mTxtID = value; }
        }
    }

    /// <summary>
    /// Returns the cached instance, else the first CameraControl in the scene, else a fresh one on
    /// a new GameObject. A created one has no MainCamera, so its Awake returns early.
    /// </summary>
    static CameraControl instance
    {
        get
        {
            if (_instance == null)
            { // Search for existing instance. 
                _instance = (CameraControl)
                 FindObjectOfType(typeof(CameraControl));
                if (_instance != null)
                {
                    return _instance;
                } // Create new instance if one doesn't already exist. 
                GameObject ssmgr = new GameObject("__CameraControl Mgr__");
                _instance = ssmgr.AddComponent<CameraControl>();
            } // Return the instance. 
            return _instance;
        }

    }

	void Awake ()
	{
        if (MainCamera == null)
        {
            print("no Camera can process!!");
            return;
        }
        OldCameraPosY = MainCamera.transform.position.y;
        OldCameraPosZ = MainCamera.transform.position.z;
        NowCameraPosY = OldCameraPosY;
        NowCameraPosZ = OldCameraPosZ;
        if (BackGroundImg != null)
        {
            BGImgY = BackGroundImg.transform.position.y;
            BGImgZ = BackGroundImg.transform.position.z;
        }
        Camera3DObj = MainCamera.GetComponent<Camera>();
        return;
	}

    static public void setCamera2D(Camera Camera2DObj)
    { 
        CameraObj = Camera2DObj;
    }

    // Use this for initialization		   
	void Start ()
    {
        followFirstAvatar();
        selfTransform = MainCamera.transform;
	}
    static public void NotifyNoMoveObjDead(GameObject Obj)
    {
        instance._NotifyNoMoveObjDead(Obj);
    }
    /// <summary>
    /// Removes the first entry for Obj and clears the pin, so the next FixedUpdate rechecks the
    /// rest of the list. An object not in the list leaves the pin unchanged.
    /// </summary>
    private void _NotifyNoMoveObjDead(GameObject Obj)
    {
        for (int I = 0; I < NoMoveObjList.Count;I++)
        {
            if (NoMoveObjList[I].Obj == Obj)
            {
                NoMoveObjList.RemoveAt(I);
                CanNotMoveX = -1;
                break;
            }
        }
    }
    static public void RegisterNoMoveObj(GameObject Obj,int TxtID)
    {
        instance._RegisterNoMoveObj(Obj,TxtID);
    }

    private void _RegisterNoMoveObj(GameObject Obj,int TxtID)
    {
        NoMoveObj MyNoMoveObj = new NoMoveObj(Obj,TxtID);
        NoMoveObjList.Add(MyNoMoveObj);
    }

    static public Vector3 WorldToScreenPoint(Vector3 WorldPos)
    {
        return instance._WorldToScreenPoint(WorldPos);
    }

    private Vector3 _WorldToScreenPoint(Vector3 WorldPos)
    {
        return (Camera3DObj.WorldToScreenPoint(WorldPos));
    }

    static public void RegisterAllNoMoveObj()
    {
        instance._RegisterAllNoMoveObj();
    }

    /// <summary>
    /// Drops every stop object and releases the pin.
    /// </summary>
    private void _RegisterAllNoMoveObj()
    {
        NoMoveObjList.Clear();
        CanNotMoveX = -1;
    }

    static public Vector3 ScreenToWorldPointBy2DCamera(Vector3 ScreenPos)
    {
        return instance._ScreenToWorldPointBy2DCamera(ScreenPos);
    }

    private Vector3 _ScreenToWorldPointBy2DCamera(Vector3 ScreenPos)
    {
        return CameraObj.ScreenToWorldPoint(ScreenPos);
    }

    static public Vector3 ScreenToWorldPoint(Vector3 ScreenPos)
    {
        return ScreenToWorldPoint(CameraObj,ScreenPos);
    }

    static private Vector3 ScreenToWorldPoint(Camera Obj, Vector3 ScreenPos)
    {
        return Obj.ScreenToWorldPoint(ScreenPos);
    }
	
	/// <summary>
	/// Each physics step picks the tracked x, updates the pin, clamps to it, adjusts the FOV, then
	/// eases the camera and background.
	/// </summary>
	void FixedUpdate ()
    {
        if (MainCamera == null||FollowAvatar ==null)
        {
            return;
        }

        float FollowAvatarPosX = 0;

        if (FocusGameObj != null)
        {
            FollowAvatarPosX = FocusObjTransform.position.x;
        }
        else
        {
            FollowAvatarPosX = FollowAvatarTransform.position.x;
        }
        
        // A new pin is searched for only while none is active, and the first qualifying stop
        // object sets it.
        if (CanNotMoveX == -1)
        {
            //检查是否撞到需要对话的物体
            for (int I = 0; I < NoMoveObjList.Count;I++ )
            { 
            if (NoMoveObjList[I].Obj==null)
                {
                    NoMoveObjList.RemoveAt(I);
                    continue;
                }
            if (Camera3DObj.WorldToViewportPoint(NoMoveObjList[I].Obj.transform.position).x < .80f)
                {
                    //如果是第一次出现不可前进的地图画面
                    if (NoMoveObjList[I].IsTouch == false)
                    {
                        // Dialogue is requested only on the first stop and only for positive text
                        // ids.
                        if (NoMoveObjList[I].TxtID > 0)
                        {
                            DialogueManager.Instance.getDialogueFor(NoMoveObjList[I].TxtID);
                        }
                        NoMoveObjList[I].IsTouch = true;
                    }
                    // The pin is the followed avatar's x at the moment of contact, not the focus
                    // object's.
                    CanNotMoveX = FollowAvatarTransform.position.x;
                    break;
                }
            }
        }

        float CameraPosX = 0;
        // Past the pin the camera stays at pin plus offset: with pin 10 and offset 3, an avatar at
        // 12 gives 13, while an avatar at 8 gives 11.
        if (FollowAvatarPosX > CanNotMoveX && CanNotMoveX != -1)
        {
            CameraPosX = CanNotMoveX + CameraScaleX;
        }
        else
        {
            CameraPosX = FollowAvatarPosX + CameraScaleX;
        }

        if (LastAvatar != null)
        {
            float x = Camera3DObj.WorldToViewportPoint(LastAvatarTransform.position).x;
            if (x <= 0.1f)
            {
                // Between viewport x 0 and 0.1 the target FOV falls from 60 to 45, e.g. x 0.05
                // gives 52.5. Lerp clamps, so below 0 it gives 60, and above 0.1 the target keeps
                // its last value.
                ToFOV = Vector2.Lerp(new Vector2(60, 0), new Vector2(45, 0), x * 10);
            }
            FromFOV = Vector2.Lerp(FromFOV, ToFOV, Time.deltaTime);
            Camera3DObj.fieldOfView = FromFOV[0];
        }

        Vector3 ToVect = new Vector3(CameraPosX, NowCameraPosY, NowCameraPosZ);
        // Each step covers deltaTime times CameraFollowTime of the remaining gap, e.g. 0.02 × 5
        // moves the camera 10% closer.
        selfTransform.position = Vector3.Lerp(selfTransform.position,ToVect,Time.deltaTime*CameraFollowTime);

        if (BackGroundImg != null)
        {
            // The background follows the camera's x at its original height and depth.
            BackGroundImg.transform.position = new Vector3(MainCamera.transform.position.x,BGImgY,BGImgZ);
        }
    }

    static public GameObject getFollowAvatar()
    {
        return instance._getFollowAvatar();
    }

    private GameObject _getFollowAvatar()
    {
        return instance.FollowAvatar;
    }

    public static void followFirstAvatar()
    {
        instance._followFirstAvatar();
    }

    /// <summary>
    /// Picks the right-most avatar to follow and the left-most as LastAvatar for the FOV check. -1
    /// marks an extreme not yet seeded, so the first avatar seeds both, and with no avatars neither
    /// field changes.
    /// </summary>
    private void _followFirstAvatar()
    {
        GameObject[] Obj = EntityManager.GetAllAvatarObjects();
        float MaxX = -1;
        float MinX = -1;
        foreach (GameObject o in Obj)
        {
            if(MaxX == -1)
            {
                FollowAvatar = o;
                MaxX = o.transform.position.x;
            }
            if(MinX == -1)
            {
                LastAvatar = o;
                MinX = o.transform.position.x; 
            }
            if (o.transform.position.x > MaxX)
            {
                FollowAvatar = o;
                MaxX = o.transform.position.x;
            }
            if (o.transform.position.x < MinX)
            {
                LastAvatar = o;
                MinX = o.transform.position.x;
            }
        }
        if(LastAvatar != null)
        {
            LastAvatarTransform = LastAvatar.transform;
        }
        if(FollowAvatar != null)
        {
            FollowAvatarTransform = FollowAvatar.transform;
        }
    }

    public static void recoverFocusGameObj()
    {
        instance.__setFocusGameObj2();
    }

    /// <summary>
    /// Restores LastFocusGameObj as the focus, resets height and depth to the Awake values, and
    /// sets follow speed and x offset to 5.
    /// </summary>
    private void __setFocusGameObj2()
    {
        CameraFollowTime = 5;
        FocusGameObj = LastFocusGameObj;
        NowCameraPosY = OldCameraPosY;
        NowCameraPosZ = OldCameraPosZ;
        CameraScaleX = 5;
    }

    public static void setFocusGameObj(GameObject obj,float InCameraFollowTime = 5,bool isIn = false)
    {
        instance.__setFocusGameObj(obj,InCameraFollowTime,isIn);
    }

    /// <summary>
    /// The target height and depth are set from the collider's half-height, so larger objects are
    /// framed from further away.
    /// </summary>
    private void __setFocusGameObj(GameObject obj,float InCameraFollowTime,bool isIn)
    {
        CameraFollowTime = InCameraFollowTime;
        FocusGameObj = obj;
        FocusObjTransform = obj.transform;
        
        if(isIn)
        {
            // Close framing: half-height 1 with the object at y 0, z 0 gives target y 1, z -4.
            NowCameraPosY = FocusObjTransform.position.y + obj.collider.bounds.extents.y;
            NowCameraPosZ = FocusObjTransform.position.z - obj.collider.bounds.extents.y * 4f;
            CameraScaleX = obj.collider.bounds.extents.x - obj.collider.bounds.extents.x;
        }
        else
        {
            // Normal framing: the same half-height gives y 1.5, z -7, with the collider's
            // half-width as the x offset.
            NowCameraPosY = FocusObjTransform.position.y + obj.collider.bounds.extents.y * 1.5f;
            NowCameraPosZ = FocusObjTransform.position.z - obj.collider.bounds.extents.y * 7f;
            CameraScaleX = obj.collider.bounds.extents.x;
        }
    }

    
}
