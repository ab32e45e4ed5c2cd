namespace ElleRio.Result
{
    /// <summary>
    /// Response codes of the web app's POS API as the client reads them from ApiResponse.Code.
    /// The server answers 10 on success (PosApi's ApiResponseCode.Success).
    /// </summary>
    public enum ApiCode
    {
        成功 = 10
    }
}
