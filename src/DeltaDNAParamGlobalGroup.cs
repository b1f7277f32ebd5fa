/*
 * Supplies build and device parameters: the client version from ConstConfig, the static data
 * version from StaticData, the device model Unity reports through SystemInfo, and a device type,
 * each read once when init registers it.
 */
using UnityEngine;

public class DeltaDNAParamGlobalGroup : DeltaDNAParamBaseGroup
{
	public static DeltaDNAParamGlobalGroup create(string type)
	{
		DeltaDNAParamGlobalGroup group = new DeltaDNAParamGlobalGroup();
		
		group.init();
		
		return group;
	}
	#region Protected Methods
	protected void init()
	{
		registerParam("clientVersion", getClientVersion);
		registerParam("dataVersion", getDataVersion);
		registerParam("deviceName", getDeviceName);
		registerParam("deviceType", getDeviceType);
	}
	
	#endregion

	public string getClientVersion
	{
		get { return ConstConfig.LOCAL_CLIENT_VERSION.ToString(); }
	}
	
	public string getDataVersion
	{
		get { return SingletonMonoBehaviour<StaticData>.Instance.StaticVersion.ToString(); }
	}

	public string getDeviceName
	{
		get { return SystemInfo.deviceModel; }
	}
	
	public string getDeviceType
	{
		get { return string.Empty; }
	}

}
