using System;
using System.Collections.Generic;

namespace Lorlatro.RealtimeWellLog
{
    /// <summary>
    /// 井日志记录集, as its series read it: rows newest first.
    /// </summary>
    public interface ILogSet
    {
        DateTime CurrentTime { get; }

        IEnumerable<ILogRecord> GetAllRecords();

        int GetFirstRecordIndexForPast(int seconds);
    }
}
