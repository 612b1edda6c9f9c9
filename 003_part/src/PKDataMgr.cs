/// <summary>
/// PKData holds one opponent's PK summary and fills it from server dictionaries, friend data or its
/// own JSON form. PKDataMgr keeps the player's score, PK points and battle counts, plus the
/// billboard, challenge and revenge lists of PKData. It pushes requests through LoginProtocolMgr
/// and answers them in its Event_Send_Server_Info handler. The billboard is cached in
/// ClientSaveFile with a day stamp, so a same-day restart can skip that request. PKTeamInfo fetches
/// and caches each opponent's pet team one account at a time and writes the leader pet back into
/// the challenge list. Once its queue is empty it raises Event_PKData_Ready or
/// Event_RevengeData_Ready, and PKDataMgr answers the revenge event with the NetPK_Start request.
/// </summary>
public class PKData {

	public int AccountID ;
	public string PlayerName = string.Empty ;
	public int PlayerLv ;
	public ePKRank PlayerRank = ePKRank.NoJoin ;
	public string PlayerIcon = string.Empty ;
	public int PlayerScore ;
	public int LeaderPetID ;
	public int LeaderPetLV ;

	public bool IsWin ;
	public bool RevengeSuccess ;

	public int RevengeSerialID = -1 ;
	public System.DateTime BattleTime = new System.DateTime() ;



	#region Constructor

	/// <summary>
	/// Leaves every field at its initializer (rank NoJoin, empty name and icon, RevengeSerialID -1,
	/// default BattleTime) for the SetPKDataBy methods to overwrite.
	/// </summary>
	public PKData() {
	}

	/// <summary>
	/// Copies the friend's values straight across, skipping the range check of SetPKRank and the
	/// ID-to-URL step of SetIconURL.
	/// </summary>
	public PKData( FriendData SrcFriendData ) {

		this.AccountID = SrcFriendData.ID ;
		this.PlayerName = SrcFriendData.FriendName ;
		this.PlayerLv = SrcFriendData.PlayerLV ;
		this.PlayerRank = SrcFriendData.PKRank ;
		this.PlayerIcon = SrcFriendData.IconURL ;
		this.PlayerScore = SrcFriendData.PKScore ;
		this.LeaderPetID = SrcFriendData.PetID ;
		this.LeaderPetLV = SrcFriendData.PetLV ;
		
		this.IsWin = false ;
		this.RevengeSuccess = false ;
	}

	/// <summary>
	/// Builds the JSON form that SaveBillBoardData stores and ConvertFromJsonData reads back; rank
	/// goes out as its int value and both flags as 0 or 1, while BattleTime and RevengeSerialID are
	/// not written.
	/// </summary>
	public override string ToString() {

		System.Collections.Generic.Dictionary<string,object> PK_Dict = new System.Collections.Generic.Dictionary<string, object>();
		PK_Dict["AccountID"] = this.AccountID ;
		PK_Dict["PlayerName"] = this.PlayerName ;
		PK_Dict["PlayerLv"] = this.PlayerLv ;
		PK_Dict["PlayerRank"] = (int)this.PlayerRank ;
		PK_Dict["PlayerIcon"] = this.PlayerIcon ;
		PK_Dict["PlayerScore"] = this.PlayerScore ;
		PK_Dict["LeaderPetID"] = this.LeaderPetID ;
		PK_Dict["LeaderPetLV"] = this.LeaderPetLV ;
		PK_Dict["IsWin"] = System.Convert.ToInt32(this.IsWin);
		PK_Dict["RevengeSuccess"] = System.Convert.ToInt32(this.RevengeSuccess);

		return Json.Serialize(PK_Dict) ;
	}

	/// <summary>
	/// Every key written by ToString must be present or the dictionary indexer throws; BattleTime
	/// and RevengeSerialID keep whatever they held.
	/// </summary>
	public void ConvertFromJsonData( string JsonStr ) {
		
		System.Collections.Generic.Dictionary<string,object> PK_Dict = Json.Deserialize(JsonStr) as System.Collections.Generic.Dictionary<string,object> ;

		this.AccountID = System.Convert.ToInt32(PK_Dict["AccountID"]);
		this.PlayerName = PK_Dict["PlayerName"].ToString() ;
		this.PlayerLv = System.Convert.ToInt32(PK_Dict["PlayerLv"]);
		this.PlayerRank   = (ePKRank)System.Convert.ToInt32(PK_Dict["PlayerRank"]);
		this.PlayerIcon = PK_Dict["PlayerIcon"].ToString() ;
		this.PlayerScore = System.Convert.ToInt32(PK_Dict["PlayerScore"]);
		this.LeaderPetID = System.Convert.ToInt32(PK_Dict["LeaderPetID"]);
		this.LeaderPetLV = System.Convert.ToInt32(PK_Dict["LeaderPetLV"]);
		this.IsWin = System.Convert.ToBoolean(PK_Dict["IsWin"]) ;
		this.RevengeSuccess = System.Convert.ToBoolean(PK_Dict["RevengeSuccess"]) ;
	}

	#endregion



	#region PK Data Setting From Server Data

	/// <summary>
	/// Rank and icon pass through SetPKRank and SetIconURL, so a rank of 0 becomes 99 and an
	/// all-digit icon becomes a URL.
	/// </summary>
	public void SetPKDataByChallengeData( System.Collections.Generic.Dictionary<string,object> ChallengeData ) {

		this.AccountID = System.Convert.ToInt32(ChallengeData["AccountID"]) ;
		this.PlayerName = ChallengeData["PlayerName"].ToString() ;
		this.PlayerLv = System.Convert.ToInt32(ChallengeData["PlayerLevel"]) ;
		
		this.SetPKRank( System.Convert.ToInt32(ChallengeData["PKRank"]) ) ;
		this.SetIconURL( ChallengeData["PlayerIcon"].ToString() ) ;
		this.PlayerScore = System.Convert.ToInt32(ChallengeData["PKScore"]) ;
		
		//此LeaderPetID & LeaderPetLV不實際使用，PKTeamInfo會去抓取真實出賽的寵物
		this.LeaderPetID = 0 ;
		this.LeaderPetLV = 0 ;

		this.IsWin = false ;
		this.RevengeSuccess = false ;
	}

	/// <summary>
	/// AccountID is not in a billboard record and keeps its prior value, which is 0 for the fresh
	/// PKData that SetBillBoardData creates.
	/// </summary>
	public void SetPKDataByBillBoardData( System.Collections.Generic.Dictionary<string,object> BillBoardData ) {

		this.PlayerName = BillBoardData["PlayerName"].ToString() ;
		this.PlayerLv = System.Convert.ToInt32(BillBoardData["PlayerLevel"]) ;
		this.SetIconURL( BillBoardData["PlayerURL"].ToString() ) ;
		this.LeaderPetID = System.Math.Max(1, System.Convert.ToInt32(BillBoardData["PetID"]) ) ;

		// PetLV is optional: a missing key leaves level 1, and a present one is floored at 1 like
		// PetID, so 0 or -3 becomes 1.
		this.LeaderPetLV = 1 ;
		if( BillBoardData.ContainsKey("PetLV") ) {

			this.LeaderPetLV = System.Math.Max(1, System.Convert.ToInt32(BillBoardData["PetLV"]) ) ;
		}

		this.PlayerScore = System.Convert.ToInt32(BillBoardData["Score"]) ;
		this.SetPKRank( System.Convert.ToInt32(BillBoardData["Level"]) ) ;
	}

	/// <summary>
	/// Writes defaults first and then overwrites each with the newer key when the record has it, so
	/// records holding only the older fields still give a complete entry.
	/// </summary>
	public void SetPKDataByRevengeData( System.Collections.Generic.Dictionary<string,object> RevengeData ) {
		
		//先給舊的MailOK版OpenAPI使用的預設值，讓它們運作正常
		this.AccountID = 0 ;
		this.PlayerName = RevengeData["PK_PlayerName"].ToString() ;
		this.PlayerLv = 1 ;
		this.PlayerRank = ePKRank.Nine ;
		this.PlayerIcon = string.Empty ;
		this.PlayerScore = 1000 ;
		this.LeaderPetID = 1 ;
		this.LeaderPetLV = 1 ;
		
		// IsWin is true exactly when the record's IsWin text is "0"; any other text gives false.
		this.IsWin = (RevengeData["IsWin"].ToString()=="0") ;
		this.RevengeSuccess = false ;
		this.BattleTime = System.Convert.ToDateTime(RevengeData["PKTime"]) ;
		
		this.RevengeSerialID = -1 ;
		// A revenge counts as done when this entry is not a win and ActionTime is non-empty.
		if( this.IsWin==false && RevengeData["ActionTime"].ToString()!=string.Empty ) {
			this.RevengeSuccess = true ;
		}

		//2014/11/16 Modify 下列新OpenAPI的欄位，須判斷不存在時，使用上述預設值
		if( RevengeData.ContainsKey("PlayerLevel") )
			this.PlayerLv = System.Convert.ToInt32(RevengeData["PlayerLevel"]) ;
		
		if( RevengeData.ContainsKey("PlayerRank") )
			this.SetPKRank( System.Convert.ToInt32(RevengeData["PlayerRank"]) ) ;
		
		if( RevengeData.ContainsKey("PlayerIcon") )
			this.SetIconURL( RevengeData["PlayerIcon"].ToString() ) ;
		
		if( RevengeData.ContainsKey("PlayerScore") )
			this.PlayerScore = System.Convert.ToInt32(RevengeData["PlayerScore"]) ;

		// Without PlayerAccountID the AccountID stays 0, and SetRevengeData drops such entries.
		if( RevengeData.ContainsKey("PlayerAccountID") )
			this.AccountID = System.Convert.ToInt32(RevengeData["PlayerAccountID"]) ;

		if( RevengeData.ContainsKey("SerialID") )
			this.RevengeSerialID = System.Convert.ToInt32(RevengeData["SerialID"]) ;
	}

	/// <summary>
	/// Ranks 1 through 9 are kept; anything else, such as 0 or 10, is stored as 99, the same rule
	/// PK_SetSelfPKData applies to LastRoundRank.
	/// </summary>
	public void SetPKRank( int SrcRank ) {

		if( SrcRank<1 || SrcRank>9 ) {

			SrcRank = 99 ;
		}

		this.PlayerRank  = (ePKRank)SrcRank ;
	}

	//NOTE:server給的iconURL有時是FB的ID，此時要轉成完整的URL
	public void SetIconURL( string SrcString ) {

		if( SrcString!=string.Empty ) {

			ulong NumID = 0L ;
			// ulong.TryParse accepts only a plain non-negative number in range, so "12345" is
			// formatted into the Const picture template while "-5" or a full address is kept
			// unchanged.
			if( ulong.TryParse(SrcString,out NumID)==true ) {

				this.PlayerIcon = string.Format( Const.m_strFacebookFacePicURL, NumID ) ;
			}
			else {

				this.PlayerIcon = SrcString ;
			}
		}
		else {

			this.PlayerIcon = string.Empty ;
		}
	}

	#endregion
}



//==============================================================


public class PKDataMgr : Singleton<PKDataMgr> {
	//===========================================
	//Membership Variable
	//===========================================
	public int MAX_PKPOINT = System.Convert.ToInt32(Config.instance().Get("AreanStarNum"));
	/// <summary>
	/// Seconds needed to regain one PK point, read from config when the singleton is built;
	/// GetPKPoint_LeftRecoverTime uses it both as threshold and as modulus.
	/// </summary>
	private int PKPOINT_CYCLE_SECOND = System.Convert.ToInt32( Config.instance().Get("PKPointRecoverTime") ) ;

	//Server Data ( Self Information )
	public int PKScore;
	public ePKRank LastRoundRank = ePKRank.NoJoin ;
	/// <summary>
	/// Backing store for PKPoint; write through the property so the clamp and PKPointFull stay in
	/// step.
	/// </summary>
	private int PKPoint_ ;
	/// <summary>
	/// True once PKPoint reaches MAX_PKPOINT; it stops recovery in GetPKPoint_LeftRecoverTime.
	/// </summary>
	public bool PKPointFull ;
	/// <summary>
	/// Start of the running recovery cycle; set from the server's LastRecoverTime and moved one
	/// cycle ahead each time a point is regained.
	/// </summary>
	public System.DateTime RecoverTimePoint = System.DateTime.Now ;

	//Server Data
	public string SelfIcon = string.Empty ;
	public float OrderPercentage = 100f;

	//Server Data
	private System.Collections.Generic.List<PKData> listGlobalBillBoard	= new System.Collections.Generic.List<PKData>() ;
	/// <summary>
	/// These lists are handed out by reference; SetBillBoardData and SetRevengeData clear theirs in
	/// place, while PK_SetChallengeData swaps in a new list and clears the old one.
	/// </summary>
	private System.Collections.Generic.List<PKData> listChallengeData   = new System.Collections.Generic.List<PKData>() ;
	private System.Collections.Generic.List<PKData> listRevengeData     = new System.Collections.Generic.List<PKData>() ;

	//Revenge Mail Stuff ( Sever Data )
	private string LastPKTime = string.Empty ;


	/// <summary>
	/// Counts GetDataFromServer calls; SetRevengeData sets the revenge-mail tip only once this is
	/// above 1.
	/// </summary>
	private int GetServerDataCount = 0 ;



	//200-Battle Count Data Design
	private System.Collections.Generic.Dictionary< eCoutCycle,
													 System.Collections.Generic.Dictionary<eBattleCountType,int>
												   > BattleCountMap = new System.Collections.Generic.Dictionary<eCoutCycle, System.Collections.Generic.Dictionary<eBattleCountType,int>>();

	//===========================================
	//Constructor
	//===========================================
	private PKDataMgr () {
		
		RegisterEvent() ;

		LastPKTime = string.Empty ;
		// LastPKTime starts from the value SendServerInfo saved earlier, or empty, and is what the
		// next SetRevengeData compares against.
		if( ClientSaveFile.instance().HasKey(Const.RevengeMail_LastPKTime)==true ) {
			
			LastPKTime = ClientSaveFile.instance().GetString(Const.RevengeMail_LastPKTime) ;
		}
	}



	#region Public

	/// <summary>
	/// Setter clamps into 0..MAX_PKPOINT and refreshes PKPointFull; with a maximum of 5, setting 7
	/// stores 5 and marks full, setting -2 stores 0.
	/// </summary>
	public int PKPoint {
		get {
			return this.PKPoint_ ;
		}
		set {
			this.PKPoint_ = System.Math.Min(value,MAX_PKPOINT) ;
			this.PKPoint_ = System.Math.Max(this.PKPoint_,0) ;
			this.PKPointFull = (this.PKPoint_>=MAX_PKPOINT) ;
		}
	}

	/// <summary>
	/// Requests the billboard only when ChkBillBoardClientData cannot supply it from cache, always
	/// requests self and challenge data, then rebuilds BattleCountMap with a zero for every cycle
	/// and count type.
	/// </summary>
	public void GetDataFromServer() {

		GetServerDataCount++;

		//取得全球玩家資訊
		if(!ChkBillBoardClientData()){
			Singleton<LoginProtocolMgr>.instance().PushProtocal(Const.NetPK_GetGlobalBillBoard);
		}

		//取得Server端儲存的個人PK結果
		Singleton<LoginProtocolMgr>.instance().PushProtocal(Const.NetPK_GetSelfPKData);

		//取得可挑戰對象
		Singleton<LoginProtocolMgr>.instance().PushProtocal(Const.NetPK_GetChallengeData);


		//200-Reset All UI Battle Count Data For Recalculate
		this.BattleCountMap.Clear() ;
		// Every cycle must exist before PK_SetSelfPKData runs, because SetBattleCountData reads
		// the outer dictionary by indexer, which throws KeyNotFoundException for a missing cycle.
		foreach( eCoutCycle Cycle in System.Enum.GetValues(typeof(eCoutCycle)) ) {

			this.BattleCountMap.Add( Cycle, new System.Collections.Generic.Dictionary<eBattleCountType, int>() ) ;

			foreach( eBattleCountType CountType in System.Enum.GetValues(typeof(eBattleCountType)) ) {
				
				this.BattleCountMap[Cycle].Add(CountType,0) ;
			}
		}
	}
	
	/// <summary>
	/// BattleCountMap is left empty here, so GetDataFromServer must run again before
	/// PK_SetSelfPKData can store counts.
	/// </summary>
	public void ClearPKData () {
		
		this.listGlobalBillBoard.Clear() ;
		this.listChallengeData.Clear() ;
		this.listRevengeData.Clear() ;

		this.BattleCountMap.Clear() ;

		this.PKScore = 0 ;
		this.LastRoundRank = ePKRank.NoJoin ;
		this.PKPoint = 0 ;
		this.RecoverTimePoint = System.DateTime.Now ;
	}

	/// <summary>
	/// Event_Send_Server_Info is shared with PKTeamInfo; Event_RevengeData_Ready comes from
	/// ChkRevengeDataReady or from PKTeamInfo once a revenge target's team has arrived.
	/// </summary>
	public void RegisterEvent () {

		//Events
		Singleton<EventSystemMgr>.instance().RegisterEvent( Const.Event_Send_Server_Info, SendServerInfo );
		
		//Send From PK Team
		Singleton<EventSystemMgr>.instance().RegisterEvent( Const.Event_RevengeData_Ready, ChkDataOK ) ;
	}

	#endregion


	#region Event Register Area

	private void ChkDataOK( string eventName, object[] args ) {

		Singleton<LoginProtocolMgr>.instance().PushProtocal(Const.NetPK_Start);
	}
	
	/// <summary>
	/// Handles only the protocol names this class pushes; others, such as the team-info request,
	/// fall through to the other handlers.
	/// </summary>
	private void SendServerInfo (string eventName, object[] args){

		string strProtocalName = (string)args[0];
		
		if( strProtocalName == Const.NetPK_GetChallengeData ){
			
			Singleton<PataponNetwork>.instance().Net_GetChallengeData();

			//第一包收完server挑戰資料後，寫入timeStamp與bulletinboard
			SaveBillBoardData();
			// Persists LastPKTime so the next session's constructor compares new revenge entries
			// against it.
			ClientSaveFile.instance().SetString(Const.RevengeMail_LastPKTime, LastPKTime);
		}
		else if( strProtocalName == Const.NetPK_GetSelfPKData ) {
			
			Singleton<PataponNetwork>.instance().Net_GetSelfPKData();
		}
		else if( strProtocalName == Const.NetPK_GetGlobalBillBoard ) {

			Singleton<PataponNetwork>.instance().Net_GetBillBoardData();
		}
		else if( strProtocalName == Const.NetPK_GetRevengeData ) {
			
			Singleton<LoginProtocolMgr>.instance().ReportProtocolFinish(Const.NetPK_GetRevengeData) ;
		}
		else if( strProtocalName == Const.NetPK_Start ) {

			// The opponent and revenge IDs are read from ProcessingInfo at send time, so they must
			// be set before NetPK_Start is pushed.
			Singleton<PataponNetwork>.instance().Net_PK_Start( ProcessingInfo.instance.PK_AccountID, ProcessingInfo.instance.PK_RevangeID ) ;
		}
		else if( strProtocalName == Const.NetPK_End ) {

			Singleton<LoginProtocolMgr>.instance().ReportProtocolFinish(Const.NetPK_End);
		}
	}

	#endregion


	#region Get / Set Battle Data & Member

	/// <summary>
	/// Returns the live list; after the next PK_SetChallengeData a previously returned reference is
	/// the old list, which that method clears.
	/// </summary>
	public System.Collections.Generic.List<PKData> GetChallengeList() {

		return this.listChallengeData ;

	}

	public System.Collections.Generic.List<PKData> GetGlobalBillBoard() {

		return this.listGlobalBillBoard ;
	}

	public System.Collections.Generic.List<PKData> GetRevengeList() {

		return this.listRevengeData ;
	}

	/// <summary>
	/// Reuses the existing PKData for each AccountID already present, so its leader pet survives;
	/// new accounts are built fresh and their teams requested from PKTeamInfo.
	/// </summary>
	public void PK_SetChallengeData( System.Collections.Generic.List<object> ServerData ) {

		System.Collections.Generic.List<PKData> OldChallegeList = this.listChallengeData ;
		this.listChallengeData = new System.Collections.Generic.List<PKData>() ;

		PKData SetData ;
		int AccountIndex = 0 ;
		bool WaitForTeamInfo = false ;
		foreach( object Element in ServerData ) {
			System.Collections.Generic.Dictionary<string,object> OneData = Element as System.Collections.Generic.Dictionary<string,object> ;
			if(OneData==null)
				continue ;

			// Bug 描述：
			//		在某一個畫面停留足夠久的時間，或是很快的時間中在好幾個畫面間切換，
			//		會導致 LeaderPetID, LeaderPetLV 重設回最初值。
			//		但是 PK Team UI 拿到的 PetData 是正確的。
			if( this.IndexOfChallengeData(OldChallegeList,System.Convert.ToInt32(OneData["AccountID"]),out AccountIndex)==true ) {

				// Only PlayerScore is refreshed for a known account; name, level, rank and icon
				// stay as first loaded.
				OldChallegeList[AccountIndex].PlayerScore = System.Convert.ToInt32( OneData["PKScore"] ) ;
				this.listChallengeData.Add(OldChallegeList[AccountIndex]);
			}
			else {

				SetData = new PKData() ;
				SetData.SetPKDataByChallengeData(OneData) ;
				// SelfIcon is updated only when the player's own entry is new to the list.
				if( SetData.AccountID==Singleton<PlayerInfo>.instance().AccountID ) {
					
					SelfIcon = SetData.PlayerIcon ;
				}
				
				this.listChallengeData.Add(SetData);
				// True means the account was queued for a team query, so the ready event must
				// wait; false means the leader pet was filled at once from own or cached data.
				bool ret = Singleton<PKTeamInfo>.instance().PushTeamInfoByAccountID( SetData.AccountID, AskTeamInfoSrc.Challenge ) ;
				WaitForTeamInfo = (WaitForTeamInfo || ret) ;
			}

		}

		
		// Reused entries already sit in the new list, so clearing the old one only drops accounts
		// the server no longer returns.
		OldChallegeList.Clear();

		//14-May-15 
		//Bug 1-指的是雖然呼叫了Send/GetAccountTeamInfo，但還沒把所有隊伍都收妥的時候，Revenge UI就先出現了，所以找不到小小隊長的資料，少了小小隊長
		//Protocol hopes that the procedure of getting player's petteam should be performed asynchronous, but not synchronous
		if( WaitForTeamInfo==false ) {
			// Otherwise PKTeamInfo.SetPetTeamInfoByAccountID raises this event once its queue
			// empties.
			Singleton<EventSystemMgr>.instance().OnEvent( Const.Event_PKData_Ready ) ;
		}
	}

	/// <summary>
	/// Linear search for the first match; FindIndex is -1 when no entry has the AccountID.
	/// </summary>
	private bool IndexOfChallengeData( System.Collections.Generic.List<PKData> SrcData, int AccountID, out int FindIndex ) {

		FindIndex = -1 ;
		for( int Idx=0; Idx<SrcData.Count; Idx++ ) {
			if( SrcData[Idx].AccountID==AccountID ) {
				FindIndex = Idx ;
				return true ;
			}
		}
		return false ;
	}

	public void SetBillBoardData( System.Collections.Generic.List<object> ServerData ) {
		
		//把舊的清掉
		listGlobalBillBoard.Clear() ;

		System.Collections.Generic.Dictionary<string,object> BillBoardData ;
		PKData SetData ;
		foreach( object Element in ServerData ) {
			BillBoardData = Element as System.Collections.Generic.Dictionary<string,object> ;
			if(BillBoardData==null)
				continue ;

			SetData = new PKData() ;
			SetData.SetPKDataByBillBoardData( BillBoardData ) ;

			this.listGlobalBillBoard.Add(SetData) ;
		}
	}

	private void SetRevengeData( System.Collections.Generic.List<object> ServerData ) {

		if( ServerData==null ) {
			return ;
		}

		//把舊的清掉
		this.listRevengeData.Clear() ;
		
		System.Collections.Generic.Dictionary<string,object> RevengeData ;
		string PKTime = string.Empty ;
		// Each kept entry overwrites PKTime, so after the loop it holds the PKTime text of the
		// last valid entry, or stays empty if none was kept.
		for( int Idx=0; Idx<ServerData.Count; Idx++ ) {

			RevengeData = ServerData[Idx] as System.Collections.Generic.Dictionary<string,object> ;
			if(RevengeData==null) {
				continue ;
			}

			PKData SetData = new PKData() ;
			SetData.SetPKDataByRevengeData(RevengeData) ;

			//Error Data
			if( SetData.AccountID<=0 ) {
				continue ;
			}

			this.listRevengeData.Add(SetData) ;
			PKTime = RevengeData["PKTime"].ToString() ;
		}

		//遊戲剛啟動時會收到兩次
		if( this.GetServerDataCount>1 ) {

			// The tip turns on when the last kept PKTime differs from the stored one: previous "A"
			// and now ending with "B" sets it, ending with "A" clears it.
			Singleton<NewTipMgr>.instance().SetNewTipFlag( NewTipType.RevengeMail, LastPKTime!=PKTime ) ;
		}
		// Stored on every reply, including early ones that leave the tip alone, so each comparison
		// is against the reply before it.
		LastPKTime = PKTime ;
	}

	public void PK_SetSelfPKData( System.Collections.Generic.Dictionary<string,object> dictResult ) {
		
		//Set PK Score
		this.PKScore = System.Convert.ToInt32( dictResult["PKScore"] ) ;
		int RankResult = System.Convert.ToInt32( dictResult["LastRoundRank"] );
		//圖面顯示：99
		if( RankResult<1 || RankResult>9 ) {
			RankResult = 99;
		}
		this.LastRoundRank = (ePKRank)RankResult ;

		int TotalCount = 0 ;

		//Life Battle Infomation 
		SetBattleCountData( eCoutCycle.Life, eBattleCountType.WinnerCount,        System.Convert.ToInt32(dictResult["WinnerCount"]) );
		SetBattleCountData( eCoutCycle.Life, eBattleCountType.LoseCount,          System.Convert.ToInt32(dictResult["LoseCount"]) );
		SetBattleCountData( eCoutCycle.Life, eBattleCountType.RevengeCount,       System.Convert.ToInt32(dictResult["RevengeCount"]) );
		SetBattleCountData( eCoutCycle.Life, eBattleCountType.RevengeSuccessCount, System.Convert.ToInt32(dictResult["RevengeSuccessCount"]) );
		SetBattleCountData( eCoutCycle.Life, eBattleCountType.ContinueWin,        System.Convert.ToInt32(dictResult["ContinueWin"]) );
		SetBattleCountData( eCoutCycle.Life, eBattleCountType.ContinueLose,       System.Convert.ToInt32(dictResult["ContinueLose"]) );
		// TotalCount is derived as wins plus losses, so 12 wins and 8 losses give 20.
		TotalCount = GetBattleCountData(eCoutCycle.Life, eBattleCountType.WinnerCount) + GetBattleCountData(eCoutCycle.Life, eBattleCountType.LoseCount);
		SetBattleCountData( eCoutCycle.Life, eBattleCountType.TotalCount, TotalCount );

		//Today Battle Infomation
		SetBattleCountData( eCoutCycle.Today, eBattleCountType.WinnerCount, System.Convert.ToInt32(dictResult["D_WinnerCount"]) );
		SetBattleCountData( eCoutCycle.Today, eBattleCountType.LoseCount,   System.Convert.ToInt32(dictResult["D_LoseCount"]));
		SetBattleCountData( eCoutCycle.Today, eBattleCountType.RevengeCount, System.Convert.ToInt32(dictResult["D_RevengeCount"]));
		SetBattleCountData( eCoutCycle.Today, eBattleCountType.RevengeSuccessCount, System.Convert.ToInt32(dictResult["D_RevengeSuccessCount"]));
		SetBattleCountData( eCoutCycle.Today, eBattleCountType.ContinueWin, System.Convert.ToInt32(dictResult["D_ContinueWin"]));
		SetBattleCountData( eCoutCycle.Today, eBattleCountType.ContinueLose, System.Convert.ToInt32(dictResult["D_ContinueLose"]));
		TotalCount = GetBattleCountData(eCoutCycle.Today, eBattleCountType.WinnerCount) + GetBattleCountData(eCoutCycle.Today, eBattleCountType.LoseCount);
		SetBattleCountData( eCoutCycle.Today, eBattleCountType.TotalCount, TotalCount );

		//Recent Two Week Battle Infomation
		SetBattleCountData( eCoutCycle.TwoWeek, eBattleCountType.WinnerCount, System.Convert.ToInt32(dictResult["TW_WinnerCount"]) );
		SetBattleCountData( eCoutCycle.TwoWeek, eBattleCountType.LoseCount, System.Convert.ToInt32(dictResult["TW_LoseCount"]));
		SetBattleCountData( eCoutCycle.TwoWeek, eBattleCountType.RevengeCount, System.Convert.ToInt32(dictResult["TW_RevengeCount"]));
		SetBattleCountData( eCoutCycle.TwoWeek, eBattleCountType.RevengeSuccessCount, System.Convert.ToInt32(dictResult["TW_RevengeSuccessCount"]));
		SetBattleCountData( eCoutCycle.TwoWeek, eBattleCountType.ContinueWin, System.Convert.ToInt32(dictResult["TW_ContinueWin"]));
		SetBattleCountData( eCoutCycle.TwoWeek, eBattleCountType.ContinueLose, System.Convert.ToInt32(dictResult["TW_ContinueLose"]));
		TotalCount = GetBattleCountData(eCoutCycle.TwoWeek, eBattleCountType.WinnerCount) + GetBattleCountData(eCoutCycle.TwoWeek, eBattleCountType.LoseCount);
		SetBattleCountData( eCoutCycle.TwoWeek, eBattleCountType.TotalCount, TotalCount );

		
		// Goes through the PKPoint setter, so a server value above MAX_PKPOINT is clamped and
		// PKPointFull is updated.
		this.PKPoint = System.Convert.ToInt32( dictResult["PKPoint"] ) ;
		this.RecoverTimePoint = System.Convert.ToDateTime( dictResult["LastRecoverTime"] ) ;

		// Without PKInfo the revenge list and LastPKTime keep their previous values.
		if(dictResult.ContainsKey("PKInfo")) {
			SetRevengeData( dictResult["PKInfo"] as System.Collections.Generic.List<object> );
		}
	}

	//NOTE: Client端用 enum 存的排名，必須轉成對應字串，才能拿到正確的圖名
	public string GetPKRankSpriteName( ePKRank PlayerRank ) {

		// Ranks One to Nine get their own sprite; NoJoin, 99 and any other value fall back to this
		// default.
		string RankResult = "Common_Main_Race18" ;
		switch( (ePKRank)PlayerRank ) {
		case ePKRank.One :
			RankResult = "Common_Main_Race19" ;
			break ;
		case ePKRank.Two :
			RankResult = "Common_Main_Race20" ;
			break ;
		case ePKRank.Three :
			RankResult = "Common_Main_Race21" ;
			break ;
		case ePKRank.Four :
			RankResult = "Common_Main_Race22" ;
			break ;
		case ePKRank.Five :
			RankResult = "Common_Main_Race23" ;
			break ;
		case ePKRank.Six :
			RankResult = "Common_Main_Race24" ;
			break ;
		case ePKRank.Seven :
			RankResult = "Common_Main_Race25" ;
			break ;
		case ePKRank.Eight :
			RankResult = "Common_Main_Race26" ;
			break ;
		case ePKRank.Nine :
			RankResult = "Common_Main_Race27" ;
			break ;
		}

		return RankResult ;
	}

	public string GetPKRankText( ePKRank PlayerRank ) {

		// Same mapping as GetPKRankSpriteName, with this default text for every rank outside One
		// to Nine.
		string RankResult = "未入品" ;
		switch( (ePKRank)PlayerRank ) {
		case ePKRank.One :
			RankResult = "一品" ;
			break ;
		case ePKRank.Two :
			RankResult = "二品" ;
			break ;
		case ePKRank.Three :
			RankResult = "三品" ;
			break ;
		case ePKRank.Four :
			RankResult = "四品" ;
			break ;
		case ePKRank.Five :
			RankResult = "五品" ;
			break ;
		case ePKRank.Six :
			RankResult = "六品" ;
			break ;
		case ePKRank.Seven :
			RankResult = "七品" ;
			break ;
		case ePKRank.Eight :
			RankResult = "八品" ;
			break ;
		case ePKRank.Nine :
			RankResult = "九品" ;
			break ;
		}
		
		return RankResult ;
	}

	#endregion



	#region ClientCache管理及TimeStamp確認

	/// <summary>
	/// True means the request can be skipped: both save keys exist, the stored stamp matches
	/// GetTimeStampFormat, and either memory already holds entries or the cached JSON yields at
	/// least one.
	/// </summary>
	private bool ChkBillBoardClientData () {
		if( !ClientSaveFile.instance().HasKey(Const.PK_BillBoard_TimeStamp) ||
			!ClientSaveFile.instance().HasKey(Const.PK_BillBoard) ) {

			return false;
		}
		
		//取出timeStamp確認格式及日期
		string TimeStamp = ClientSaveFile.instance().GetString(Const.PK_BillBoard_TimeStamp) ;
		if( TimeStamp != GetTimeStampFormat() ) {

			return false;
		}
					
		//還有資料就不抓了
		if( this.listGlobalBillBoard.Count>0 ) {

			return true ;
		}

		//contents
		string bulletinBoardContents = ClientSaveFile.instance().GetString(Const.PK_BillBoard) ;
		// The cache is a JSON list of strings, each one a PKData.ToString, so each element's
		// ToString is parsed again as JSON.
		System.Collections.Generic.List<object> bulletinBoardList = Json.Deserialize(bulletinBoardContents) as System.Collections.Generic.List<object> ;
		this.listGlobalBillBoard.Clear();
		
		foreach(object topper in bulletinBoardList) {
			
			PKData ToperInfo = new PKData() ;
			ToperInfo.ConvertFromJsonData( topper.ToString() ) ;
			this.listGlobalBillBoard.Add(ToperInfo);
		}

		//若資料有誤，本次不讀，直接做取完資料後覆蓋掉這裡的client
		if( this.listGlobalBillBoard.Count==0 )
		{
			return false;
		}
		
		return true;
	}

	/// <summary>
	/// Runs on the challenge request, so whatever billboard is in memory then is cached under the
	/// current stamp.
	/// </summary>
	private void SaveBillBoardData() {
		
		System.Collections.Generic.List<string> bulletinBoardList = new System.Collections.Generic.List<string>();
		
		foreach( PKData perTopper in this.listGlobalBillBoard ) {
			bulletinBoardList.Add( perTopper.ToString() ) ;
		}
		
		ClientSaveFile.instance().SetString(Const.PK_BillBoard_TimeStamp, GetTimeStampFormat() );
		ClientSaveFile.instance().SetString(Const.PK_BillBoard, Json.Serialize(bulletinBoardList) );
	}

	#endregion


	/// <summary>
	/// Updates the first entry with that AccountID; does nothing if the account is not in the list.
	/// </summary>
	public void SetChallengeLeaderPet( int AccountID, int PetID, int PetLV ) {
		
		foreach( PKData Element in this.listChallengeData ) {

			if( Element.AccountID==AccountID ) {

				Element.LeaderPetID = PetID ;
				Element.LeaderPetLV = PetLV ;
				break ;
			}
		}
	}



	/// <summary>
	/// Regains at most one point per call: with a 300-second cycle and RecoverTimePoint 310 seconds
	/// ago, a point is added, the timer moves 300 seconds ahead and 300-(310%300)=290 is returned;
	/// at exactly 300 nothing is added and 300 is returned.
	/// </summary>
	public int GetPKPoint_LeftRecoverTime( out bool AddPKPoint ) {

		AddPKPoint = false ;
		if( this.PKPointFull==true ) {
			return 0 ;
		}

		int PassSeconds = System.Convert.ToInt32( (System.DateTime.Now - RecoverTimePoint).TotalSeconds ) ;
		if( PassSeconds>PKPOINT_CYCLE_SECOND ) {

			this.PKPoint ++ ;
			AddPKPoint = true ;
			// Advancing by one cycle instead of resetting to now keeps leftover seconds, so a long
			// absence catches up one point per call.
			this.RecoverTimePoint = this.RecoverTimePoint.AddSeconds( PKPOINT_CYCLE_SECOND ) ;
		}

		return (PKPOINT_CYCLE_SECOND - (PassSeconds%PKPOINT_CYCLE_SECOND) ) ;
	}


	/// <summary>
	/// Raises the ready event at once when the target is the player or already cached; otherwise
	/// PKTeamInfo raises it after the team arrives.
	/// </summary>
	public void ChkRevengeDataReady( int AccountID ) {

		if( Singleton<PKTeamInfo>.instance().PushTeamInfoByAccountID( AccountID, AskTeamInfoSrc.Revenge ) )
			return ;
		
		Singleton<EventSystemMgr>.instance().OnEvent( Const.Event_RevengeData_Ready ) ;
	}



	//200-Battle Count Data 存取介面
	public int GetBattleCountData( eCoutCycle CycleType, eBattleCountType DataType ) {

		if(!this.BattleCountMap.ContainsKey(CycleType)) {
			return 0 ;
		}
		if(!this.BattleCountMap[CycleType].ContainsKey(DataType)) {
			return 0 ;
		}

		return this.BattleCountMap[ CycleType ][ DataType ] ;
	}
	private void SetBattleCountData( eCoutCycle CycleType, eBattleCountType DataType, int Value ) {
		
		this.BattleCountMap[ CycleType ][ DataType ] = Value;;
	}

	/// <summary>
	/// Dates are taken 10 hours back, so 09:00 still gives the previous day's stamp and 10:00 the
	/// current day; the cached billboard expires at 10:00 local time.
	/// </summary>
	private string GetTimeStampFormat() {
		
		//圖面顯示,10個小時後換下一天
		return string.Format( "{0:yyyy/MM/dd}", System.DateTime.Now.AddHours(-10) ) ;
	}
}


//=============================================================================

public class PKTeamInfo : Singleton<PKTeamInfo> {

	//Client Only Data
	private System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary< ulong, PetData > > ChallengeTeamInfo = null ;
	/// <summary>
	/// AccountID to the item UID of its leader pet inside ChallengeTeamInfo; set only when a reply
	/// marks a pet IsLeader.
	/// </summary>
	private System.Collections.Generic.Dictionary<int, ulong> LeaderPetInfo = null ;

	//System Only Data
	private System.Collections.Generic.Queue<int> NeedAccountQ = null ;
	/// <summary>
	/// True while a team query is in flight; ChkWaitingQueue sends nothing until
	/// SetPetTeamInfoByAccountID clears it, so one query at a time is outstanding.
	/// </summary>
	private bool WaitServerFlag = false ;
	/// <summary>
	/// Overwritten by each push that queues an account; it decides which ready event fires when the
	/// queue empties, and Unknown fires none.
	/// </summary>
	private AskTeamInfoSrc AskSrc = AskTeamInfoSrc.Unknown ;

	//Constructor
	private PKTeamInfo() {
		
		RegisterEvent() ;

		this.ChallengeTeamInfo = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<ulong, PetData>>() ;
		this.LeaderPetInfo = new System.Collections.Generic.Dictionary<int, ulong>() ;
		
		this.NeedAccountQ = new System.Collections.Generic.Queue<int>() ;
	}

	public void RegisterEvent () {
		
		//Events
		Singleton<EventSystemMgr>.instance().RegisterEvent( Const.Event_Send_Server_Info, SendServerInfo );
	}

	public void ClearPKTeamInfo() {
		
		this.ChallengeTeamInfo.Clear() ;
		this.LeaderPetInfo.Clear() ;
		this.NeedAccountQ.Clear () ;
		
		this.WaitServerFlag = false ;
	}

	/// <summary>
	/// Returns false when the leader pet was set right away, true when the account was queued;
	/// queuing only opens the loading screen, and ChkWaitingQueue sends the request.
	/// </summary>
	public bool PushTeamInfoByAccountID( int AccountID, AskTeamInfoSrc Src ) {

		//0715 : 是 Self 就不再去 Server 撈資料
		if( AccountID==Singleton<PlayerInfo>.instance().AccountID ) {

			int TeamIndex = 0 ;
			int PetIndex = PetTeamManager.instance.TeamList[TeamIndex].LeaderIndex ;
			int MyPetID = PetTeamManager.instance.TeamList[TeamIndex].PetIndexList[PetIndex] ;

			//15/07/21 Bugfix 排名中顯示的隊伍小首領數值跟出戰隊伍的隊長數值不同
			PetData OwnData = PetTeamManager.instance.PetDict[MyPetID] ;
			Singleton<PKDataMgr>.instance().SetChallengeLeaderPet( AccountID, OwnData.ID, OwnData.LV ) ;

			//每個人在使用PK功能的時候，會使用到自己的資料，不需要再去Server要資料
			return false ;
		}

		if(this.ChallengeTeamInfo.ContainsKey(AccountID)) {

			PetData LeaderInfo = null ;
			// Uses the recorded leader when it is still in the cached team; otherwise the first
			// pet the dictionary enumerates stands in.
			if( this.LeaderPetInfo.ContainsKey(AccountID) && this.ChallengeTeamInfo[AccountID].ContainsKey(this.LeaderPetInfo[AccountID]) ) {
				LeaderInfo = this.ChallengeTeamInfo[AccountID][this.LeaderPetInfo[AccountID]] ;
			}
			else {
				
				//通常是發生於「史上第一位掛掉的(目前可能更新為第兩位)出戰隊長」
				//或是「隊伍只有一隻寵物，恰好名挑戰中死亡，Server會有短暫的時間認為該寵物是第1隻異動過後的狀態(從寵物交換E片得知的資料)」
				foreach( PetData ToSetData in this.ChallengeTeamInfo[AccountID].Values ) {
					LeaderInfo = ToSetData ;
					break ;
				}
			}

			//發生兩種狀況會沒資料，一種是隊伍中的寵物全程都死光
			//一種是Schedule時間限制問題(Ex.13-R16)
			if( LeaderInfo!=null ) {
				Singleton<PKDataMgr>.instance().SetChallengeLeaderPet( AccountID, LeaderInfo.ID, LeaderInfo.LV ) ;
			}
			
			return false ;
		}

		//Set To Query
		AskSrc = Src ;
		this.NeedAccountQ.Enqueue( AccountID ) ;
		Singleton<LoadingMgr>.instance().OpenLoadingUI( string.Empty, null );
		return true ;
	}

	/// <summary>
	/// The account leaves the queue later, in SendServerInfo, when the protocol is actually sent.
	/// </summary>
	public void ChkWaitingQueue() {

		if( WaitServerFlag==true ) {
			return ;
		}
		
		if( NeedAccountQ.Count==0 ) {
			return ;
		}
			
		WaitServerFlag = true ;
		Singleton<LoginProtocolMgr>.instance().PushProtocal(Const.Net_GetAccountTeamInfo);
	}

	private void SendServerInfo ( string eventName, object[] args ) {

		string strProtocalName = (string)args[0];
		
		if( strProtocalName == Const.Net_GetAccountTeamInfo ){
			
			int AccountID = this.NeedAccountQ.Dequeue() ;
			Singleton<PataponNetwork>.instance().Net_GetTeamInfoByAccountID( AccountID );
		}
	}

	/// <summary>
	/// Builds item UID to PetData for the team, updates the leader in PKDataMgr and caches the
	/// team; once the queue is empty it closes the loading UI and raises the event for AskSrc.
	/// </summary>
	public void SetPetTeamInfoByAccountID( int AccountID, System.Collections.Generic.Dictionary<string,object> PetTeamInfo ) {

		//可以再行Send Server
		this.WaitServerFlag = false ;

		System.Collections.Generic.Dictionary<ulong, PetData> PetTeamList = new System.Collections.Generic.Dictionary<ulong, PetData>() ;

		//Analysis Team List
		ulong UID ;
		ulong ItemUID ;
		System.Collections.Generic.Dictionary<string,object> OnePetData ;
		foreach( string Key in PetTeamInfo.Keys) {

			if( ulong.TryParse(Key,out ItemUID)==false ) {
				continue ;
			}

			//Main Data
			PetTeamList.Add( ItemUID, new PetData() ) ;
			// ID and index are set before the per-pet dictionary is checked, so a non-dictionary
			// value still leaves a pet at default level.
			PetTeamList[ItemUID].ID = Singleton<ItemDataMgr>.instance().GetItemIDByItemUID( ItemUID ) ;
			PetTeamList[ItemUID].SetPetIdx( Singleton<ItemDataMgr>.instance().GetIDByItemUID(ItemUID) ) ;
			
			OnePetData = PetTeamInfo[Key] as System.Collections.Generic.Dictionary<string,object> ;
			if( OnePetData==null ) {
				continue ;
			}
			PetTeamList[ItemUID].LV = System.Convert.ToInt32( OnePetData["PetLV"] ) ;

			//===========
			//Leader Pet
			//===========
			if( OnePetData.ContainsKey("IsLeader")==true && System.Convert.ToBoolean( OnePetData["IsLeader"] ) ) {

				// With several IsLeader pets, the last one visited ends up as leader.
				Singleton<PKDataMgr>.instance().SetChallengeLeaderPet( AccountID, PetTeamList[ItemUID].ID, PetTeamList[ItemUID].LV ) ;
				this.LeaderPetInfo[AccountID] = ItemUID ;
			}

			//===========
			//Equipments
			//===========
			if( OnePetData.ContainsKey("EquipInfo1")==true && AnalysisEquipInfo( OnePetData["EquipInfo1"] as System.Collections.Generic.Dictionary<string,object>, out UID )==true ) {

				PetTeamList[ItemUID].petEquip[0] = UID ;
			}
			if( OnePetData.ContainsKey("EquipInfo2")==true && AnalysisEquipInfo( OnePetData["EquipInfo2"] as System.Collections.Generic.Dictionary<string,object>, out UID )==true ) {

				PetTeamList[ItemUID].petEquip[1] = UID ;
			}
		}

		// A later reply for an account already cached replaces its team.
		this.ChallengeTeamInfo[AccountID] = PetTeamList ;

		//Send Event
		if( this.NeedAccountQ.Count==0 ) {

			Singleton<LoadingMgr>.instance().CloseLoadingUI( string.Empty, null );

			if( this.AskSrc==AskTeamInfoSrc.Challenge ) {
				Singleton<EventSystemMgr>.instance().OnEvent( Const.Event_PKData_Ready ) ;
			}
			else if( this.AskSrc==AskTeamInfoSrc.Revenge ) {
				Singleton<EventSystemMgr>.instance().OnEvent( Const.Event_RevengeData_Ready ) ;
			}
		}
	}

	/// <summary>
	/// Null for an account never loaded; otherwise the cached dictionary itself.
	/// </summary>
	public System.Collections.Generic.Dictionary<ulong, PetData> GetPetTeamInfoByAccountID( int AccountID ) {

		if( !this.ChallengeTeamInfo.ContainsKey(AccountID) ) {
			return null ;
		}

		return this.ChallengeTeamInfo[AccountID] ;
	}



	//===========
	// Analysis Functions
	//===========
	private bool AnalysisEquipInfo( System.Collections.Generic.Dictionary<string,object> SrcEquipData, out ulong EquipUID ) {

		// Registers one equipment item with ItemDataMgr and returns its UID; only a null
		// dictionary returns false, and a missing key throws.
		EquipUID = 0 ;

		if( SrcEquipData==null ) {

			return false ;
		}

		int ItemID = System.Convert.ToInt32(SrcEquipData["ItemID"]) ;
		int IDX = System.Convert.ToInt32(SrcEquipData["UID"]) ;

		System.Collections.Generic.Dictionary<string,object> InformationForSave = new System.Collections.Generic.Dictionary<string, object>() ;
		InformationForSave["ItemID"] = ItemID ;
		InformationForSave["ID"] = IDX ;
		InformationForSave["StrengthValue1"] = System.Convert.ToInt32(SrcEquipData["StrengthValue1"]) ;
		InformationForSave["StrengthValue2"] = System.Convert.ToInt32(SrcEquipData["StrengthValue2"]) ;
		// The server fields nStrengthLV and UID are renamed StrengthLV and ID for CItemData.
		InformationForSave["StrengthLV"] = System.Convert.ToInt32(SrcEquipData["nStrengthLV"]) ;
		InformationForSave["AdditionValue"] = SrcEquipData["AdditionValue"].ToString() ;

		Singleton<ItemDataMgr>.instance().UpdateItemData( new CItemData( InformationForSave ) );

		
		EquipUID = Singleton<ItemDataMgr>.instance().GetItemUID( IDX, ItemID ) ;
		return true ;
	}
}
