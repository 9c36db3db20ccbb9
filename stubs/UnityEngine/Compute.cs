// Stand-in for UnityEngine's ComputeShader and ComputeBuffer: buffers keep the data set on them; kernels do not run (there is no GPU).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum ComputeBufferType { Default = 0, Raw = 1, Append = 2, Counter = 4, Constant = 8, Structured = 16 }

    public sealed class ComputeBuffer : IDisposable
    {
        byte[] data;
        public int count { get; }
        public int stride { get; }
        public ComputeBuffer(int count, int stride) : this(count, stride, ComputeBufferType.Default) { }
        public ComputeBuffer(int count, int stride, ComputeBufferType type) { this.count = count; this.stride = stride; data = new byte[(long)count * stride]; }
        public void SetData<T>(T[] source) where T : struct => Put(MemoryMarshal.AsBytes(source.AsSpan()));
        public void SetData<T>(List<T> source) where T : struct => Put(MemoryMarshal.AsBytes(CollectionsMarshal.AsSpan(source)));
        public void GetData<T>(T[] dest) where T : struct
        {
            Span<byte> d = MemoryMarshal.AsBytes(dest.AsSpan());
            data.AsSpan(0, Math.Min(data.Length, d.Length)).CopyTo(d);
        }
        void Put(ReadOnlySpan<byte> bytes) => bytes.Slice(0, Math.Min(bytes.Length, data.Length)).CopyTo(data);
        /// <summary>
        /// These do nothing here; in Unity they free the buffer.
        /// </summary>
        public void Release() { }
        public void Dispose() { }
    }

    public sealed class ComputeShader : Object
    {
        List<string> kernels = new List<string>();
        /// <summary>
        /// Here any name gets an index, with new names numbered up from zero, whereas Unity throws
        /// for a kernel the shader does not have.
        /// </summary>
        public int FindKernel(string name) { int i = kernels.IndexOf(name); if (i < 0) { kernels.Add(name); i = kernels.Count - 1; } return i; }
        public void SetFloat(string name, float v) { }
        public void SetInt(string name, int v) { }
        public void SetBool(string name, bool v) { }
        public void SetVector(string name, Vector4 v) { }
        public void SetBuffer(int kernel, string name, ComputeBuffer buffer) { }
        public void SetTexture(int kernel, string name, Texture texture) { }
        public void Dispatch(int kernel, int x, int y, int z) { }
    }
}
