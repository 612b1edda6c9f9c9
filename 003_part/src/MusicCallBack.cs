/// <summary>
/// Receives the music object and an untyped userData value; returns nothing.
/// </summary>
public delegate void MusicCallBack(object MusicObj, object userData);
