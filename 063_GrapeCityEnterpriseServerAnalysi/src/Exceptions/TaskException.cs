/*
 * Exception with an internal integer ErrorCode; the one-argument constructor leaves Message as the
 * base class's default text.
 */
using System;

namespace GrapeCity.Enterprise.Server.AnalysisModel.Exceptions
{
  public class TaskException : Exception
  {
    internal TaskException(int errorCode)
    {
      ErrorCode = errorCode;
    }

    internal TaskException(int errorCode, string errorMsg) : base(errorMsg)
    {
      ErrorCode = errorCode;
    }

    internal int ErrorCode { get; }
  }
}
