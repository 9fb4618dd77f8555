using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif

public static class SerializableDictionary
{
    #region Storage
    public class Storage<T> : SerializableDictionaryBase.Storage
    {
        public T data;
    }
    #endregion
}
