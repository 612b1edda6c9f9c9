/*
 * Drives a filled sprite and a hold-to-show tooltip for one recovery timer, either energy or PK
 * points, chosen by ForEnergyBall. Start reads the full cycle length from Config. In PK mode, each
 * Update polls the remaining time, sets the fill through SetProgressBar and stores the time in
 * iLeftTime. OnPress posts the tooltip and sets bIsShowTip, which Update checks before reposting
 * updated text. Release posts a close event and clears the flag.
 */
using UnityEngine;

public class EnergyBallControl : MonoBehaviour {
	UIFilledSprite EnergyBall;
	
	int	iRecoverTotalTime;
	int	iLeftTime;
	int	iLastUpdateTime;
	bool bIsShowTip;

    public bool ForEnergyBall = true;

	// Use this for initialization
	void Start () {
		EnergyBall = gameObject.GetComponent<UIFilledSprite>();
		
		
		if( ForEnergyBall )
		{
			iRecoverTotalTime = System.Convert.ToInt32(Config.instance().Get("RecoverCycleTime"));
		}
		else
		{
			iRecoverTotalTime = System.Convert.ToInt32(Config.instance().Get("PKPointRecoverTime"));
		}
		iLeftTime = 0;
		bIsShowTip = false;
	}
	
	// Update is called once per frame
	void Update () {
		if( ForEnergyBall )
		{

			
			// Reposts only when the remaining time differs from the last value sent. This makes
			// the tooltip event fire once per change rather than every frame.
			if( bIsShowTip  && Singleton<PlayerInfo>.instance().EnergyFull == false && iLastUpdateTime != iLeftTime )
			{
				iLastUpdateTime = iLeftTime;
				
				// Splits seconds into minutes and seconds; for example, 125 gives 2 and 5.
				string strTip = string.Format( StringMap.instance().Get("Msg_Tip_Recover_Energy"),iLeftTime/60, iLeftTime%60 );
				
				Singleton<EventSystemMgr>.instance().OnEvent( Const.m_strEvent_SetToolTip,new object[]{strTip} );
			}
		}
		else
		{
			bool  isfull;
			
			SetProgressBar( Singleton<PKDataMgr>.instance().GetPKPoint_LeftRecoverTime(out isfull) );
			
			if( bIsShowTip && iLastUpdateTime != iLeftTime )
			{
				iLastUpdateTime = iLeftTime;
				
				string strTip = string.Format( StringMap.instance().Get("Msg_Tip_Recover_PK_Point"),iLeftTime/60, iLeftTime%60 );
				
				Singleton<EventSystemMgr>.instance().OnEvent( Const.m_strEvent_SetToolTip, new object[]{strTip,ForEnergyBall} );
			}
		}
	}

	
	void OnDestroy () {

		EnergyBall = null;
	}

	void SetProgressBar( int iLeftTime_ )
	{
		// The fill is the elapsed share of the cycle. With a total of 300 and 60 left, (300 - 60)
		// / 300 = 0.8.
		float iLeft = (iRecoverTotalTime - iLeftTime_ ) / System.Convert.ToSingle( iRecoverTotalTime );
		EnergyBall.fillAmount = iLeft;
		iLeftTime = iLeftTime_;
	}	
	
	void OnPress(bool isDown)
	{
		if(isDown)
		{
			
			string strTip = string.Empty;
			
			if(ForEnergyBall)
			{
				if( Singleton<PlayerInfo>.instance().EnergyFull == false )
				{
					strTip = string.Format( StringMap.instance().Get("Msg_Tip_Recover_Energy"),iLeftTime/60, iLeftTime%60 );
				}
				else
				{
					strTip = string.Format( StringMap.instance().Get("Msg_Tip_Energy_Full") );

				}
			}
			else
			{
				if( Singleton<PKDataMgr>.instance().PKPointFull == false )
				{
					strTip = string.Format( StringMap.instance().Get("Msg_Tip_Recover_PK_Point"),iLeftTime/60, iLeftTime%60 );

				}
				else
				{
					strTip = string.Format( StringMap.instance().Get("Msg_Tip_PK_Full") );
				}
			}
			
			Singleton<EventSystemMgr>.instance().OnEvent( Const.m_strEvent_SetToolTip,new object[]{strTip,ForEnergyBall}  );
			bIsShowTip = true;
			
			
		}
		else
		{
			Singleton<EventSystemMgr>.instance().OnEvent( Const.m_strEvent_CloseToolTip,new object[]{ForEnergyBall} );
			bIsShowTip = false;
		}
	}
}
