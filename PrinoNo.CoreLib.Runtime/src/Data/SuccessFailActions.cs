/*
 * Immutable pair of success and failure callbacks, fixed at construction.
 */
using System;

namespace PrinoNo.CoreLib.Runtime.Data
{
  public class SuccessFailActions
  {
    public Action OnSuccess {get;}
    public Action OnFail {get;}

    public SuccessFailActions(Action onSuccess, Action onFail)
    {
      OnSuccess = onSuccess;
      OnFail = onFail;
    }
  }
}
