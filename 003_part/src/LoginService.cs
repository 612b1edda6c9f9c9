using System.Collections.Generic;

/// <summary>
/// Client of the login web service. It posts and reads the reply the same way GameService does
/// (JSON body of string parameters, result under "d"), so it is a GameService aimed at the login
/// service's Url. Failures go to NetworkCompleteFunction under the method name "Login".
/// </summary>
public class LoginService : GameService
{
	public event CompleteCallback LoginCompletedEX;

	/// <summary>
	/// Posts to Url + "/Login". The result is "sessionKey;gameServiceUrl;OTP;dlUrl1|dlUrl2;comeFrom".
	/// </summary>
	public void LoginAsyncEX(string LCCode, int AppID, string version, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("LCCode", LCCode.ToString());
		dic.Add("AppID", AppID.ToString());
		dic.Add("version", version.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += LoginCompletedEX;
		asmxPost("Login", content, state);
	}
}
