
/// <summary>
/// Declares the profiling stages and the begin and end markers that callers pass, with an
/// identifier, to static Report, and adds a static Reset entry point.
/// </summary>
public static class ProfileReport
{
	public enum ProfileType
	{
		ApplicationManagerAwake,
		PreDownload,
		Decompress,
		DownloadChapter,
		ExtractAssetFromBundle,
		TargetToInstatiate,
		Total
	}
	public enum ProfileFlag
	{
		Begin,
		End,
		Total
	}
	public static void Reset(){
	}
	public static void Report(ProfileType type,ProfileFlag flag,string id){
	}
	private static void Flush(){
	}
	private static void Init(){
	}
}
