// Stands in for the ijw.Next library (no registry serves it): marks a property the entity filler leaves alone.
using System;

namespace ijw.Next.DataAccess
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class IgnoreFillingAttribute : Attribute
    {
    }
}
