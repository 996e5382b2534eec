/// <summary>
/// Message.Pop in its out form (StateRoom reads whole replies this way). C# cannot overload
/// Pop&lt;T&gt;(ref T) with an out twin, so it sits here: the field's type comes from T, since an
/// out variable holds no value to look at, then Message's own Pop reads it.
/// </summary>
public static class MessageExtensions
{
    public static Message Pop<T>(this Message message, out T obj)
    {
        obj = typeof(T) == typeof(string) ? (T)(object)string.Empty : default(T);
        return message.Pop(ref obj);
    }
}
