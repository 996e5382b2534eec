// Marks Singleton<T>.
public interface ISingleton
{
}
