using System;

namespace TELVAREN.BravaFen.Runner.Service.Components
{
    public class RecordException : Exception
    {
        public ERROR_CODE ErrorCode { get; private set; }
        public string Description { get; private set; }

        public RecordException(ERROR_CODE errorCode, string description) : base(description)
        {
            ErrorCode = errorCode;
            Description = description;
        }
    }
}
