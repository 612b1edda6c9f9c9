/// <summary>
/// Takes one isOpen flag and returns nothing; handlers choose their response.
/// </summary>
public delegate void BtnDownCallBack(bool isOpen);
