/*
 * Holds a scene-wide instance, set in Awake, with a list of super pet combo objects and a label
 * list exposed through a property. OnDestroy empties and releases both lists, and a click does
 * nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class OnClickSuperBtn : MonoBehaviour {

    public static OnClickSuperBtn instance;
    private bool IsInitial = false;

    public List<GameObject> SuperPetComboList;
    private List<UILabel> mSuperPetComboLabelList = new List<UILabel>();
    private Dictionary<int, int> PetEntityIDtoLineIdxMap = new Dictionary<int, int>();

    public List<UILabel> SuperPetComboLabelList
    {
        get { return mSuperPetComboLabelList; }
        set { mSuperPetComboLabelList = value; }
    }

    void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    void Start()
    {
  
    }
    void OnDestroy()
    {
        SuperPetComboList.Clear();
        SuperPetComboList = null;
        mSuperPetComboLabelList.Clear();
        mSuperPetComboLabelList = null;
    }

    void OnClick()
    {
    }

}
