/*
 * Returns the first panel in singletonPanelList that is of type T or derives from it, or null when
 * none is.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SingletonPanelManager : SingletonTemplate<SingletonPanelManager> {
	public SingletonPanel[] singletonPanelList;

    public T GetPanel<T>() where T : SingletonPanel
    {
        for (var i = 0; i < singletonPanelList.Length; ++i)
        {
            if (singletonPanelList[i] is T)
            {
                return singletonPanelList[i] as T;
            }
        }

        return default(T);
    }
}
