/*
 * Lets a component set up in the inspector read and write one member of a singleton chosen by
 * name. singletonName is resolved to a type, and that type's public static instance property gives
 * the object. dataField names a field on it, or failing that a property, and dataValue then gets
 * or sets that member. Each lookup is cached once it succeeds, so changing singletonName or
 * dataField afterwards keeps the old binding.
 */
using System.Reflection;
using System;
using UnityEngine;

//单件数据，用于Unity3d的编辑窗体
[AddComponentMenu("System/Singleton Data")]
public class SingletonData: MonoBehaviour
{
    public string singletonName;
    public string dataField;

    Type _singletonType = null;
    Type singletonType
    {
        get
        {
            if (_singletonType == null)
            {
                // Type.GetType with a bare name only finds types in the calling assembly or
                // mscorlib; otherwise it returns null, and every member below then yields null.
                _singletonType = Type.GetType(singletonName);
            }
            return _singletonType;
        }
    }  //将类注册类的变量

    object _singleton = null;
    object singleton
    {
        get
        {
            if (singletonType == null)
            {
                return null;
            }

            if (_singleton == null)
            {
                BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy;
                // The type must expose a public static property called instance, as Singleton<T>
                // and SingletonBehaviour<T> do; FlattenHierarchy lets the one inherited from the
                // generic base be found.
                _singleton = singletonType.GetProperty("instance", flags).GetValue(null, null);

            }
            return _singleton;
        }
    }  //通过反射机制建立实例

    FieldInfo _dataFieldInfo = null;
    FieldInfo dataFieldInfo
    {
        get
        {
            if (singletonType == null || singleton == null)
            {
                return null;
            }

            if (_dataFieldInfo == null)
            {
                _dataFieldInfo = singletonType.GetField(dataField);
            }
            return _dataFieldInfo;
        }
    }  //通过反射机制变量类提取变量

    PropertyInfo _dataPropertyInfo = null;
    PropertyInfo dataPropertyInfo
    {
        get
        {
            // Item is the name C# gives indexers, which need index arguments, so it is never bound
            // as a plain property.
            if (singletonType == null || singleton == null || dataField == "Item")
            {
                return null;
            }

            if (_dataPropertyInfo == null)
            {
                _dataPropertyInfo = singletonType.GetProperty(dataField);
            }
            return _dataPropertyInfo;
        }
    }  //通过反射机制变量类提取属性

    public object dataValue
    {
        get
        {
            if (singleton == null)
            {
                return null;
            }

            if (dataFieldInfo == null)
            {
                return dataPropertyInfo == null || dataField == "Item" ? null : dataPropertyInfo.GetValue(singleton, null);
            }
            else
            {
                return dataFieldInfo.GetValue(singleton);
            }

        }  //通过get和set方法战士变量被修改的值
        set
        {
            // A null value is ignored, so a member can't be reset to null through dataValue.
            if (singleton == null || value == null)
            {
                return;
            }
            if (dataFieldInfo != null)
            {
                // A value of a different type goes through Convert.ChangeType: a string "5" for an
                // int field becomes 5, while "abc" throws, is caught, and the assignment is
                // dropped without notice.
                if (value.GetType() != dataFieldInfo.FieldType)
                {
                    try
                    {
                        value = Convert.ChangeType(value, dataFieldInfo.FieldType);
                    }
                    catch(Exception)
                    {
                        return;
                    }
                    if (value == null)
                    {
                        return;
                    }
                }
                dataFieldInfo.SetValue(singleton, value);
            }
            else if (dataPropertyInfo != null && dataField != "Item")
            {
                if (value.GetType() != dataPropertyInfo.PropertyType)
                {
                    try
                    {
                        value = Convert.ChangeType(value, dataPropertyInfo.PropertyType);
                    }
                    catch(Exception)
                    {
                        return;
                    }
                    if (value == null)
                    {
                        return;
                    }
                }
                dataPropertyInfo.SetValue(singleton, value, null);
            }
        }
    }
}
