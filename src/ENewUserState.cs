/// <summary>
/// Steps of a new user's first launch, from intro through download, patching, authentication and
/// login; Downloading1 to Downloading100 mark download progress checkpoints in order.
/// </summary>
public enum ENewUserState
{
	None = 0,
	StartIntro,
	GetCDNInfo,
	GetEnvInfo,
	StartDownload,
	FailedDownloadBMData,
	CompletedDownloadedBMData,
	PreprocessDownload,
	CompletedPreprocessDownload,
	Downloading1,
	Downloading10,
	Downloading30,
	Downloading50,
	Downloading80,
	Downloading100,
	FailedDownload,
	FailedDownloadAssetBundleFile,
	CompletedDownload,
	FailedPatchData,
	CompletedPatchData,
	FailedInitFenvirio,
	StartAuthFenvirio,
	FailedAuthFenvirio,
	CompletedAuthFenvirio,
	CompeltedAccountLogin,
	CompeltedUserLogin,
}
