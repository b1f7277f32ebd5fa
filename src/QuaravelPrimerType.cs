/// <summary>
/// Which primer the platform panel shows (QuaravelWindow).
/// </summary>
public enum QuaravelPrimerType
{
	VerifyType1,
	VerifyType2,
	VerifyType3,
	VerifyType4,
	VerifyType5,
	VerifyType6,
	DownloadType1,
	DownloadType2,
	DownloadType3,
	DownloadType4,
	DownloadType5,
}
