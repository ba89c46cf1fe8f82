// Replacement for the product's management result types.
using System;

namespace UAManagement
{
    public class CManageError
    {
        public CManageError(string message)
        {
            ErrorMsg = message;
        }

        public CManageError(string message, Exception ex)
        {
            ErrorMsg = string.IsNullOrEmpty(message) ? ex?.Message : message;
            Exception = ex;
        }

        public string ErrorMsg { get; }

        public Exception Exception { get; }
    }

    public class ResultAt<T>
    {
        public T Result { get; set; }

        public CManageError Error { get; set; }
    }

    public class BoolResult : ResultAt<bool>
    {
        /// <summary>
        /// Success without an error.
        /// </summary>
        public BoolResult() : this(true)
        {
        }

        public BoolResult(bool result, string errorMessage = null)
        {
            Result = result;
            Error = errorMessage == null ? null : new CManageError(errorMessage);
        }
    }

    public class CManageInfo
    {
        public CManageError Error { get; set; }
    }
}
