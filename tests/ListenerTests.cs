using Helpers;
using Xunit;

public class ListenerTests
{
    class Counter : System.IDisposable
    {
        public int disposed;
        public void Dispose() { disposed++; }
    }

    [Fact]
    public void CreateKeepsTheFirstInstanceAndDisposeClearsIt()
    {
        Counter c = null;
        Listener.Create(ref c);
        var first = c;
        Listener.Create(ref c);
        Assert.Same(first, c);
        Listener.Dispose(ref c);
        Assert.Null(c);
        Assert.Equal(1, first.disposed);
    }
}
