/*
 * Holds one friend's profile, pet, energy and score data for friend lists and PK ranking. The
 * constructor fills fixed pet and level values, IconURL prefers a Facebook picture URL over a
 * stored one, and ToString gives a multi-line text dump.
 */
using UnityEngine;
using System.Collections.Generic;

#region xml Friend

public class FriendData
{
    public int PetID;
    public int PetLV;
    public List<PetAttr> PetElement;
    public int Friend_Rank;

    public int ID;
    public string FriendName = string.Empty; 
    public int PlayerLV;
    public bool FriendState;
    public bool IsSendEnergy;
    public System.Nullable<System.DateTime> FriendTime;

	public ulong ItemUID0;
    public ulong ItemUID1;

    public int StageScore;//關卡評分
    public int PKScore;//PK積分

    string _IconURL = string.Empty;
    public string IconURL
    {
        get
        {
            // A non-empty FacebookUID wins: the URL is built from Const.m_strFacebookFacePicURL
            // and the UID, even when a URL was also set.
            if ( FacebookUID != string.Empty )
            {
                return string.Format( Const.m_strFacebookFacePicURL, FacebookUID);
            }
            else if (_IconURL != string.Empty)
            {
                return _IconURL;
            }

            return string.Empty;
        }
        set
        {
            _IconURL = value;
        }
    }
    public string FacebookUID = string.Empty; 
    public ePKRank PKRank = ePKRank.NoJoin;

    public FriendData()
    {
		// Every new instance starts with these fixed values until the caller overwrites them.
		RandomInfo();
    }

    /// <summary>
    /// Covers only name, pet ID and level, ID, player level, state, energy flag and stage score,
    /// one per line.
    /// </summary>
    public override string ToString()//字串
	{
		string Result = string.Empty;
        Result += string.Format("FriendName:{0}\n" ,FriendName );   
        Result += string.Format("PetID:{0}\n",  PetID);
        Result += string.Format("PetLV:{0}\n",  PetLV);
        Result += string.Format("ID:{0}\n",  ID);
        Result += string.Format("PlayerLV:{0}\n",  PlayerLV);
        Result += string.Format("FriendState:{0}\n",  FriendState);
        Result += string.Format("IsSendEnergy:{0}\n",  IsSendEnergy);
        Result += string.Format("StageScore:{0}\n",  StageScore);
		return Result;
	}

	private void RandomInfo(){
		PetID = 1;
        PetLV = 30;
		PlayerLV = 30;

		// The argument is only the initial capacity; four elements are added below, in this order.
		PetElement = new List<PetAttr>( Const.Pet_Element_Number);
		PetElement.Add( PetAttr.Dust);
		PetElement.Add( PetAttr.Fire);
        PetElement.Add(PetAttr.Gold);
        PetElement.Add(PetAttr.Water);
	}
}
#endregion
