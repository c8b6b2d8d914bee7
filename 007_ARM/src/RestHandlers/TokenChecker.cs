/*
 * Two result pairs, one for token checks and one for user-password checks, each holding whether
 * the check passed and the reply text to send.
 */
namespace ARM.RestHandlers
{
  public struct TokenCheckerStruct
  {
    public bool IsValid;
    public string Response;

    public TokenCheckerStruct(bool isValid, string response)
    {
      this.IsValid = isValid;
      this.Response = response;
    }
  }

  public struct UserPasswordCheckerStruct
  {
    public bool IsValid;
    public string Response;

    public UserPasswordCheckerStruct(bool isValid, string response)
    {
      this.IsValid = isValid;
      this.Response = response;
    }
  }
}
