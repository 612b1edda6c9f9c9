/*
 * On an OnClick message, looks up KeyWord in StringMap and opens the resulting string with
 * Application.OpenURL.
 */
using UnityEngine;

public class URLOpen : MonoBehaviour
{
//public params
    public string KeyWord = string.Empty;
//Start
    void Start()
    {
    }
//Update
    void Update()
    {
    }
//Function
    void OnClick()
    {
        string TargetURL = StringMap.instance().Get(KeyWord);
        Application.OpenURL(TargetURL);
    }
}
