/*
 * Type-keyed event bus: each event class T gets its own EventContainer<T>, created on first
 * AddListener or RemoveListener. SendEvent synchronously invokes every handler registered for
 * exactly that static type T. Sending a type nobody subscribed to does nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ObserverEngine : SingletonTemplate<ObserverEngine>
{
    Dictionary<Type, object> listeners = new Dictionary<Type, object>();

    public void AddListener<T>(EventHandler<T> handler)
    {
        object container;
        if (!listeners.TryGetValue(typeof(T), out container))
            {
                container = new EventContainer<T>();
                listeners.Add(typeof(T), container);
            }
        ((EventContainer<T>)container).handler += handler;
        
    }
    
    public void RemoveListener<T>(EventHandler<T> handler)
    {
        object container;
        if (!listeners.TryGetValue(typeof(T), out container))
        {
            container = new EventContainer<T>();
            listeners.Add(typeof(T), container);
        }
        ((EventContainer<T>)container).handler -= handler;
    }
    
    public void SendEvent<T>(object sender, T data)
    {
        object container;
        if (listeners.TryGetValue(typeof(T), out container))
        {    
            ((EventContainer<T>)container).SendEvent(sender, data);
        }
    }

    public static void SendEventG<T>(object sender, T data) 
    {
        // instance is null while the application is quitting or not playing, and the event is then
        // dropped.
        instance?.SendEvent(sender, data);
    }

    class EventContainer<T>
    {
        public event EventHandler<T> handler;

        public void SendEvent(object sender, T data)
        {
            if (handler != null)
            {
                handler(sender, data);
            }
        }
    }
}
