/*
 * Lets a Unity component read or write one value of a collection singleton entirely through
 * reflection. The singleton is named by collectionSingletonName and resolved through its static
 * instance property. The component is pointed at an entry by setting index, and dataField names
 * the member of that entry to use. The special name "Indexer" addresses the whole entry.
 * Reflection results are cached and recomputed only when the index value changes.
 */
using System;
using System.Reflection;
using UnityEngine;

[AddComponentMenu("System/Collection Singleton Data")]
public class CollectionSingletonData : MonoBehaviour
{
    public string collectionSingletonName;
    public string dataField;

    private object _index = null;
    private Type _collectionSingletonType = null;
    private object _collectionSingleton = null;
    private PropertyInfo _indexerInfo = null;
    private FieldInfo _dataFieldInfo = null;
    private PropertyInfo _dataPropertyInfo = null;

    private Type collectionSingletonType
    {
        get
        {
            // Type.GetType with a bare name only finds types in the calling assembly or mscorlib,
            // otherwise it returns null and every accessor becomes a no-op.
            if (_collectionSingletonType == null)
                _collectionSingletonType = Type.GetType(collectionSingletonName);
            return _collectionSingletonType;
        }
    }

    private object collectionSingleton
    {
        get
        {
            if (collectionSingletonType == null)
                return null;

            if (_collectionSingleton == null)
            {
                // FlattenHierarchy lets the static instance property inherited from the Singleton
                // base be found on the derived type.
                BindingFlags flags = BindingFlags.Public | BindingFlags.FlattenHierarchy | BindingFlags.Static;
                _collectionSingleton = collectionSingletonType.GetProperty("instance", flags).GetValue(null, null);
            }
            return _collectionSingleton;
        }
    }

    public object index
    {
        set
        {
            // If the singleton cannot be resolved, the index is left unchanged.
            if (collectionSingletonType == null || collectionSingleton == null)
                return;

            // The indexer is chosen by the runtime type of the index value. For example, an int
            // index finds an int-keyed indexer. Setting null clears _index but keeps the cached
            // members, and dataValue then returns null.
            if (value != null && (!object.Equals(_index, value)))
            {
                _indexerInfo = collectionSingletonType.GetProperty("Item", new Type[] { value.GetType() });
                Type typeData = _indexerInfo == null ? null : _indexerInfo.PropertyType;
                _dataFieldInfo = typeData == null ? null : typeData.GetField(dataField);
                // A property is tried only when no field has that name, and never for the name
                // "Item", which would be the indexer itself.
                _dataPropertyInfo = typeData != null && _dataFieldInfo == null && dataField != "Item" ? typeData.GetProperty(dataField) : null;
            }

            _index = value;
        }
    }

    public object dataValue
    {
        get
        {
            if (_index == null || _indexerInfo == null)
                return null;

            object data = _indexerInfo.GetValue(collectionSingleton, new object[] { _index });
            // "Indexer" returns the whole entry. Otherwise the field value is returned, else the
            // property value, else null.
            return data == null ? null : dataField != "Indexer" ? _dataFieldInfo != null ? _dataFieldInfo.GetValue(data) : _dataPropertyInfo != null && dataField != "Item" ? _dataPropertyInfo.GetValue(data, null) : null : data;
        }
        set
        {
            if (_index == null || _indexerInfo == null || value == null)
                return;

            object data = _indexerInfo.GetValue(collectionSingleton, new object[] { _index });
            if (data == null)
                return;
            else if (dataField == "Indexer" && _indexerInfo.CanWrite)
                _indexerInfo.SetValue(collectionSingleton, value, new object[] { _index });

            if (_dataFieldInfo != null)
            {
                // A value of a different type is converted with Convert.ChangeType, so a string
                // "5" can set an int field.
                if (value.GetType() != _dataFieldInfo.FieldType)
                {
                    value = Convert.ChangeType(value, _dataFieldInfo.FieldType);
                    if (value == null)
                        return;
                }
                _dataFieldInfo.SetValue(data, value);
            }
            else if (_dataPropertyInfo != null && dataField != "Item")
            {
                if (value.GetType() != _dataPropertyInfo.PropertyType)
                {
                    value = Convert.ChangeType(value, _dataPropertyInfo.PropertyType);
                    if (value == null)
                        return;
                }
                _dataPropertyInfo.SetValue(data, value, null);
            }
        }
    }
}
