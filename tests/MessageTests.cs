using Xunit;

public class MessageTests
{
    [Fact]
    public void PushedFieldsPopBackInOrder()
    {
        Message m = new Message();
        m.Push((byte)7).Push(1234).Push("hello");
        byte b = 0; int i = 0; string s = null;
        m.Pop(ref b).Pop(ref i).Pop(ref s);
        Assert.Equal((byte)7, b);
        Assert.Equal(1234, i);
        Assert.Equal("hello", s);
    }
}
