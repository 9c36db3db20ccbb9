// Two starts in processes of their own, as two players run `dotnet run --project host` on one machine: typed commands go to
// one or the other while both run, and each one's output is read as it comes.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Host;
using UnityEngine;
using Xunit;

sealed class HostPair : IDisposable
{
    public sealed class Player
    {
        readonly Process process;
        readonly StringBuilder output = new StringBuilder();
        int marks;

        public Player(string saves)
        {
            var info = new ProcessStartInfo("dotnet", $"\"{typeof(Program).Assembly.Location}\"") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
            info.Environment["UNITY_PERSISTENT_DATA_PATH"] = saves;
            info.Environment["UNITY_DATA_PATH"] = Application.dataPath;
            info.Environment["UNITY_RANDOM_SEED"] = "1";
            process = Process.Start(info);
            process.OutputDataReceived += (_, e) => { lock (output) output.AppendLine(e.Data); };
            process.ErrorDataReceived += (_, e) => { lock (output) output.AppendLine(e.Data); };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
        }

        public string Output { get { lock (output) return output.ToString(); } }

        public void Type(params string[] commands)
        {
            foreach (var c in commands) process.StandardInput.WriteLine(c);
            process.StandardInput.Flush();
        }

        // Waits until the commands typed so far have run: a query of its own, which no test types, answers last.
        public void Wait()
        {
            Type("call Time get_frameCount");
            marks++;
            var until = DateTime.Now.AddMinutes(5);
            while (Count("Time.get_frameCount returned") < marks && !process.HasExited && DateTime.Now < until) Thread.Sleep(100);
            Assert.True(Count("Time.get_frameCount returned") >= marks, Output);
        }

        int Count(string text) { var o = Output; int n = 0; for (int i = o.IndexOf(text); i >= 0; i = o.IndexOf(text, i + 1)) n++; return n; }

        public string Quit()
        {
            Type("quit");
            process.StandardInput.Close();
            Assert.True(process.WaitForExit(120000));
            process.WaitForExit();
            return Output;
        }

        public void Kill() { if (!process.HasExited) process.Kill(); process.Dispose(); }
    }

    public readonly Player A, B;
    readonly string[] saves = { HostRun.Saves(), HostRun.Saves() };

    public HostPair()
    {
        A = new Player(saves[0]);
        B = new Player(saves[1]);
    }

    public void Dispose()
    {
        A.Kill();
        B.Kill();
        foreach (var s in saves.Where(Directory.Exists)) Directory.Delete(s, true);
    }
}
