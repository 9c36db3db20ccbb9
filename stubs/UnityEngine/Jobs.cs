// Stand-in for Unity.Collections, Unity.Jobs, UnityEngine.Jobs and Unity.Burst: native arrays over managed memory; scheduled jobs run at once on the calling thread.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Unity.Collections
{
    public enum Allocator { Invalid = 0, None = 1, Temp = 2, TempJob = 3, Persistent = 4 }
    public enum NativeArrayOptions { UninitializedMemory = 0, ClearMemory = 1 }

    public struct NativeArray<T> : IDisposable, IEnumerable<T> where T : struct
    {
        T[] m_Array;
        /// <summary>
        /// Allocator and options are ignored: the data is always a zeroed managed array, whereas
        /// Unity allocates native memory and leaves it uncleared under UninitializedMemory.
        /// </summary>
        public NativeArray(int length, Allocator allocator, NativeArrayOptions options = NativeArrayOptions.ClearMemory) { m_Array = new T[length]; }
        public int Length => m_Array?.Length ?? 0;
        public T this[int index] { get => m_Array[index]; set => m_Array[index] = value; }
        public void Dispose() { m_Array = null; }
        public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)m_Array).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace Unity.Jobs
{
    public struct JobHandle
    {
        public void Complete() { }
    }
}

namespace UnityEngine.Jobs
{
    public struct TransformAccess
    {
        readonly Transform t;
        internal TransformAccess(Transform t) { this.t = t; }
        public Vector3 position { get => t.position; set => t.position = value; }
        public Quaternion rotation { get => t.rotation; set => t.rotation = value; }
        public Matrix4x4 localToWorldMatrix => t.localToWorldMatrix;
    }

    public struct TransformAccessArray : IDisposable
    {
        List<Transform> m_List;
        public TransformAccessArray(int capacity, int desiredJobCount = -1) { m_List = new List<Transform>(capacity); }
        public bool isCreated => m_List != null;
        public int length => m_List?.Count ?? 0;
        public Transform this[int index] { get => m_List[index]; set => m_List[index] = value; }
        public void Add(Transform t) => m_List.Add(t);
        public void Dispose() { m_List = null; }
    }

    public interface IJobParallelForTransform { void Execute(int index, TransformAccess transform); }

    public static class IJobParallelForTransformExtensions
    {
        /// <summary>
        /// The dependsOn handle is ignored here, whereas Unity waits for it before running the job;
        /// the handle returned is always default.
        /// </summary>
        public static Unity.Jobs.JobHandle Schedule<T>(this T job, TransformAccessArray transforms, Unity.Jobs.JobHandle dependsOn = default) where T : struct, IJobParallelForTransform
        {
            for (int i = 0; i < transforms.length; i++)
                if (transforms[i] != null) job.Execute(i, new TransformAccess(transforms[i]));
            return default;
        }
    }
}

namespace Unity.Burst
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Assembly)]
    public sealed class BurstCompileAttribute : Attribute
    {
        public BurstCompileAttribute() { }
    }
}
