/*
 * Reads the "Special_Item" table named through DiffMgr once, when the singleton is created, and
 * files each row key under "Eq", "Pet" or "Friend" by its Special_Item_UseRandom value. Each list
 * is then sorted by descending Special_Item_Order, and the same table answers per-item random-type
 * queries.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class RotateTicketMgr:Singleton<RotateTicketMgr>
{
	StaticTable Table;

	Dictionary<string,List<int>> SpecialTicketMap=new Dictionary<string, List<int>>();

    private RotateTicketMgr()
    {
		LoadTable();

    }


	void LoadTable ()
	{
		Table=new StaticTable(Singleton<DiffMgr>.instance().GetTxtFilename("Special_Item"));

		SpecialTicketMap.Add("Eq",new List<int>());

		SpecialTicketMap.Add("Pet",new List<int>());

		SpecialTicketMap.Add("Friend",new List<int>());

		int[] rowkeys=Table.GetRowKeys();

		foreach(int rowkey in rowkeys)
		{
			int Field=Table.ReadField_AsInt("Special_Item_UseRandom",rowkey);
			// Any value other than 0, 1 or 2 leaves the row in no list.
			switch(Field)
			{
			case 0:SpecialTicketMap["Pet"].Add(rowkey);
				break;

			case 1:SpecialTicketMap["Eq"].Add(rowkey);
				break;

			case 2:SpecialTicketMap["Friend"].Add(rowkey);
				break;
			}

		}

		
		SpecialTicketMap["Pet"].Sort(delegate(int X,int Y) {

			return Comparer<int>.Default.Compare(GetPriority(X),GetPriority(Y));
			
		});

		SpecialTicketMap["Eq"].Sort(delegate(int X,int Y) {
			
			return Comparer<int>.Default.Compare(GetPriority(X),GetPriority(Y));
			
		});

		SpecialTicketMap["Friend"].Sort(delegate(int X,int Y) {
			
			return Comparer<int>.Default.Compare(GetPriority(X),GetPriority(Y));
			
		});



	}




	public List<int> GetSpaecialTicketList (string TypeStr)
	{

		// Known keys return the stored list itself, so a caller's changes affect every later
		// caller; unknown keys get a new empty list.
		if(SpecialTicketMap.ContainsKey(TypeStr)==false)
		{
			return new List<int>();
		}

		return SpecialTicketMap[TypeStr];
	}



	/// <summary>
	/// Negated so the ascending sort puts the highest order first: orders 5 and 2 become -5 and -2,
	/// so the order-5 item leads.
	/// </summary>
	int  GetPriority (int ItemID)
	{
		return -Table.ReadField_AsInt("Special_Item_Order",ItemID);

	}


	public int GetItemRandomType (int ItemID)
	{
		return Table.ReadField_AsInt("Special_Item_RandomType",ItemID);
	}
}
