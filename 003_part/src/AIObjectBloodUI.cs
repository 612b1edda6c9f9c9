/*
 * Shows a health bar above the object: UIInit builds it from the BloodUI prefab and caches Battle,
 * then changeHPUI sets its fill.
 */
using UnityEngine;



public class AIObjectBloodUI : MonoBehaviour
{

    UIFilledSprite BloodFilledUI;

    private Battle battleObj;

    public AIObjectBloodUI()
    {
       
    }

	void Start ()
    {

	}

	// Update is called once per frame
	void Update ()
    {
	
	}
    //对象加载时调用
    public void UIInit()
    {
        GameObject BloodUIGameObject = Instantiate(Resources.Load("BloodUI")) as GameObject;

        BloodFilledUI = BloodUIGameObject.GetComponentInChildren<UIFilledSprite>();

        // Height is the pivot y plus the collider height plus one, e.g. pivot 0 and height 2 give
        // 3.
        Vector3 NewPosition = new Vector3(this.gameObject.transform.position.x, this.gameObject.transform.position.y + this.gameObject.collider.bounds.size.y + 1.0f, this.gameObject.transform.position.z);
        BloodUIGameObject.transform.position = NewPosition;
        BloodUIGameObject.transform.parent = this.gameObject.transform; 

        battleObj = this.GetComponent<Battle>();
    }
    //当对象掉血时调用
    public void changeHPUI()
    {
        if (BloodFilledUI!=null )
        {
            float tmpCurHP = (float)battleObj.mBloodValue;
            float tmpMaxHP = (float)battleObj.mMaxBloodValue;
            // Fill is the ratio of current to maximum, e.g. 30 of 120 gives 0.25.
            BloodFilledUI.fillAmount = tmpCurHP / tmpMaxHP;
        }
    }
}
