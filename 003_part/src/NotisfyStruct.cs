/*
 * Bundles a checker, a callback, a callback type and an action state type into one value, so they
 * can be stored and passed together.
 */
using UnityEngine;

internal struct NotisfyStruct
{
    public CheckerFunctor checkerFunction;
    public NotisfyCallback callbackFunction;
    public CallBackType callBackType;
    public ActionStateType stateType;

    public NotisfyStruct(CheckerFunctor checker, NotisfyCallback callback, CallBackType CBType, ActionStateType statType)
    {
        checkerFunction = checker;
        callbackFunction = callback;
        callBackType = CBType;
        stateType = statType;
    }
}
