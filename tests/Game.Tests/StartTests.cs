using UnityEngine;
using Xunit;

public class StartTests
{
	// J1-J3: from the first scene to the title screen: logged in (session, game URL, OTP, download URLs), content versions and
	// dependency map loaded, tables, config and texts read back.
	[Fact]
	public void StartReachesTitleScreen()
	{
		GameWorld.ToTitle();
		Assert.True(LoginController.Instance.CheckLoginResult());
		Assert.Equal(GameWorld.Server.GameServiceUrl, WebServices.Instance.mGameService.Url);
		Assert.False(string.IsNullOrEmpty(WebServices.Instance.sessionKey));
		Assert.False(string.IsNullOrEmpty(WebServices.Instance.OTP));
		Assert.Equal(GameWorld.Server.DownloadUrl, WebServices.Instance.DLUrl[0]);

		Assert.True(VersionMgr.instance().isReady);
		Assert.Equal(1, VersionMgr.instance().GetVersion("Assets/CharactersData/pet501.prefab"));
		Assert.True(Singleton<ResourceMgrEX>.instance().isReady);

		Assert.True(StaticTableMgr.getIsDataDone());
		Assert.Equal("火焰戰士", new StaticTable("Pet").ReadField_AsString("Name", 501));
		Assert.Equal("30", Config.instance().Get("StartItemBackpackSize"));
		Assert.Equal("金幣不足", StringMap.instance().Get("Msg_Money_Not_Enough"));
	}
}
