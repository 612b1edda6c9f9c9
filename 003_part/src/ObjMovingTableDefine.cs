/*
 * Two plain value structs. ObjMovingStyle bundles the tween settings for moving an object
 * (duration, UITweener method and style, steeper-curve flag, group id), and ObjNotisfyRecord
 * bundles a Functor with destroy-on-arrival settings and a prefab path.
 */
using UnityEngine;

//æ§å¶ç©ä½ç§»å¨çé£æ ¼
//ä¸»è¦ä¸ºæ§å¶ç¨ç·äºè¿æ¸¡å½æ°çåç±»
public struct ObjMovingStyle
{
    //ç¨ç·äºè·å¤é¿æ¶é´ç»æ
    public float tweenDuration;
    //ç¨ç·äºæ§å¶æ¹æ³
    public UITweener.Method tweenMethod;
    //ç¨ç·äºç¨ç·å½¢å¼
    public UITweener.Style tweenStyle;
    //ç¨ç·äºæ§å¶åæ°æ¹æ³
    public bool tweenSteeperCurve;
    //ç¨ç·äºææç¥éè·¯å¾â
    public int tweenGroup;

    /// <summary>
    /// Arguments map one to one onto the fields in order. Nothing is validated, so a zero or
    /// negative duration is stored as given.
    /// </summary>
    public ObjMovingStyle(float duration,UITweener.Method method,UITweener.Style style,bool steeperCurve,int groupID)
    {
        tweenDuration = duration;
        tweenMethod = method;
        tweenStyle = style;
        tweenSteeperCurve = steeperCurve;
        tweenGroup = groupID;
    }
}

//ç§»å¨è¿ç¨ä¸­ç¹å¾çéè¦ä¿¡æ¯ç¨äºååä¼ éå½æ°
public struct ObjNotisfyRecord
{
    public Functor notisfyFunctor;

    //ä»¥ä¸åªå¨æä¾ç¹æenable(éæ¯é¶æ®µ)
    //ç§»å¨å®æåé¦éæ¯éææç²å­
    public bool destroyWhenArrived;
    //æ¯å¦éè¦å»¶æ¶éæ¯ç²å­
    public float destroyTimeOffset;
    public string prefabPath;

    public ObjNotisfyRecord(Functor notFunctor, bool isToDestroy, float destroyTimeGap, string path)
    {
        notisfyFunctor = notFunctor;
        destroyWhenArrived = isToDestroy;
        destroyTimeOffset = destroyTimeGap;
        prefabPath = path;
    }
}
