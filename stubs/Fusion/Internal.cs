// Stand-in for Photon Fusion's weaver support types that the generated code in src/Fusion/CodeGen builds on.
using System;

namespace Fusion
{
    // Reads and writes element `index` of a networked buffer of 4-byte words.
    public unsafe interface IElementReaderWriter<T>
    {
        T Read(byte* data, int index);
        void Write(byte* data, int index, T val);
        int GetElementWordCount();
    }

    // A networked string of up to 16 characters: one word for the length, then two UTF-16 characters per word.
    public unsafe struct StringReaderWriter : IElementReaderWriter<string>
    {
        const int Capacity = 16;
        const int Words = 1 + Capacity / 2;

        public string Read(byte* data, int index)
        {
            var slot = data + index * Words * 4;
            return new string((char*)(slot + 4), 0, *(int*)slot);
        }

        public void Write(byte* data, int index, string val)
        {
            var slot = data + index * Words * 4;
            int length = Math.Min(val?.Length ?? 0, Capacity);
            *(int*)slot = length;
            for (int i = 0; i < length; i++)
                ((char*)(slot + 4))[i] = val[i];
        }

        public int GetElementWordCount() => Words;
    }

    // Build-setting checks Fusion makes before the first scene; this build has nothing to report.
    public static class RuntimeUnityFlagsSetup
    {
        public static void Check_ENABLE_MONO() { }
        public static void Check_NET_4_6() { }
        public static void Check_UNITY_2019_4_OR_NEWER() { }
    }
}

namespace Fusion.Internal
{
    // A networked value as a serializable field, with the reader-writer of its type.
    [Serializable]
    public abstract class UnityValueSurrogate<T, TReaderWriter> where TReaderWriter : struct, IElementReaderWriter<T>
    {
        public abstract T DataProperty { get; set; }
    }
}

namespace Fusion.Photon.Realtime
{
    // Photon's connection settings (app id, region); no cloud is reached here, so none are held.
    public class AppSettings { }
}
