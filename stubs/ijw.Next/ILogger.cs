// Stands in for the ijw.Next library (no registry serves it): the logger the library's caller hands in.
using System;

namespace ijw.Next.Log
{
    public interface ILogger
    {
        void WriteTrace(string message);
        void WriteDebug(string message);
        void WriteInfo(string message);
        void WriteError(string message);
        void WriteError(Exception exception);
    }
}
