/// <summary>
/// Error codes handed to the web-service callbacks and to NetworkCompleteFunction.CheckErrorCodeType.
/// 0 is success; the others, and the rest of -1001 to -1005, are the codes GameService makes itself.
/// Any other value is the server's own ErrorCode.
/// </summary>
public enum NetErrorCode
{
	APBE_Exception_OK = 0,
	/// <summary>Repeated timeout (GameService sends it on every second timeout of a method)</summary>
	APBE_Exception_Retry_TimeOut = 1,
	/// <summary>The server's error carried ErrorCode 0</summary>
	APBE_Exception_Server_Unknown = -1001,
	/// <summary>The server's error body could not be read, after the resends</summary>
	APBE_Exception_Error_Unreadable = -1003,
	/// <summary>The request could not be sent</summary>
	APBE_Exception_No_Network = -1005,
}
