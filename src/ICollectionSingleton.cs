// Marks the table singletons (CollectionSingleton and the managers that read a table stream themselves).
public interface ICollectionSingleton
{
}
