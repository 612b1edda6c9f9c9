/*
 * Gathers string helpers behind one singleton. The main one is placeholder expansion:
 * GetStringToken finds bracketed spans whose inner text splits into exactly three ':' tokens.
 * DescTranslate then reads each span as table path, column name and row key through StaticTable
 * and puts the cell text in place of the placeholder. The rest are thin wrappers over
 * System.String, a list shuffle using one shared System.Random, and a call stack dump.
 */
using System;
using MiniJSON;
using System.Security;
using System.Diagnostics;

using System.Collections.Generic;
using UnityEngine;
using System.Security.Cryptography;

class StringUtility : Singleton<StringUtility>
{
	private System.Random g_Random;
	
	private StringUtility()
	{
		g_Random = new System.Random();
	}
	
	// 轉碼
	public string DescTranslate( string strInput )
	{
		// 取得字串中token集合
		List<StringToken> strListToken = GetStringToken(strInput);
		
		foreach (StringToken tempString in strListToken)
		{
			List<string> strTokenCollection = tempString.GetToken();
			
			// FileName:ColumnName:RuleKey
			if ( strTokenCollection.Count != 3 ) continue;
				
			StaticTable staticTable = new StaticTable(strTokenCollection[0]);
			
			// 取出靜態表中的值
			string strSource = staticTable.ReadField_AsString( strTokenCollection[1],System.Convert.ToInt32(strTokenCollection[2].ToString()) );

			// 轉碼
			strInput = strInput.Replace( "[" + tempString.strSource + "]",strSource );		
		}
		
		return strInput;
	}

	// 取得字串中token集合
	// 並找出組成字串的準確位置
	public List<StringToken> GetStringToken( string strInput )
	{
		List<StringToken> strResult = new List<StringToken>();
		
		// []begin的位置
		int Start = 0;
		// []End的位置
		int End = 0;
		// strInput迴圈
		for ( int i = 0;i < strInput.Length ;i++ )
		{
			// 找到每個字串block起始位置
			if ( strInput[i] == '[' )
			{
				// A later '[' replaces the earlier start, so with nested brackets the span runs
				// from the innermost '[' to the next ']'.
				Start = i;
			}
			// 找到每個字串block結束位置
			else if ( strInput[i] == ']' )
			{
				End = i;
				
				// 字串與字串所組成的位置
				StringToken strToken = new StringToken(strInput,Start,End);
				
				// 檢查該token是否符合字串需求（[]:[]:[]）
				if (strToken.GetToken().Count != 3)	continue;
				
				// 紀錄該token
				strResult.Add(strToken);	
			}
		}	
		
		return strResult;
	}

	public string Stream_Zip( string strInput_ )
	{
		return strInput_;
	}

	public string Stream_UnZip( string strInput_ )
	{
		return strInput_;
	}							
	
	public List<T> SuffleList<T>(List<T> listInput)
	{
		// Builds a new list and leaves the input unchanged.
		List<T> listResult = new List<T>();
		foreach (T t in listInput)
		{
			// Inserts each item at a random index among those already placed, including the end.
			listResult.Insert(g_Random.Next(listResult.Count + 1), t);
		}
		return listResult;
	}
	
	// 判斷字串是否相同
	public bool Compare( string str1, string str2, bool ignoreCase = false )
	{
		// string.Compare with ignoreCase uses the current culture, and only a result of 0 counts
		// as equal.
		int Aswer = string.Compare(str1, str2, ignoreCase);

		if ( Aswer == 0 )
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	public string GetCallStack()
	{
		StackTrace Answer = new StackTrace( true );
		return Answer.ToString();
	}


	public bool IsDigit( string source )
	{
		short Answer;
		// Int16.TryParse accepts only whole numbers from -32768 to 32767, so "-5" is true but
		// "40000" and "1.5" are false.
		bool Success = Int16.TryParse( source, out Answer );
		return Success;
	}



	public int Find( string source, string findstring )
	{
		return source.IndexOf( findstring );
	}

	public int rFind( string source, string findstring )
	{
		return source.LastIndexOf( findstring );
	}



	public string[] Split( string source, char[] seps )
	{
		return source.Split( seps );
	}

	public string[] Split( string source, string seps )
	{
		return Split( source, seps.ToCharArray() );
	}



	public string Strip( string source, char[] seps = null )
	{
		if ( seps == null )
		{
			// With no separators given, newline, tab and space are trimmed from both ends.
			char[] defaultsep = new char[]{ '\n', '\t', ' ' };
			return source.Trim( defaultsep );
		}
		else
		{
			return source.Trim( seps );
		}
	}

	public string Strip( string source, string seps )
	{
		return Strip( source, seps.ToCharArray() );
	}



	public string Replace( string source, string discard, string need )
	{
		return source.Replace( discard, need );
	}

	public string ToUpper( string source )
	{
		return source.ToUpper();
	}

	public string ToLower( string source )
	{
		return source.ToLower();
	}



	public string SubString( string source, int index, int counter = 0 )
	{
		if ( counter == 0 )
		{
			// if the count does not specify, then find from index to the end
			return source.Substring( index );
		}
		else if ( counter < 0 )
		{
			// A negative count is measured back from the end: "abcdef" with index 1 and count -2
			// gives 6 - 2 - 1 = 3, which is "bcd". A result below 0 becomes 0 and yields an empty
			// string.
			counter = source.Length + counter - index;
			if ( counter < 0 )
			{
				counter = 0;
			}
			return source.Substring( index, counter );
		}
		else
		{
			return source.Substring( index, counter );
		}
	}

	public string[] Partition( string source, string token )
	{
		int pos = source.IndexOf( token );
		string[] Answer = new string[2];
		Answer[0] = string.Empty;
		Answer[1] = string.Empty;

		// When the token is absent both parts are empty; "key=value" split on "=" gives "key" and
		// "value".
		if ( pos == -1 )
		{
			// if find nothing, return a empty
			return Answer;
		}
		else
		{
			Answer[0] = SubString( source, 0, pos );
			Answer[1] = SubString( source, pos + token.Length, 0);
			return Answer;
		}
	}
}
