/*
 * Tracks one asynchronous request by id; it starts in the Processing state with empty result text,
 * and ResultCode stays 0 until set.
 */
namespace ARM.RestHandlers
{
  public class RequestAsyncStatus
  {
    public int RequestId;
    public ReqState State;
    public int ResultCode;
    public string ResultText;

    public RequestAsyncStatus()
    {
      this.State = ReqState.Processing;
      this.ResultText = string.Empty;
    }

    public RequestAsyncStatus(int requestId)
      : this()
    {
      this.RequestId = requestId;
    }
  }
}
