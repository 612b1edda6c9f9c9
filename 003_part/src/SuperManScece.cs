/*
 * Black overlay for the super scene. Start and ShowScene(false) set it to opaque black, while
 * ShowScene(true) moves it to the camera's left-edge x and starts a fade toward transparent.
 */
using UnityEngine;
using System.Collections;

public class SuperManScece : MonoBehaviour
{
    public GameObject Img1;
    private GameObject Cameraobj;

    void OnDestroy()
    {
        // renderer.material returns an instanced copy, so that copy is destroyed along with the
        // object.
        DestroyImmediate(Img1.renderer.material);
    }

    // Use this for initialization
    void Start()
    {
        Cameraobj = GameObject.Find("BattleMainCamera");
        Img1.renderer.material.color = new Color(0, 0, 0, 1f);
    }


    public void ShowScene(bool show)
    {
        if (show == false)
        {
            Img1.renderer.material.color = new Color(0, 0, 0, 1f);
        }
        else
        {
            gameObject.transform.localPosition = new Vector3(Cameraobj.camera.ScreenToWorldPoint(new Vector3(0, 0, 0)).x, 0, 0);
            StartCoroutine(FadeInTexture());
        }
    }

    private IEnumerator FadeInTexture()
    {
        // Each frame, alpha moves a deltaTime fraction of the way to 0 (about 1.6 percent at 60
        // fps), so the fade slows as it goes; the loop runs until alpha is exactly 0.
        while (Img1.renderer.material.color.a != 0)
        {
            Img1.renderer.material.color = Color.Lerp(Img1.renderer.material.color, new Color(0, 0, 0, 0f),
                Time.deltaTime);
            yield return null;
        }
    }
}
