/*
 * Counts frames in windows of slightly more than one second of level time. It keeps the lowest
 * window rate in MiniFPS and a running average in AvgFPS. DeviceInfo is a singleton that copies
 * SystemInfo hardware fields into a string dictionary once, when it is constructed.
 */
using UnityEngine;
using System.Collections.Generic;

public class FPSDebug : MonoBehaviour {

    private float timeA;
    private int fps;
    private int lastFPS;

    public int MiniFPS { get; set; }
    public int AvgFPS { get; set; }
    void Start()
    {
        this.timeA = Time.timeSinceLevelLoad;
        MiniFPS = 0;
        AvgFPS = 0;
    }

    void Update()
    {
        if (Time.timeSinceLevelLoad - this.timeA <= 1)
        {
            fps++;
        }
        else
        {
            // The +1 counts the frame that closes the window, since that frame is not added to
            // fps.
            lastFPS = fps + 1;

            // Zero means no window has finished yet, so the first window sets the minimum.
            if (MiniFPS == 0 || MiniFPS > lastFPS)
            {
                MiniFPS = lastFPS;
            }

            if (AvgFPS == 0)
            {
                AvgFPS = lastFPS;
            }
            else
            {
                // Halving every time weights recent windows most. For example, with AvgFPS at 60
                // and a window of 30, the average becomes 45 under integer division.
                AvgFPS = (AvgFPS + lastFPS) / 2;
            }

            this.timeA = Time.timeSinceLevelLoad;
            fps = 0;
        }
    }
}
public class DeviceInfo : Singleton<DeviceInfo>
{
    public Dictionary<string, string> m_dictDeviceInfo = new Dictionary<string, string>();

    DeviceInfo()
    {
        // These values are read once, so later changes do not show up.
        m_dictDeviceInfo["DeviceModle"] = SystemInfo.deviceModel.ToString();
        m_dictDeviceInfo["UID"] = SystemInfo.deviceUniqueIdentifier.ToString();
        m_dictDeviceInfo["GraphicsCard"] = SystemInfo.graphicsDeviceName.ToString();
        m_dictDeviceInfo["GraphicsVersion"] = SystemInfo.graphicsDeviceVersion.ToString();
        m_dictDeviceInfo["GraphicsMemory"] = SystemInfo.graphicsMemorySize.ToString();
        m_dictDeviceInfo["SystemMemory"] = SystemInfo.systemMemorySize.ToString();
        m_dictDeviceInfo["OS"] = SystemInfo.operatingSystem.ToString();
        m_dictDeviceInfo["CPUNumber"] = SystemInfo.processorCount.ToString();
        m_dictDeviceInfo["CPU"] = SystemInfo.processorType.ToString();
        m_dictDeviceInfo["GraphicsRenderTarget"] = SystemInfo.supportedRenderTargetCount.ToString();
        m_dictDeviceInfo["MaxTextureSize"] = SystemInfo.maxTextureSize.ToString();
    }

    /// <summary>
    /// An unknown key returns an empty string instead of throwing.
    /// </summary>
    public string Get(string strKey_)
    {
        if (!m_dictDeviceInfo.ContainsKey(strKey_))
        {
            return string.Empty;
        }

        return m_dictDeviceInfo[strKey_];
    }

    public string GetFullInfo()
    {
        string strRet = string.Empty;
        foreach (KeyValuePair<string, string> info in m_dictDeviceInfo)
        {
            // Each entry becomes one line of the form "[Key] value;".
            strRet += string.Format("[{0}] {1};\n", info.Key, info.Value);
        }
        return strRet;
    }

    public Dictionary<string, string> GetFullInfoDict()
    {
        // Returns the live dictionary, so a caller's edits change what Get returns.
        return m_dictDeviceInfo;
    }
}
