/*
 * Holds one bracketed span of a string, with its start and end indexes, and splits its inner text
 * on ':' into tokens; StringUtility uses it to find placeholders of three tokens.
 */
using System;
using MiniJSON;
using System.Security;

using System.Collections.Generic;
using UnityEngine;

public class StringToken 
{
	// 紀錄字串開始位置
	public int iStart = 0;	
	// 紀錄字串結束位置
	public int iEnd = 0;	
	// Token字串
	public string strSource = string.Empty;
	
	// 建構子
	// 取出括號範圍內的字串
	public StringToken( string strInput,int Start,int End )
	{
		iStart = Start;
		iEnd 		= End;
		
		// 該字串經過前後加工
		// 去除前後的[]，取出[]:[]:[]
		strSource = strInput.Substring( Start,End-Start+1);
		// The substring keeps both brackets, and Strip then trims every leading and trailing '['
		// and ']', so "[Item:Name:3]" becomes "Item:Name:3".
		strSource = Singleton<StringUtility>.instance().Strip(strSource,"[]");
	}
	
	// 取得token
	public List<string> GetToken()
	{
		List<string> strResult = new List<string>();
		
		int start = 0;
		// 依":"切割token
		for ( int i = 0;i < strSource.Length ;i++ )
		{
			// 忽略非":"
			if ( strSource[i] != ':' )	continue;
			
			// Each ':' closes the token before it: "a:b:c" yields "a" and "b" here and "c" from
			// the tail, and text with no ':' yields one token, the whole string.
			string token = strSource.Substring( start,i-start );
			strResult.Add( token );			
			start = i + 1;
		}
		
		// 取出最後一個token
		string token2 = strSource.Substring( strSource.LastIndexOf(':')+1 );
		strResult.Add( token2 );
		return strResult;
	}

	public string GetInfo()
	{
		string strInfo = string.Empty;
		strInfo += "====\n";
		strInfo += "iStart:"+ iStart.ToString() +"\n";
		strInfo += "iEnd:"+ iEnd.ToString() +"\n";
		strInfo += "strSource:"+ strSource.ToString() +"\n";
		strInfo += MiniJSON.Json.Serialize(GetToken()) +"\n";
		strInfo += "====";
		
		return strInfo;
	}
}
