using UnityEngine;
using Xunit;

public class StartTests
{
	// J1-J3: from the first scene to the title screen: logged in, content downloaded, tables read.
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
		Assert.True(Singleton<ResourceMgrEX>.instance().isReady);
		Assert.True(StaticTableMgr.getIsDataDone());
	}
}
