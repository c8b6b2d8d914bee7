/*
 * Declares a REST handler class whose only method has an empty body.
 */
namespace ARM.RestHandlers
{
  public class GetPostFunc
  {
    public void SapRequestInternal()
    {
    }
  }
}
