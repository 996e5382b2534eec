//单件模板类
public class Singleton<T> : ISingleton where T : new()
{
    protected Singleton()
    {
    }

    //当T类较为复杂时，采用嵌套类来实现确保实例化的效率
    //嵌套类不会在外部类加载时进行加载，而是在第一次使用嵌套类时进行加载
    private class Nested
    {
        /// <summary>
        /// The explicit static constructor keeps the runtime from running Nested's initializer
        /// early, so the instance is created on the first read of instance.
        /// </summary>
        static Nested()
        {
        }

        internal static readonly T instance = new T();
    }

    public static T instance
    {
        get
        {
            return Nested.instance;
        }
    }
}
