// Stand-in for UnityEngine.SystemInfo: fixed device values of the machine running the stand-in.
using System;

namespace UnityEngine
{
	public static class SystemInfo
	{
		public static string deviceModel
		{
			get { return "Stand-in device"; }
		}

		public static string deviceUniqueIdentifier
		{
			// The lowercased machine name, not the per-device identifier Unity reports.
			get { return Environment.MachineName.ToLowerInvariant(); }
		}

		public static string graphicsDeviceName
		{
			get { return "None"; }
		}

		public static string graphicsDeviceVersion
		{
			get { return "None"; }
		}

		public static int graphicsMemorySize
		{
			get { return 0; }
		}

		public static int systemMemorySize
		{
			get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); }
		}

		public static string operatingSystem
		{
			get { return Environment.OSVersion.ToString(); }
		}

		public static int processorCount
		{
			get { return Environment.ProcessorCount; }
		}

		public static string processorType
		{
			get { return System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture.ToString(); }
		}

		public static int supportedRenderTargetCount
		{
			get { return 1; }
		}

		public static int maxTextureSize
		{
			get { return 4096; }
		}
	}
}
