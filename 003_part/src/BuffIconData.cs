/*
 * Holds a buff icon sprite with its buff instance and buff table ids as plain get/set properties.
 */
using UnityEngine;

public class BuffIconData
{
	private UISprite mBuffIcon;

	private int mBuffUID;

	private int mBuffID;

	public UISprite BuffIcon
	{
		get
		{
			return mBuffIcon;
		}
		set
		{
			mBuffIcon = value;
		}
	}

	public int BuffUID
	{
		get
		{
			return mBuffUID;
		}
		set
		{
			mBuffUID = value;
		}
	}

	public int BuffID
	{
		get
		{
			return mBuffID;
		}
		set
		{
			mBuffID = value;
		}
	}
}
