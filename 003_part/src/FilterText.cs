/*
 * Strips unwanted text from the UILabel on the same object. Awake builds one regex from every
 * non-word character plus each string in the Data/FilterData JSON array, and Update removes all
 * matches whenever the label changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Text.RegularExpressions;
using MiniJSON;

public class FilterText : MonoBehaviour {
    private UILabel filterUILabel = null;
    // 红字宝石传nGUI时专用
    private String tempUIstring = String.Empty;
    private String stringRegularExpression = @"[\W]";

    // Use this for initialization
    void Awake()
    {
        TextAsset filterData = Resources.Load("Data/FilterData") as TextAsset;
        string file = filterData.text;

        List<object> Lobj1 = Json.Deserialize(file) as List<object>;
        foreach (string s in Lobj1)
        {
            // Entries are joined as regex alternatives without escaping, so any regex symbols in
            // them act as syntax.
            stringRegularExpression = stringRegularExpression + "|" + s;
        }
        filterUILabel = GetComponent<UILabel>();
        

    }

	// Update is called once per frame
	void Update () {
        // Comparing with the last filtered text keeps the regex from running again every frame.
        if (filterUILabel.text.Equals(tempUIstring) == false)
        {
            tempUIstring = Regex.Replace(filterUILabel.text, stringRegularExpression, String.Empty);
            filterUILabel.text = tempUIstring;
        }
	}

    void OnDestroy()
    {
        filterUILabel = null;
        Resources.UnloadUnusedAssets();
    }
}
