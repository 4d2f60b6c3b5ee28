/*
 * Holds the job state that the jobs endpoints return as JSON and the demo form polls.
 * JobStateResult carries the job id and status, plus an optional progress report, an exception, or
 * a pending question. A question lists its button captions, and its default and cancel indexes
 * point into that array.
 */
using System;

namespace ApiSamples.Data.Jobs
{
    public struct JobStateResult
    {
        public Guid JobId;
        public JobProgressData? Progress;
        public Exception Exception;
        public JobRequestData? Request;

        public JobStatus Status;
    }

    public struct JobProgressData
    {
        public string Message;
        public double? Percent; // 0 - 100
    }

    public struct JobRequestData
    {
        public string Message;
        public MessageBoxSymbol Icon;
        public string[] Buttons;
        public int DefaulButtonIndex;
        public int CancelButtonIndex;
    }

    public enum JobStatus
    {
        PendingRun = 0,
        Running = 1,
        WaitingResponse = 2,
        Closed = 3
    }

    public enum MessageBoxSymbol
    {
        None,
        Warning,
        Information,
        Error,
        Exclamation,
        Asterisk,
        Question,
        Hand
    }
}
