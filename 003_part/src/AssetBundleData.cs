/*
 * Shares one loaded Unity asset bundle among several wrappers by counting references; wrappers
 * pass asset loads straight to the shared bundle, and releasing one lowers the count, which flags
 * the bundle by name for cleanup when it reaches zero.
 */
using System;


public class AssetBundleData
{
    public AssetBundleData(string bundleName, UnityEngine.AssetBundle bundle) { name = bundleName; assetBundle = bundle; refCount = 0;}

	public string Name { get{ return name; } }

	~AssetBundleData()
	{
	}

	public void decRef() 
	{
		refCount--;
		// Only the exact step down to zero reports the bundle; a further decRef makes the count
		// negative and reports nothing.
		if (refCount == 0)
		{
			Singleton<AssetBundleMgr>.instance().setNeedCleanAssetBundle(name);
		}
	}
	public void incRef() 
	{
		refCount++;
	}

	public UnityEngine.AssetBundle assetBundle;

	private string name;
	private int refCount;
}

public class AssetBundleWrapper 
{

	public AssetBundleWrapper(AssetBundleData bundle)
	{
		data = bundle;
	}

    ~AssetBundleWrapper()
    {
    }

	public UnityEngine.Object Load(string name)
	{
		return data.assetBundle.Load(name);
	}

	public UnityEngine.Object Load(string name, System.Type type)
	{
		return data.assetBundle.Load(name, type);
	}

	/// <summary>
	/// The flag is ignored: nothing is unloaded here, only the shared count is lowered.
	/// </summary>
	public void Unload(bool flag)
	{
		data.decRef();
		
	}
	
	public UnityEngine.Object mainAsset { get{ return data.assetBundle.mainAsset;} }

	AssetBundleData data;
}
