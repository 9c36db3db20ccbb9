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
        public NativeArray(int length, Allocator allocator, NativeArrayOptions options = NativeArrayOptions.ClearMemory) { m_Array = new T[length]; }
        public NativeArray(T[] array, Allocator allocator) { m_Array = (T[])array.Clone(); }
        public int Length => m_Array?.Length ?? 0;
        public T this[int index] { get => m_Array[index]; set => m_Array[index] = value; }
        public void Dispose() { m_Array = null; }
        public T[] ToArray() => (T[])m_Array.Clone();
        public void CopyFrom(T[] array) => Array.Copy(array, m_Array, m_Array.Length);
        public void CopyTo(T[] array) => Array.Copy(m_Array, array, m_Array.Length);
        public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)m_Array).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace Unity.Jobs
{
    public struct JobHandle
    {
        public bool IsCompleted => true;
        public void Complete() { }
    }

    public interface IJob { void Execute(); }
    public interface IJobParallelFor { void Execute(int index); }

    public static class IJobExtensions
    {
        public static JobHandle Schedule<T>(this T job, JobHandle dependsOn = default) where T : struct, IJob { job.Execute(); return default; }
    }

    public static class IJobParallelForExtensions
    {
        public static JobHandle Schedule<T>(this T job, int arrayLength, int innerloopBatchCount, JobHandle dependsOn = default) where T : struct, IJobParallelFor
        {
            for (int i = 0; i < arrayLength; i++) job.Execute(i);
            return default;
        }
    }
}

namespace UnityEngine.Jobs
{
    public struct TransformAccess
    {
        readonly Transform t;
        internal TransformAccess(Transform t) { this.t = t; }
        public bool isValid => t != null;
        public Vector3 position { get => t.position; set => t.position = value; }
        public Quaternion rotation { get => t.rotation; set => t.rotation = value; }
        public Vector3 localPosition { get => t.localPosition; set => t.localPosition = value; }
        public Quaternion localRotation { get => t.localRotation; set => t.localRotation = value; }
        public Vector3 localScale { get => t.localScale; set => t.localScale = value; }
        public Matrix4x4 localToWorldMatrix => t.localToWorldMatrix;
        public Matrix4x4 worldToLocalMatrix => t.worldToLocalMatrix;
    }

    public struct TransformAccessArray : IDisposable
    {
        List<Transform> m_List;
        public TransformAccessArray(int capacity, int desiredJobCount = -1) { m_List = new List<Transform>(capacity); }
        public TransformAccessArray(Transform[] transforms, int desiredJobCount = -1) { m_List = new List<Transform>(transforms); }
        public bool isCreated => m_List != null;
        public int length => m_List?.Count ?? 0;
        public int capacity { get => m_List.Capacity; set => m_List.Capacity = value; }
        public Transform this[int index] { get => m_List[index]; set => m_List[index] = value; }
        public void Add(Transform t) => m_List.Add(t);
        public void Dispose() { m_List = null; }
    }

    public interface IJobParallelForTransform { void Execute(int index, TransformAccess transform); }

    public static class IJobParallelForTransformExtensions
    {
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
