// Stand-in for the Muse platform's sign-in: the code its login hands the game, which the login service stand-in accepts.
namespace MuseStandIn
{
	public static class MuseSignIn
	{
		/// <summary>The platform session key (LC code) after a login; the game posts it as "LCCode" to LoginService.asmx/Login.</summary>
		public const string LoginCode = "stand-in-login-code";
	}
}
