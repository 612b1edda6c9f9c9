/*
 * Wraps one parsed JSON table: listInfo[0] gives the row keys, listInfo[1] the column names, and
 * listInfo[2] an object mapping each row key to a column-to-value object. Get checks that both
 * names are listed before indexing the stored rows, and it returns the value's ToString text.
 */
using UnityEngine;

using System.Collections.Generic;


public class CStaticTableEx{
	
	
	private List<string> m_listKey;					// 這個Table的主鍵
	private List<string> m_listColumn;				// 這個Table的欄位
	private Dictionary<string, Dictionary<string, object> > m_dictData;		// 這個Table的資料內容
 	
	
	/**
	 * <summary> 建構子。</summary>
	 */ 
	public CStaticTableEx(List<object> listInfo){
		
		List<object> listObj;
		
		/*
		 * list_info的結構，key為0的是主鍵的資訊、key為1的是欄位的資訊、key為2的是資料內容。
		 * 主鍵與欄位的value都是list，list的內容都是value。
		 * 如：
		 * list_info[0] = { "StrID", "1", "7" } 
		 * list_info[1] = { "Name", "Attack", "Cost" } 
		 */
		
		// 抓Key到m_listKey
		m_listKey = new List<string>();
		listObj = listInfo[0] as List<object>;
		
		foreach(object o in listObj){
			m_listKey.Add(o.ToString());
		}
		
		
		// 抓Column到m_listColumn
		m_listColumn = new List<string>();
		listObj = listInfo[1] as List<object>;
		
		foreach(object o in listObj){
			m_listColumn.Add(o.ToString());
		}
		
		// 抓Data到m_DictionData
		m_dictData = new Dictionary<string, Dictionary<string, object> >();
		
		Dictionary<string, object> listData = listInfo[2] as Dictionary<string, object>;
		List<string> listKey = new List<string>(listData.Keys);
		
		foreach(string s in listKey){
			// A row whose value is not an object is stored as null.
			m_dictData[s] = (listData[s] as Dictionary<string, object>);
		}
	}
	
	
	/**
	 * <summary> 使用Key跟Column名字去找對應的值。如果strKey或strColumn不合法，則回傳空字串(string.Empty)。</summary>
	 */ 
	public string Get(string strKey, string strColumn){
		// Contains is a linear search on both lists; an unknown key or column returns string.Empty
		// instead of throwing.
		if(m_listKey.Contains(strKey) && m_listColumn.Contains(strColumn)){
			return m_dictData[strKey][strColumn].ToString();
		}
		return string.Empty;
	}
	
	public List<string> GetKeys()
	{
		// Returns the internal list itself, so changes by the caller alter the table.
		return m_listKey;
	}
	
	public List<string> GetColumns()
	{
		return m_listColumn;
	}
}
