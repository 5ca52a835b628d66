// Replacement for the CloneExtensions package, which no registry here serves. It keeps the one
// call the project makes, GetClone(), and hands the deep copy on to the DeepCloner package.
using Force.DeepCloner;

namespace CloneExtensions;

public static class CloneFactory
{
    /// <summary>A deep copy of the whole object graph; shared references stay shared in the copy.</summary>
    public static T GetClone<T>(this T source) => source.DeepClone();
}
