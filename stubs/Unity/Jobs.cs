// Stands in for Unity's Collections, Jobs and Burst packages: native arrays over managed arrays,
// jobs whose Execute really runs (in parallel when scheduled so), and a Burst attribute that
// changes nothing.
using System;
using System.Threading.Tasks;

namespace Unity.Collections
{
    public enum Allocator { Temp, TempJob, Persistent }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ReadOnlyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class WriteOnlyAttribute : Attribute { }

    public struct NativeArray<T> : IDisposable where T : struct
    {
        T[] _array;

        public NativeArray(T[] array, Allocator allocator) { _array = (T[])array.Clone(); }
        public NativeArray(int length, Allocator allocator) { _array = new T[length]; }

        public bool IsCreated => _array != null;
        public int Length => _array.Length;

        public T this[int index]
        {
            get => _array[index];
            set => _array[index] = value;
        }

        public void CopyTo(T[] array) => Array.Copy(_array, array, _array.Length);
        public void Dispose() => _array = null;
    }
}

namespace Unity.Jobs
{
    public interface IJobFor
    {
        void Execute(int index);
    }

    public struct JobHandle
    {
        internal Task Task;
        public void Complete() => Task?.Wait();
    }

    public static class IJobForExtensions
    {
        /// <summary>Runs every index in order on the calling thread.</summary>
        public static void Run<T>(this T jobData, int arrayLength) where T : struct, IJobFor
        {
            for (int i = 0; i < arrayLength; i++) jobData.Execute(i);
        }

        /// <summary>Runs the indices in batches spread over worker threads, after the dependency.</summary>
        public static JobHandle ScheduleParallel<T>(this T jobData, int arrayLength, int innerloopBatchCount, JobHandle dependency)
            where T : struct, IJobFor
        {
            int batch = Math.Max(1, innerloopBatchCount);
            int batches = (arrayLength + batch - 1) / batch;
            Task task = Task.Run(() =>
            {
                dependency.Complete();
                Parallel.For(0, batches, b =>
                {
                    for (int i = b * batch; i < Math.Min(arrayLength, (b + 1) * batch); i++) jobData.Execute(i);
                });
            });
            return new JobHandle { Task = task };
        }
    }
}

namespace Unity.Burst
{
    [AttributeUsage(AttributeTargets.Struct | AttributeTargets.Class | AttributeTargets.Method)]
    public sealed class BurstCompileAttribute : Attribute { }
}
