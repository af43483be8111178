/// <summary>
/// Result of a mini-game request that failed; the server's FAIL result.
/// </summary>
public enum WarpRequestResultCode
{
    FAILED = (int)WarpResponseResultCode.FAIL
}
