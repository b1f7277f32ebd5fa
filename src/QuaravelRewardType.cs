/// <summary>
/// Which platform reward a reward window offers.
/// </summary>
public enum QuaravelRewardType
{
	Download,
	Verify,
	UnVerifyDownload,
	VerifyAndDownload,
}
